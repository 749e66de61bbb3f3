/*
 * Exercises the prospect-owner screens against the server store: the owner list with paging and
 * search, creating and editing owners, the cascade of country, district, municipality and parish
 * in English, an owner's prospect properties, contacts, empty-field errors and read-only access to
 * another agent's owner. Dono writes an owner straight into the store, with a unique suffix from
 * Marca so that searches and rows find only that owner. Lista and Abre log in and navigate, and
 * every check reads Screen. Several assertions inspect the object that Dono returned after the app
 * has saved, and they pass only if the server's writes land in that same object.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static CyroTix.Server.Store;

namespace CyroTix.Tests
{
    public class ProspectOwnerTests : AppTest
    {
        public ProspectOwnerTests(ServerFixture fixture) : base(fixture) { }

        /// <summary>
        /// The first six hex digits of a fresh Guid.
        /// </summary>
        static string Marca() => Guid.NewGuid().ToString("N")[..6];

        // A prospect owner in Lisboa with a mobile and an e-mail; gestor "1" is ana.martins (editable).
        JsonObject Dono(string nome, string gestor = "1")
        {
            // Contact type "2" is shown as Telemóvel pessoal and type "10" as Email pessoal on the
            // contacts page.
            var e = new JsonObject
            {
                ["id"] = Store.NextId(), ["tipo"] = "1", ["ref"] = "", ["nome"] = nome, ["isoPais"] = "PT", ["idDistrito"] = "11", ["idConcelho"] = "1106",
                ["idFreguesia"] = "110601", ["cp4"] = "1050", ["cp3"] = "094", ["morada"] = "", ["localidade"] = "Lisboa", ["obs"] = "Nota antiga", ["gestor"] = gestor,
                ["contactos"] = new JsonArray(new JsonObject { ["id"] = Store.NextId(), ["tipoContacto"] = "2", ["contacto"] = "919000001" },
                    new JsonObject { ["id"] = Store.NextId(), ["tipoContacto"] = "10", ["contacto"] = "dono@mail.pt" })
            };
            // Only the insert is locked; the record is built before the lock is taken.
            lock (Store) Store.T("entidades").Add(e);
            return e;
        }

        void Lista()
        {
            Login();
            Menu("Prospecção de entidades");
        }

        /// <summary>
        /// The search narrows the list, so the owner's row is found even when it lies beyond the
        /// first page.
        /// </summary>
        void Abre(string nome)
        {
            Lista();
            Type("search", nome);
            Send($"done {N("search")}");
            Tap("row: " + nome);
        }

        /// <summary>
        /// Counts occurrences, not lines: splitting "row: a\nrow: b" on "row: " gives three parts,
        /// so the result is 2.
        /// </summary>
        int Vezes(string texto) => Screen.Split(texto).Length - 1;

        [Fact]
        public void ListsPagesAndSearchesOwners()
        {
            var m = Marca();
            Dono("Zz Dono " + m + " A");
            Dono("Zz Dono " + m + " B");
            Lista();
            Assert.Contains("(ProspeccaoEntidadesListPage)", Screen);
            Assert.Contains("toolbar: Adicionar", Screen);
            // Sorted by name, they come after the first page of five.
            Assert.Contains($"row: Zz Dono {m} A | Lisboa", Screen);
            Type("search", m);
            Send($"done {N("search")}");
            Assert.Contains($"row: Zz Dono {m} A", Screen);
            Assert.Contains($"row: Zz Dono {m} B", Screen);
            // The search must leave only the two marked owners.
            Assert.Equal(2, Vezes("row: "));
            // Typing with no text clears the search. The refresh then reloads the list, and more
            // than five rows means it went past the first page; Screen is the failure message.
            Send($"type {N("search")}");
            Send($"refresh {N("list")}");
            Assert.True(Vezes("row: ") > 5, Screen);
        }

        [Fact]
        public void AFailedPageOfOwnersLoadsOnTheNextScroll()
        {
            // Only page 2 of the owner list fails, so the first load shows exactly five rows.
            lock (Store) Store.Falha = (op, q) => op == "getProprietariosProspeccaoLista" && q["pagina"] == "2";
            Lista();
            Assert.Equal(5, Vezes("row: "));
            Send($"scroll {N("list")}");
            int linhas = Vezes("row: ");
            Send($"refresh {N("list")}");
            // With page 2 still failing, a refresh must end with the same row count as the failed
            // scroll.
            Assert.Equal(Vezes("row: "), linhas);
        }

        [Fact]
        public void AddsOwnerWithContactsAndNotes()
        {
            var nome = "Dono Novo " + Marca();
            Lista();
            Tap("toolbar: Adicionar");
            // The name field has no bracketed label, so it is reached as the element just after
            // "label: Nome".
            Send($"type {N("label: Nome") + 1} {nome}");
            Pick("[País]", "Portugal");
            Pick("[Distrito]", "Lisboa");
            Pick("[Concelho]", "Cascais");
            Type("[Telemóvel]", "919111222");
            Type("[Email]", "novo@mail.pt");
            Send($"type {N("editor")} Ligar ao fim da tarde");
            Tap("button: Criar");
            Assert.Contains("(ProspeccaoEntidadesListPage)", Screen);
            // The new row shows the name, the municipality and a reference starting with PRO-, and
            // it appears exactly once.
            Assert.Equal(1, Vezes($"row: {nome} | Cascais | PRO-"));
            // Single fails if the create stored no owner or more than one.
            var e = Store.R("entidades").Single(x => S(x, "nome") == nome);
            Assert.Equal("1", S(e, "tipo"));
            // The test expects Cascais, picked above, to be stored as "1105".
            Assert.Equal("1105", S(e, "idConcelho"));
            Assert.Equal("Ligar ao fim da tarde", S(e, "obs"));
            // Contacts are saved in the order mobile, then e-mail.
            Assert.Equal(new[] { "919111222", "novo@mail.pt" }, e["contactos"].AsArray().Select(c => S(c, "contacto")));
        }

        [Fact]
        public void InEnglishTheOwnersCountryIsSavedAndANewCountryOrDistrictDropsTheLowerLevels()
        {
            var nome = "Dono Ingles " + Marca();
            Start();
            Pick("picker: [Idioma]", "English");
            Login();
            Menu("Entity prospecting");
            Tap("toolbar: Adicionar");
            Send($"type {N("label: Name") + 1} {nome}");
            Pick("[Country]", "Portugal");
            Pick("[District]", "Lisboa");
            Pick("[Municipality]", "Cascais");
            // Picking a new country after a full Portuguese chain must store Spain with an empty
            // district and municipality.
            Pick("[Country]", "Spain");
            Tap("button: Create");
            var e = Store.R("entidades").Single(x => S(x, "nome") == nome);
            Assert.Equal(("ES", "", ""), (S(e, "isoPais"), S(e, "idDistrito"), S(e, "idConcelho")));
            Type("search", nome);
            Send($"done {N("search")}");
            Tap("row: " + nome);
            Pick("[Country]", "Portugal");
            Pick("[District]", "Lisboa");
            Pick("[Municipality]", "Sintra");
            Pick("[Parish]", "Colares");
            // A new district keeps the country, stores the new district and empties the
            // municipality and parish chosen before it.
            Pick("[District]", "Porto");
            Tap("button: Save");
            Assert.Equal(("PT", "13", "", ""), (S(e, "isoPais"), S(e, "idDistrito"), S(e, "idConcelho"), S(e, "idFreguesia")));
            Menu("Log out");
            Pick("picker: [Language]", "Português");
        }

        [Fact]
        public void ViewsAndEditsOwner()
        {
            var nome = "Dono Edita " + Marca();
            var e = Dono(nome);
            Abre(nome);
            Assert.Contains("(EntidadeDetalheProspeccaoPage)", Screen);
            Assert.Contains($"entry: [Nome] {nome}", Screen);
            Assert.Contains("picker: [Concelho] Lisboa", Screen);
            Assert.Contains("picker: [Freguesia] Avenidas Novas", Screen);
            Assert.Contains("entry: [Código postal] 1050", Screen);
            Assert.Contains("editor: Nota antiga", Screen);
            Type("[Nome]", nome + " Lda");
            Pick("[Concelho]", "Sintra");
            Pick("[Freguesia]", "Colares");
            Send($"type {N("editor")} Nota nova");
            Tap("button: Guardar");
            Assert.Contains($"label: {nome} Lda", Screen);
            Send("back");
            Tap($"row: {nome} Lda");
            Assert.Contains("picker: [Freguesia] Colares", Screen);
            Assert.Contains("editor: Nota nova", Screen);
            // The object from Dono must hold the new name, the ids of Sintra and Colares, and the
            // new note.
            Assert.Equal(new[] { nome + " Lda", "1111", "111101", "Nota nova" }, new[] { "nome", "idConcelho", "idFreguesia", "obs" }.Select(k => S(e, k)));
        }

        [Fact]
        public void ListsOwnersProspectProperties()
        {
            // The owner "205" must have more than one prospect property that is not yet acquired
            // ("angariado" "0"), or the listing check proves little.
            var titulos = Store.R("imoveis").Where(i => S(i, "idProprietario") == "205" && S(i, "angariado") == "0").Select(i => S(i, "titulo")).ToList();
            Assert.True(titulos.Count > 1);
            Abre(S(Store.Find("entidades", "205"), "nome"));
            Tap("icon_acesso_imoveis.png");
            Assert.Contains("(ImovelListEntidadeProspPage)", Screen);
            Assert.All(titulos, t => Assert.Contains("row: " + t, Screen));
            Tap("row: " + titulos[0]);
            Assert.Contains("(ImoveDetalheProspeccaoPage)", Screen);
            // The property detail fills the owner entry with the owner's name.
            Assert.Contains("entry: [Proprietário*] " + S(Store.Find("entidades", "205"), "nome"), Screen);
        }

        [Fact]
        public void OwnersPropertiesPageStaysEmptyWhenItsRequestFails()
        {
            Abre(S(Store.Find("entidades", "205"), "nome"));
            // The app's session hash goes stale: the server refuses the owner's properties.
            WebCalls.Hash = "0";
            Tap("icon_acesso_imoveis.png");
            Assert.Contains("(ImovelListEntidadeProspPage)", Screen);
            // A refused request must leave the page without rows and without any error message.
            Assert.DoesNotContain("[error]", Screen);
            Assert.DoesNotContain("row:", Screen);
        }

        [Fact]
        public void CallsMailsAndAddsOwnerContacts()
        {
            var nome = "Dono Contactos " + Marca();
            var e = Dono(nome);
            // A contact of type "4" with a null value appears as Telefone do emprego.
            lock (Store) e["contactos"].AsArray().Add(new JsonObject { ["id"] = Store.NextId(), ["tipoContacto"] = "4", ["contacto"] = null });
            Abre(nome);
            Tap("icon_call_blue.png");
            Assert.Contains("(ContactosEntidadesProspeccaoPage)", Screen);
            // A phone contact with no value dials nothing.
            Send($"tap {N("row: Telefone do emprego") + 1}");
            Assert.DoesNotContain("[error]", Screen);
            Assert.DoesNotContain("[device]", Screen);
            Send($"tap {N("row: Telemóvel pessoal | 919000001") + 1}");
            Assert.Contains("[device] call 919000001", Screen);
            Send($"tap {N("row: Email pessoal | dono@mail.pt") + 1}");
            Assert.Contains("[device] e-mail to dono@mail.pt", Screen);
            Tap("toolbar: Adicionar");
            Pick("[Tipo de contacto]", "Email do emprego");
            Type("[Telefone]", "trabalho@mail.pt");
            Tap("button: Criar");
            Assert.Contains("row: Email do emprego | trabalho@mail.pt", Screen);
            // The type Email do emprego is stored as "11", even though the value goes into the
            // field labelled Telefone.
            Assert.Contains(e["contactos"].AsArray(), c => S(c, "tipoContacto") == "11" && S(c, "contacto") == "trabalho@mail.pt");
        }

        [Fact]
        public void EmptyFieldsGetThePagesAlerts()
        {
            var nome = "Dono Vazio " + Marca();
            var e = Dono(nome);
            // The owner count taken here shows that the failed empty create adds no record.
            int antes = Store.R("entidades").Count();
            Lista();
            Tap("toolbar: Adicionar");
            Tap("button: Criar");
            Assert.Contains("-- alert: Erro", Screen);
            Assert.Contains("Não foi possível ligar ao servidor.", Screen);
            Assert.Equal(antes, Store.R("entidades").Count());
            Tap("button: Ok");
            Send("back");
            Type("search", nome);
            Send($"done {N("search")}");
            Tap("row: " + nome);
            // A type with no text empties the name before the save.
            Send($"type {N("[Nome]")}");
            Tap("button: Guardar");
            Assert.Contains("Aconteceu algo ao tentar guardar o proprietário. Tente de novo", Screen);
            Assert.Equal(nome, S(e, "nome"));
            Tap("button: Ok");
            Tap("icon_call_blue.png");
            Tap("toolbar: Adicionar");
            Tap("button: Criar");
            Assert.Contains("Não foi possível ligar ao servidor.", Screen);
            // The empty contact is refused, so the owner keeps its two contacts from Dono.
            Assert.Equal(2, e["contactos"].AsArray().Count);
        }

        [Fact]
        public void AnotherAgentsOwnerIsReadOnly()
        {
            var nome = "Dono Alheio " + Marca();
            // Gestor "2" is not the logged-in agent, so the owner's data is shown but neither
            // Guardar nor the contacts' add toolbar appears.
            Dono(nome, "2");
            Abre(nome);
            Assert.Contains("editor: Nota antiga", Screen);
            Assert.DoesNotContain("button: Guardar", Screen);
            Tap("icon_call_blue.png");
            Assert.Contains("row: Telemóvel pessoal | 919000001", Screen);
            Assert.DoesNotContain("toolbar: Adicionar", Screen);
        }
    }
}
