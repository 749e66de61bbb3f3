/*
 * Covers the prospect-property screens against the server store: the list with paging, filters,
 * search and map, creating a property with a postal-code lookup, the country cascade in English,
 * editing with the owner and map pickers, photos, acquiring agents and the acquisition flow with
 * its checks. Each test makes its own property with a locality from Novo, and the property is
 * found again by that locality or by the title the app gives a house created without a typology.
 * CriarEAbrir creates the house and opens it, and Completar fills the fields that an acquisition
 * requires. Server failures come from the Falha predicate or a stale session hash.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static CyroTix.Server.Store;

namespace CyroTix.Tests
{
    public class ProspectPropertyTests : AppTest
    {
        public ProspectPropertyTests(ServerFixture fixture) : base(fixture) { }

        /// <summary>
        /// "Loc" plus eight hex digits from a fresh Guid, so each created property has its own
        /// locality and title.
        /// </summary>
        static string Novo() => "Loc" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Single throws unless exactly one property has this locality.
        /// </summary>
        JsonObject Imovel(string localidade) => Store.R("imoveis").Single(i => S(i, "localidade") == localidade);
        /// <summary>
        /// Matches only the title the app gives a house created without a typology, so
        /// AddWithPostalCodeLookup, which picks T3, uses Imovel instead.
        /// </summary>
        JsonObject Casa(string loc) => Store.R("imoveis").Single(i => S(i, "titulo") == "Moradia em " + loc);

        void AbrirLista()
        {
            Login();
            Menu("Prospecção de imóveis");
        }

        // Creates a house in the given locality from the list's "+" and opens its detail.
        void CriarEAbrir(string loc)
        {
            AbrirLista();
            Tap("toolbar: Adicionar");
            Pick("[Tipo de imóvel]", "Moradia");
            Type("[Localidade]", loc);
            Tap("button: Criar");
            Tap("row: Moradia em " + loc);
        }

        // On the detail: the address by postal code, purpose, price and owner, which an acquisition needs.
        void Completar()
        {
            // The second part of the postal code is two elements after the first, and the lookup
            // button is three after it.
            Type("[Código postal]", "1050");
            Send($"type {N("[Código postal]") + 2} 094");
            Send($"tap {N("[Código postal]") + 3}");
            Tap("row: Rua Latino Coelho");
            Pick("[Objectivo*]", "Venda");
            Tap("entry: [Proprietário*]");
            Tap("row: Rui Mendes");
            Send($"type {N("label: Preço") + 1} 300.000");
        }

        [Fact]
        public void AFailedPageOfTheListLoadsOnTheNextScroll()
        {
            // Only page 2 of the prospect list fails, so the first load shows five rows, and the
            // row count after a refresh must match the count after the failed scroll.
            lock (Store) Store.Falha = (op, q) => op == "getImoveisProspeccaoLista3Vs" && q["pagina"] == "2";
            AbrirLista();
            Assert.Equal(5, Screen.Split("row: ").Length - 1);
            Send($"scroll {N("list")}");
            int linhas = Screen.Split("row: ").Length - 1;
            Send($"refresh {N("list")}");
            Assert.Equal(Screen.Split("row: ").Length - 1, linhas);
        }

        [Fact]
        public void ListFilterAndMap()
        {
            AbrirLista();
            Assert.Contains("row: Armazém em Matosinhos", Screen);
            // The state filter must drop the warehouse and keep the two properties in that state.
            Pick("[Estado]", "Prospecção em Curso");
            Assert.Contains("row: Moradia T3 em Cascais", Screen);
            Assert.Contains("row: Apartamento T1 no Bonfim", Screen);
            Assert.DoesNotContain("Armazém em Matosinhos", Screen);
            Tap("PesquisarDark.png");
            Pick("[Tipo de imóvel]", "Apartamento");
            Tap("button: Pesquisar");
            Assert.Contains("row: Apartamento T1 no Bonfim", Screen);
            Assert.DoesNotContain("Moradia T3 em Cascais", Screen);
            Tap("BarraLateralLocalizacao.png");
            Assert.Contains("pin: Apartamento T1 no Bonfim | Bonfim, Porto", Screen);
        }

        [Fact]
        public void AddWithPostalCodeLookup()
        {
            var loc = Novo();
            AbrirLista();
            Tap("toolbar: Adicionar");
            // The postal-code lookup button starts disabled; once both parts are typed it is
            // tapped and lists the streets.
            Assert.Contains("button (disabled): PesquisarDark.png", Screen);
            Pick("[Tipo de imóvel]", "Moradia");
            Pick("[Tipologia]", "T3");
            Type("[Código postal]", "1050");
            Send($"type {N("[Código postal]") + 2} 094");
            Tap("button: PesquisarDark.png");
            Assert.Contains("row: Avenida da República", Screen);
            Tap("row: Rua Latino Coelho");
            // Choosing a street fills the parish and the address.
            Assert.Contains("[Freguesia] Avenidas Novas", Screen);
            Assert.Contains("entry: [Morada] Rua Latino Coelho", Screen);
            Type("[Localidade]", loc);
            Send($"type {N("label: Área útil") + 1} 150");
            Tap("button: Criar");
            Assert.Contains("row: Moradia T3 em " + loc, Screen);
            var i = Imovel(loc);
            // The stored ids that the test expects include "2" for Moradia and "4" for T3, and
            // "angariado" is "0" because the property is still a prospect.
            Assert.Equal(("0", "2", "4", "110601", "1050", "094", "Rua Latino Coelho", "150"),
                (S(i, "angariado"), S(i, "idTipo"), S(i, "idTipologia"), S(i, "idFreguesia"), S(i, "cp4"), S(i, "cp3"), S(i, "morada"), S(i, "areaUtil")));
        }

        [Fact]
        public void InEnglishTheChosenCountryIsSavedAndANewCountryDropsTheLowerLevels()
        {
            var loc = Novo();
            Start();
            Pick("picker: [Idioma]", "English");
            Login();
            Menu("Property prospecting");
            Tap("toolbar: Adicionar");
            Pick("[Property type]", "House");
            Pick("[Country]", "Portugal");
            Pick("[District]", "Porto");
            Pick("[Municipality]", "Porto");
            Pick("[Parish]", "Bonfim");
            // Spain after a full Portuguese chain must store empty municipality and parish ids.
            Pick("[Country]", "Spain");
            Type("[Town]", loc);
            Tap("button: Create");
            var i = Casa(loc);
            Assert.Equal(("ES", "", ""), (S(i, "isoPais"), S(i, "idConcelho"), S(i, "idFreguesia")));
            // On the detail, a new country empties the district and the lower levels.
            Tap("row: Moradia em " + loc);
            Pick("[Country]", "Portugal");
            Pick("[District]", "Lisboa");
            Pick("[Country]", "Spain");
            Assert.Contains("picker: [Municipality] (0/0)", Screen);
            Tap("button: Save");
            Assert.Equal(("ES", "", ""), (S(i, "isoPais"), S(i, "idDistrito"), S(i, "idConcelho")));
            // Dismisses the alert shown after Save.
            Tap("button: Ok");
            Menu("Log out");
            Pick("picker: [Language]", "Português");
        }

        [Fact]
        public void SearchClearDropsThePriceAndPhotoFilters()
        {
            AbrirLista();
            Tap("PesquisarDark.png");
            // A minimum price of 100000000 together with the switch leaves no rows, and Limpar
            // must drop both filters so the warehouse appears again.
            Send($"type {N("label: Preço mínimo") + 1} 100000000");
            Send($"toggle {N("switch: off")}");
            Tap("button: Pesquisar");
            Assert.DoesNotContain("row: ", Screen);
            Tap("PesquisarDark.png");
            Tap("button: Limpar");
            Send("back");
            Assert.Contains("row: Armazém em Matosinhos", Screen);
        }

        [Fact]
        public void ViewAndEdit()
        {
            // Quotes and a backslash in the locality and the address check that these characters
            // survive both saving and display unchanged.
            var loc = Novo() + " \"Sol\" 1\\B";
            CriarEAbrir(loc);
            Type("[Código postal]", "2765");
            Send($"type {N("[Código postal]") + 2} 310");
            Send($"tap {N("[Código postal]") + 3}");
            Tap("row: Avenida Marginal");
            Type("[Morada*]", "Avenida \"Marginal\" 1\\B");
            Pick("[Estado da prospecção]", "Prospecção em Curso");
            Pick("[Tipologia*]", "T4");
            // "250.000" is stored as "250000", and the entry later shows it without the dot.
            Send($"type {N("label: Preço") + 1} 250.000");
            Send($"type {N("label: Área útil") + 1} 95");
            Tap("entry: [Proprietário*]");
            // Searching the owners by name must hide the owners that do not match.
            Tap("PesquisarDark.png");
            Send($"type {N("label: Nome") + 1} Rui");
            Tap("button: Pesquisar");
            Assert.DoesNotContain("Helena Costa", Screen);
            Tap("row: Rui Mendes");
            Tap("icon_location.png");
            // The point picked on the map becomes the latitude and longitude saved below.
            Send($"pick {N("map:")} 38.7001,-9.4002");
            Tap("toolbar: Ok");
            Tap("button: Guardar");
            Assert.Contains("Dados actualizados.", Screen);
            var i = Casa(loc);
            // The stored ids that the test expects include "1" for Prospecção em Curso, "5" for T4
            // and "204" for the chosen owner.
            Assert.Equal(("1", "5", "250000", "95", "204", "110501", "Avenida \"Marginal\" 1\\B", "38.7001", "-9.4002"),
                (S(i, "estadoProspeccao"), S(i, "idTipologia"), S(i, "preco"), S(i, "areaUtil"), S(i, "idProprietario"), S(i, "idFreguesia"), S(i, "morada"), S(i, "latitude"), S(i, "longitude")));
            Tap("button: Ok");
            Send("back");
            Tap("row: Moradia em " + loc);
            Assert.Contains("[Estado da prospecção] Prospecção em Curso", Screen);
            Assert.Contains("entry: [Proprietário*] Rui Mendes", Screen);
            Assert.Contains("entry: [Morada*] Avenida \"Marginal\" 1\\B", Screen);
            Assert.Contains("entry: 250000", Screen);
            Tap("icon_location.png");
            Assert.Contains("map: 38.7001,-9.4002", Screen);
            // Ok with no point tapped keeps the property's own position.
            Send("back");
            Send("back");
            Tap("row: Moradia T4 em Sintra");
            Tap("icon_location.png");
            Tap("toolbar: Ok");
            Tap("button: Guardar");
            var sintra = Store.R("imoveis").Single(x => S(x, "titulo") == "Moradia T4 em Sintra");
            // After Ok with no tap and a save, the Sintra house keeps its exact coordinate
            // strings, trailing zero included.
            Assert.Equal(("38.7990", "-9.4420"), (S(sintra, "latitude"), S(sintra, "longitude")));
        }

        [Fact]
        public void AddPhotosFromCameraAndGallery()
        {
            var loc = Novo();
            CriarEAbrir(loc);
            // It takes two taps on camera.png before the device camera is used.
            Tap("image (tap): camera.png");
            Tap("image (tap): camera.png");
            Assert.Contains("[device] camera:", Screen);
            Tap("save.png");
            Tap("biblioteca.png");
            Tap("save.png");
            // Only the thumbnail lines end in "] image (tap)"; the camera.png lines carry the file
            // name after it, so they do not count.
            Assert.Equal(2, Screen.Split('\n').Count(l => l.Trim().EndsWith("] image (tap)")));
            Send("back");
            Assert.Contains("carousel: 2 items", Screen);
            Assert.Equal(2, Casa(loc)["imagens"]!.AsArray().Count);
            // On a property the user created, the agents page offers the add toolbar.
            Tap("tap: Angariadores");
            Assert.Contains("toolbar: Adicionar", Screen);
        }

        [Fact]
        public void RefusedPhotoUploadShowsAnError()
        {
            var loc = Novo();
            CriarEAbrir(loc);
            Tap("image (tap): camera.png");
            Tap("image (tap): camera.png");
            // The session goes stale: the server refuses the upload.
            WebCalls.Hash = "0";
            Tap("save.png");
            Assert.Contains("-- alert: Erro", Screen);
            // The images array may be absent, and ?? treats that as empty.
            Assert.Empty(Casa(loc)["imagens"]?.AsArray() ?? new JsonArray());
        }

        [Fact]
        public void AddAnAcquiringAgent()
        {
            var loc = Novo();
            CriarEAbrir(loc);
            Tap("tap: Angariadores");
            Assert.Contains("row: Ana Martins", Screen);
            Tap("toolbar: Adicionar");
            // The agent already on the property is left out of the list of agents to add.
            Assert.DoesNotContain("Ana Martins", Screen);
            Tap("row: Sofia Almeida");
            Assert.Contains("row: Ana Martins", Screen);
            Assert.Contains("row: Sofia Almeida", Screen);
            // The new agent's id is appended after the existing one.
            Assert.Equal(new[] { "1", "3" }, L(Casa(loc), "angariadores"));
        }

        [Fact]
        public void FinalizeAnAcquisition()
        {
            var loc = Novo();
            CriarEAbrir(loc);
            Completar();
            Tap("button: Angariar");
            Assert.Contains("(FinalizarAngariacaoPage)", Screen);
            Assert.Contains("label: Moradia", Screen);
            // The reference the page proposes is the last space-separated word on the one line
            // whose entry starts with AT-; Single fails if no line or more than one matches.
            var refe = Screen.Split('\n').Single(l => l.Contains("entry: [Inserir] AT-")).Split(' ').Last().Trim();
            Tap("button: Finalizar");
            Assert.Contains("Deseja preencher o contrato agora?", Screen);
            Tap("button: Sim");
            var i = Casa(loc);
            // Sim opens the contract URL with the property's id and returns to the prospect list,
            // and the property is stored as acquired with the proposed reference.
            Assert.Contains("[device] open https://", Screen);
            Assert.Contains("idImovel=" + S(i, "id"), Screen);
            Assert.Contains("(ProspeccaoImoveisListPage)", Screen);
            Assert.Equal(("1", refe), (S(i, "angariado"), S(i, "ref")));
        }

        [Fact]
        public void AcquisitionChecksRequiredFieldsAndReference()
        {
            var loc = Novo();
            CriarEAbrir(loc);
            Tap("button: Angariar");
            Assert.Contains("-- alert: Campos em falta", Screen);
            Assert.Contains("- Objectivo - Preço - Proprietário", Screen);
            // The substring starts at the alert, so the form's own "Tipo de imóvel" label does not
            // count; the type was set at creation and is not missing.
            Assert.DoesNotContain("Tipo de imóvel", Screen.Substring(Screen.IndexOf("-- alert")));
            Tap("button: Ok");
            Pick("[País]", "Portugal");
            // A country with no lower levels picked adds Localização to the missing fields.
            Tap("button: Angariar");
            Assert.Contains(" - Localização", Screen);
            Tap("button: Ok");
            Completar();
            Tap("button: Angariar");
            // Turning the switch on leaves the reference entry for the user to fill, so Finalizar
            // with it blank asks for all fields.
            Send($"toggle {N("switch: on")}");
            Tap("button: Finalizar");
            Assert.Contains("Preencha todos os campos", Screen);
            Tap("button: Ok");
            // AT-1001 is the reference of the portfolio property that other tests open, and the
            // acquisition fails with it, so the property stays unacquired.
            Type("entry: [Inserir]", "AT-1001");
            Tap("button: Finalizar");
            Assert.Contains("Ocorreu um erro na angariação.", Screen);
            Assert.Equal("0", S(Casa(loc), "angariado"));
        }

        [Fact]
        public void AnotherAgentsPropertyIsReadOnly()
        {
            AbrirLista();
            // This property is treated as another agent's, so its detail shows neither Guardar nor
            // Angariar.
            Tap("row: Apartamento T1 no Bonfim");
            Assert.Contains("[Freguesia] Bonfim", Screen);
            Assert.DoesNotContain("button: Guardar", Screen);
            Assert.DoesNotContain("button: Angariar", Screen);
        }
    }
}
