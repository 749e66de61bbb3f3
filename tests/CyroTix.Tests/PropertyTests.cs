/*
 * Drives the app through its property screens and checks each rendered screen against the server's
 * shared data store: searching and paging the results, the portfolio detail with its media,
 * sharing, VR and map, and the characteristics and rooms of prospect properties. Helpers log in,
 * open a menu and then act on elements, and each helper returns the screen text shown after its
 * last action. Tests that need their own data clone an existing store record under a lock, give it
 * a fresh id and a unique title, and then reread it through Imovel to see what the app saved. Some
 * tests make the server fail on purpose, either through the store's Falha predicate or a stale
 * session hash, and then check the alert and the stored data.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Android.Views;
using CyroTix.Server;
using Xunit;

namespace CyroTix.Tests
{
    public class PropertyTests : AppTest
    {
        public PropertyTests(ServerFixture fixture) : base(fixture) { }

        /// <summary>
        /// Counts lines, not occurrences: the screen is split on '\n', so a line that holds the
        /// text twice counts once; for "AT-1001 x\nfoo\nAT-1001" the result is 2.
        /// </summary>
        static int Count(string screen, string text) => screen.Split('\n').Count(l => l.Contains(text));

        /// <summary>
        /// Each filter needs at least two '|' separators, or p[2] throws. An empty last field, as
        /// in "tap|moradias.png|", leaves a trailing space that TrimEnd removes. The result is the
        /// screen after Pesquisar is tapped.
        /// </summary>
        string Search(params string[] filtros)
        {
            Login();
            Menu("Imóveis");
            // Each filter is "command|element text|value".
            foreach (var p in filtros.Select(f => f.Split('|'))) Send($"{p[0]} {N(p[1])} {p[2]}".TrimEnd());
            return Tap("button: Pesquisar");
        }

        // Opens AT-1001 (two photos and a video, VR tour, two agents, an owner) from the results.
        string Detalhe() { Search(); return Tap("AT-1001"); }

        // A prospect property of agent 1, with no characteristics and no rooms.
        string Prospeccao(string titulo)
        {
            // The clone and the insert run under one lock on Store, so the template read and the
            // Add happen as one step, as in the other store edits here.
            lock (Store)
            {
                // DeepClone copies record "8", so the changes below never touch that record.
                var i = Store.Find("imoveis", "8").DeepClone().AsObject();
                // The caller's title must be unique, because Caracteristicas later taps the row
                // that shows exactly this text.
                i["id"] = Store.NextId(); i["titulo"] = titulo; i["data"] = DateTime.Today.ToString("yyyy-MM-dd");
                i["caracteristicas"] = new JsonArray(); i["divisoes"] = new JsonArray();
                Store.T("imoveis").Add(i);
                // The id is the handle that Imovel uses to reread the record after the app has
                // written to it.
                return Store.S(i, "id");
            }
        }

        /// <summary>
        /// Opens the prospect list, taps the row with this title and returns the characteristics
        /// screen.
        /// </summary>
        string Caracteristicas(string titulo)
        {
            Login();
            Menu("Prospecção de imóveis");
            Tap("row: " + titulo);
            return Tap("button: Características");
        }

        JsonObject Imovel(string id) { lock (Store) return Store.Find("imoveis", id); }

        [Fact]
        public void SearchWithLocationFiltersShowsOnlyMatchingProperties()
        {
            // The three location picks must keep AT-1001 and AT-1006 and drop AT-1002 and AT-1003.
            var s = Search("pick|[País]|Portugal", "pick|[Distrito]|Lisboa", "pick|[Concelho]|Lisboa");
            Assert.Contains("(ImoveisListPage)", s);
            Assert.Contains("325.000 € | Apartamento T2 nas Avenidas Novas | AT-1001 | Avenidas Novas, Lisboa", s);
            Assert.Contains("AT-1006", s);
            Assert.DoesNotContain("AT-1002", s);
            Assert.DoesNotContain("AT-1003", s);
        }

        [Fact]
        public void BrowseResultsPagesAsListAndOnTheMapAtTheGpsPosition()
        {
            // The variable is removed in finally, so it is gone once Start returns or throws; the
            // map check below expects this position.
            Environment.SetEnvironmentVariable("CYROTIX_GPS", "41.15,-8.61");
            try { Start(); } finally { Environment.SetEnvironmentVariable("CYROTIX_GPS", null); }
            var s = Search();
            Assert.Contains("[device] permission granted: android.permission.ACCESS_FINE_LOCATION", s);
            // Page 2 (AT-1002, the dearest) follows page 1 once, with no page repeated.
            Assert.Contains("AT-1002", s);
            // A count of exactly one per reference shows that loading the next page appended rows
            // without repeating any.
            foreach (var r in new[] { "AT-1001", "AT-1003", "AT-1006" }) Assert.Equal(1, Count(s, r));
            // A refresh must replace the rows instead of adding to them, so AT-1001 still appears
            // once.
            s = Send("refresh " + N("list (refresh)"));
            Assert.Equal(1, Count(s, "AT-1001"));
            Assert.Contains("AT-1002", s);
            // The list view orders the fields differently from the gallery rows: title | location
            // | price | reference.
            s = Tap("button: Lista");
            Assert.Contains("row: Apartamento T2 nas Avenidas Novas | Avenidas Novas, Lisboa | 325.000 € | AT-1001", s);
            s = Tap("button: Mapa");
            Assert.Contains("map: 41.15,-8.61", s);
            Assert.Contains("pin: Apartamento T2 nas Avenidas Novas | Avenidas Novas, Lisboa", s);
            Assert.Contains("pin: Apartamento T1 para arrendar na Foz", s);
            Assert.Contains("pin: Moradia T4 com piscina no Estoril", s);
            Assert.Contains("AT-1001", Tap("button: Galeria"));
        }

        [Fact]
        public void AResultsPageThatFailsLoadsOnTheNextScroll()
        {
            // Only the results operation's request for page 2 matches, so page 1 loads and page 2
            // fails once the list asks for it.
            lock (Store) Store.Falha = (op, q) => op == "getImoveisLista2VS" && q["pagina"] == "2";
            var s = Search();
            Assert.Contains("Aconteceu algo ao tentar carregar os imóveis.", s);
            Assert.DoesNotContain("AT-1002", s);
            // After the alert is dismissed, the next scroll asks for page 2 again and now gets
            // AT-1002.
            Tap("button: Ok");
            Assert.Contains("AT-1002", Send("scroll " + N("list (refresh)")));
        }

        [Fact]
        public void DetailShowsPhotosPriceLocationAgentsAndOwner()
        {
            var s = Detalhe();
            Assert.Contains("(ImovelDetalhePage)", s);
            // The carousel's three items are the two photos and the video.
            foreach (var t in new[] { "carousel: 3 items", "label: Apartamento T2", "label: Lisboa, Avenidas Novas", "label: 325.000 €", "label: Venda",
                "label: AT-1001", "label: Renovado", "label: Disponível", "label: 95", "Avenida da República, 50", "row: Ana Martins", "row: Sofia Almeida", "row: Maria Oliveira" })
                Assert.Contains(t, s);
            Assert.Contains("button: 360º VR", s);
            // The results page's location listener stops while the detail is shown and starts again on return.
            Assert.False(Plugin.Geolocator.CrossGeolocator.Current.IsListening);
            Send("back");
            Assert.True(Plugin.Geolocator.CrossGeolocator.Current.IsListening);
        }

        [Fact]
        public void ShareSendsThePropertyLink()
        {
            Detalhe();
            var s = Tap("shareButton.png");
            // The shared text is the title, then the link built from the fixture server's first
            // URL and the property id.
            Assert.Contains("[device] share: Apartamento T2 | " + Fixture.Server.Urls.First() + "/imovel/1", s);
        }

        [Fact]
        public void MediaShowsThumbnailsZoomsAPhotoAndPlaysTheVideo()
        {
            Detalhe();
            var s = Tap("camera.png");
            Assert.Contains("(MediaImovelProspeccaoPage)", s);
            // The three tappable images are the media thumbnails; camera.png is absent because the
            // portfolio media page offers no way to add photos.
            Assert.Equal(3, Count(s, "image (tap)"));
            Assert.DoesNotContain("camera.png", s);
            // The first photo opens zoomed over the thumbnails; a tap on it closes it.
            s = Send("tap 1");
            Assert.Equal(4, Count(s, "image (tap)"));
            s = Send("tap 4");
            Assert.Equal(3, Count(s, "image (tap)"));
            // Element 3 is the video. Playing it adds a tappable element at index 4, and a tap on
            // that element stops playback.
            s = Send("tap 3");
            Assert.Contains("[device] video: play", s);
            Assert.Contains("[4] tap", s);
            Assert.Contains("[device] video: stop", Send("tap 4"));
        }

        [Fact]
        public void VrTourHidesTheStatusBarAndTheMapShowsThePropertyPin()
        {
            Detalhe();
            var s = Tap("button: 360º VR");
            Assert.Contains("web: " + Fixture.Server.Urls.First() + "/vr/1", s);
            // The Fullscreen window flag hides the status bar while the VR page is open, and
            // Repor.png must clear it again.
            Assert.True(App.Activity.Window.Attributes.Flags.HasFlag(WindowManagerFlags.Fullscreen));
            s = Tap("Repor.png");
            Assert.Contains("(ImovelDetalhePage)", s);
            Assert.False(App.Activity.Window.Attributes.Flags.HasFlag(WindowManagerFlags.Fullscreen));
            s = Tap("icon_location.png");
            Assert.Contains("(ShowLocationMapPage)", s);
            Assert.Contains("map: 38.7369,-9.145", s);
            Assert.Contains("pin: Apartamento T2 nas Avenidas Novas | Avenida da República, 50", s);
        }

        [Fact]
        public void CharacteristicTapWithEditRightsIsSaved()
        {
            // "N" formats the Guid as 32 hex digits, and [..6] keeps the first six, which gives
            // each run a title no other prospect shares.
            var id = Prospeccao("Prospecção caract " + Guid.NewGuid().ToString("N")[..6]);
            var s = Caracteristicas(Store.S(Imovel(id), "titulo"));
            Assert.Contains("header: INTERIOR", s);
            Assert.Contains("row: Lareira", s);
            Tap("tap: Lareira");
            // A single tap saves the characteristic at once; there is no save button, and the
            // store now holds exactly id "3".
            Assert.Equal(new[] { "3" }, Store.L(Imovel(id), "caracteristicas"));
            // Switching the picker to Seleccionados must list only the chosen characteristics.
            s = Pick("picker:", "Seleccionados");
            Assert.Contains("row: Lareira", s);
            Assert.DoesNotContain("row: Piscina", s);
        }

        [Fact]
        public void RoomsAreAddedEditedAndDeleted()
        {
            var id = Prospeccao("Prospecção divisões " + Guid.NewGuid().ToString("N")[..6]);
            Caracteristicas(Store.S(Imovel(id), "titulo"));
            Tap("button: Divisões");
            // The add screen lists room types. Each tap adds one room, with a success toast, and
            // the screen stays open for more.
            var s = Tap("toolbar: Adicionar");
            Assert.Contains("row: Casa de banho", s);
            Assert.Contains("[success] Divisão adicionada", Tap("row: Sala"));
            Tap("row: Quarto");
            s = Send("back");
            Assert.Contains("row: Sala", s);
            Assert.Contains("row: Quarto", s);
            s = Tap("row: Sala");
            Assert.Contains("== Sala (EditDivisaoPage)", s);
            Type("entry: [Área]", "18");
            Type("entry: [Pavimentos]", "Madeira");
            Send($"type {N("editor")} Virada a sul");
            s = Tap("button: Guardar");
            Assert.Contains("row: Sala | 18 | Madeira", s);
            // The assertions treat idDivisao "1" as the Sala and "2" as the Quarto.
            var sala = Imovel(id)["divisoes"].AsArray().OfType<JsonObject>().First(d => Store.S(d, "idDivisao") == "1");
            Assert.Equal("18", Store.S(sala, "area"));
            Assert.Equal("Virada a sul", Store.S(sala, "obs"));
            s = Tap("Eliminar.png");
            Assert.DoesNotContain("row: Sala", s);
            Assert.Contains("row: Quarto", s);
            // After the Sala is deleted, only the Quarto's room id is left.
            Assert.Equal(new[] { "2" }, Imovel(id)["divisoes"].AsArray().Select(d => Store.S(d, "idDivisao")));
        }

        [Fact]
        public void SearchWithNoMatchWarnsAndClearDropsEveryFilter()
        {
            // Spain plus the house-type button matches nothing, which raises the warning alert.
            var s = Search("pick|[País]|Espanha", "tap|moradias.png|");
            Assert.Contains("-- alert: Aviso", s);
            Assert.Contains("Não há imóveis que correspondam aos seus parametros de pesquisa.", s);
            Tap("button: Ok");
            Send("back");
            // Limpar must reset both the country picker and the house button, or the next search
            // would again find nothing.
            s = Tap("button: Limpar");
            Assert.Contains("picker: [País] (0/3)", s);
            Assert.Contains("button: moradias.png", s);
            s = Tap("button: Pesquisar");
            Assert.DoesNotContain("-- alert", s);
            Assert.Contains("AT-1001", s);
            Assert.Contains("AT-1003", s);
        }

        [Fact]
        public void SearchInEnglishSendsTheChosenCountryAndANewSearchDropsIt()
        {
            Start();
            // The language is chosen on the login screen, so from here on the menus and labels are
            // in English.
            Pick("picker: [Idioma]", "English");
            Login();
            Menu("Properties");
            Pick("[Country]", "Spain");
            var s = Tap("button: Search");
            Assert.Contains("-- alert: ", s);
            Assert.DoesNotContain("AT-1001", s);
            Tap("button: Ok");
            Send("back");
            // A new search page with no country chosen searches every country.
            Menu("Dashboard");
            Menu("Properties");
            Assert.Contains("picker: [Country] (0/3)", Screen);
            s = Tap("button: Search");
            Assert.DoesNotContain("-- alert", s);
            Assert.Contains("AT-1001", s);
            // Logging out and picking Português again restores the language that the other tests'
            // labels expect.
            Menu("Log out");
            Pick("picker: [Language]", "Português");
        }

        [Fact]
        public void PortfolioCharacteristicsAndRoomsAreReadOnly()
        {
            Detalhe();
            // The portfolio characteristics screen has no filter picker and lists only the
            // property's own characteristics, so Lareira is missing.
            var s = Tap("tap: Características");
            Assert.DoesNotContain("picker:", s);
            Assert.Contains("row: Ar condicionado", s);
            Assert.DoesNotContain("row: Lareira", s);
            // The tap must not remove characteristic "1" from the store.
            Tap("tap: Ar condicionado");
            Assert.Contains("1", Store.L(Imovel("1"), "caracteristicas"));
            s = Tap("button: Divisões");
            Assert.Contains("row: Sala | 25 | Madeira | Estuque | Estuque", s);
            // Neither the add toolbar nor the delete icon is shown, and tapping a room keeps the
            // list page instead of opening an editor.
            Assert.DoesNotContain("toolbar: Adicionar", s);
            Assert.DoesNotContain("Eliminar.png", s);
            Assert.Contains("(DivisoesImovelPage)", Tap("row: Quarto"));
        }

        [Fact]
        public void RefusedSavesKeepTheRoomFormAndRevertTheCharacteristic()
        {
            var id = Prospeccao("Prospecção recusa " + Guid.NewGuid().ToString("N")[..6]);
            // The room with idDivisao "3" and area "9" is listed as Cozinha, and its area serves
            // as the baseline that the refused save must leave unchanged.
            lock (Store) Store.Find("imoveis", id)["divisoes"].AsArray().Add(new JsonObject { ["id"] = Store.NextId(), ["idDivisao"] = "3", ["area"] = "9" });
            Caracteristicas(Store.S(Imovel(id), "titulo"));
            Tap("button: Divisões");
            Tap("row: Cozinha");
            Type("entry: [Área]", "11");
            // The app's session hash goes stale: the server refuses it.
            WebCalls.Hash = "0";
            var s = Tap("button: Guardar");
            // A refused save keeps the edit form open and shows the connection error.
            Assert.Contains("(EditDivisaoPage)", s);
            Assert.Contains("-- alert: Erro", s);
            Assert.Contains("Não foi possível ligar ao servidor.", s);
            Assert.Equal("9", Store.S(Imovel(id)["divisoes"][0], "area"));
            Tap("button: Ok");
            // Two backs close the rooms list and return to the characteristics screen.
            Send("back");
            s = Send("back");
            Assert.Contains("(CaracteristicasImovelProspeccaoPage)", s);
            s = Tap("tap: Lareira");
            Assert.Contains("-- alert: Erro", s);
            Assert.Contains("Ocorreu um erro ao tentar guardar a caracteristica. Tente de novo", s);
            // The failed save must also undo the tap, so the property still has no
            // characteristics.
            Assert.Empty(Store.L(Imovel(id), "caracteristicas"));
        }
    }
}
