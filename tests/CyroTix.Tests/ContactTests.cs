/*
 * Exercises the contact screens: listing and searching clients, owners and promoters, the detail
 * page's labelled fields, creating clients, rights-based limits, and the call and mail icons.
 * Checks read the screen after each command, partly as regexes through Has, and the created or
 * seeded rows in the Store. Device actions show on the screen as [device] lines, which is how the
 * call and mail taps are checked.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;
using static CyroTix.Server.Store;

namespace CyroTix.Tests
{
    public class ContactTests : AppTest
    {
        public ContactTests(ServerFixture fixture) : base(fixture) { }

        /// <summary>
        /// Logs in and opens the contacts list on clients; a tab name switches to that tab first.
        /// </summary>
        void Entidades(string tab = null)
        {
            Login();
            Menu("Entidades");
            if (tab != null) Tap("button: " + tab);
        }

        /// <summary>
        /// Types the text, then sends done on the same field to submit the search.
        /// </summary>
        void Search(string text)
        {
            Type("search", text);
            Send($"done {N("search")}");
        }

        /// <summary>
        /// Opens the add menu and picks the kind of contact, returning the form's screen.
        /// </summary>
        string NovoCliente(string tipo = "Cliente")
        {
            Tap("toolbar: Mais.png");
            return Tap("button: " + tipo);
        }

        /// <summary>
        /// Patterns use \n\[\d+\] so a value must be the very next numbered element after its
        /// label, not anywhere on the page.
        /// </summary>
        void Has(string pattern) => Assert.Matches(new Regex(pattern), Screen);

        [Fact]
        public void ListsAndSearchesClientsOwnersAndPromoters()
        {
            Login();
            // Login lands on the dashboard, whose owners tile opens the owners list directly.
            Tap("| Proprietários");
            Assert.Contains("row: Maria Oliveira | Lisboa | PRO-0001", Screen);
            Assert.Contains("row: Rui Mendes | Lagos | PRO-0004", Screen);
            // The lowercase query still finds the capitalised name, and non-matching rows are
            // dropped.
            Search("costa");
            Assert.Contains("row: Helena Costa | Estoril | PRO-0003", Screen);
            Assert.DoesNotContain("Maria Oliveira", Screen);

            Menu("Entidades");
            Assert.Contains("row: João Pereira | Lisboa | CLI-0001", Screen);
            Assert.Contains("row: Tiago Fernandes | Lisboa | CLI-0007", Screen);
            // The promoter tab replaces the client rows rather than adding to them.
            Tap("button: Promotor");
            Assert.Contains("row: Construções Tejo, Lda | Lisboa | PRM-0001", Screen);
            Assert.Contains("row: Douro Habitat, SA | Porto | PRM-0002", Screen);
            Assert.DoesNotContain("CLI-0001", Screen);
        }

        [Fact]
        public void DetailShowsTheContactsAddressAndManager()
        {
            Entidades();
            Tap("row: João Pereira | Lisboa");
            Assert.Contains("(EntidadeDetailPage)", Screen);
            // Phone and email values are each followed by an icon element; those icons are what
            // the call and mail tests tap.
            Has(@"label: Telemóvel pessoal\n\[\d+\] label: 912345678\n\[\d+\] image \(tap\): icon_call_blue");
            Has(@"label: Email pessoal\n\[\d+\] label: joao.pereira@mail.pt\n\[\d+\] image \(tap\): icon_send_message_blue");
            Has(@"label: Gestor\n\[\d+\] label: Ana Martins");
            Has(@"label: Situação\n\[\d+\] label: Com visitas marcadas");
            Has(@"label: Endereço\n\[\d+\] label: Rua Ferreira Borges, 45\n");
            Has(@"label: Código postal\n\[\d+\] label: 1350-100\n\[\d+\] label: Localidade\n\[\d+\] label: Lisboa");

            Send("back");
            Tap("button: Proprietários");
            Tap("row: António Silva");
            Has(@"label: Tipo de entidade\n\[\d+\] label: Proprietário");
            Has(@"label: Telefone pessoal\n\[\d+\] label: 226112233");
            // In the verbatim pattern N\\A matches the literal text N\A.
            Has(@"label: Interessado\n\[\d+\] label: N\\A");
            Assert.DoesNotContain("icon_send_message_blue", Screen);

            Send("back");
            Tap("button: Promotor");
            Tap("row: Construções Tejo");
            Has(@"label: Email do emprego\n\[\d+\] label: comercial@construcoestejo.pt");
        }

        [Fact]
        public void CreatesAClientWithTheAutomaticReference()
        {
            // The quote and backslash in the name must survive into the list row and the stored
            // record.
            var nome = "Cliente \"" + Guid.NewGuid().ToString("N")[..6] + "\" 1\\B";
            Entidades();
            NovoCliente();
            Assert.Contains("(CriarEntidadePage)", Screen);
            // Turning on the switch fills the reference entry with a CLI- number, captured to
            // check on the list and in the store.
            Send($"toggle {N("switch")}");
            var refe = Regex.Match(Screen, @"entry: \[Referência\] (CLI-\d+)").Groups[1].Value;
            Assert.NotEqual("", refe);
            Type("entry: [Nome]", nome);
            // Nine digits that vary per run: 91 plus the first seven of HHmmssfff, so 14:03:27.512
            // gives 911403275.
            Type("entry: [Telemóvel]", "91" + DateTime.Now.ToString("HHmmssfff")[..7]);
            Type("entry: [Email]", nome.Replace(" ", ".") + "@mail.pt");
            Pick("picker: [País]", "Portugal");
            Pick("picker: [Distrito]", "Lisboa");
            Pick("picker: [Concelho]", "Cascais");
            Pick("picker: [Freguesia]", "Carcavelos e Parede");
            Pick("picker: [Interessado em]", "Arrendar");
            Tap("button: Guardar");
            Assert.Contains("(EntidadesListPage)", Screen);
            // The new row appears only after a pull to refresh.
            Send($"refresh {N("list (refresh)")}");
            Assert.Contains($"row: {nome} | Cascais | {refe}", Screen);

            var e = Store.R("entidades").Single(x => S(x, "nome") == nome);
            // tipo "0" for a client, the generated reference, and the ids stored for the picked
            // district, municipality, parish and interest.
            Assert.Equal(("0", refe, "11", "1105", "110502", "3"), (S(e, "tipo"), S(e, "ref"), S(e, "idDistrito"), S(e, "idConcelho"), S(e, "idFreguesia"), S(e, "idInteressadoEm")));
            // Two contact entries, one for each of the two contact fields filled in.
            Assert.Equal(2, e["contactos"].AsArray().Count);
        }

        [Fact]
        public void CreateChecksTheNameAndAsksBeforeADuplicate()
        {
            // A fresh reference per run, so a Find by ref sees only this run's row.
            var refe = "CLI-T" + Guid.NewGuid().ToString("N")[..5];
            Entidades();
            NovoCliente();
            Tap("button: Guardar");
            Assert.Contains("-- alert: Erro", Screen);
            Assert.Contains("Preencha os campos obrigatórios.", Screen);
            Tap("button: Ok");

            // An existing name brings up the duplicate question; Não keeps the form and stores
            // nothing, Sim saves it.
            Type("entry: [Nome]", "João Pereira");
            Type("entry: [Referência]", refe);
            Tap("button: Guardar");
            Assert.Contains("Já existe um cliente com estes dados. Deseja criar mesmo assim?", Screen);
            Tap("button: Não");
            Assert.Contains("(CriarEntidadePage)", Screen);
            Assert.Null(Store.Find("entidades", refe, "ref"));
            Tap("button: Guardar");
            Tap("button: Sim");
            Assert.Contains("(EntidadesListPage)", Screen);
            Assert.Equal("João Pereira", S(Store.Find("entidades", refe, "ref"), "nome"));

            // The same reference again: the server refuses it and the form stays.
            NovoCliente();
            Type("entry: [Nome]", "Outro " + refe);
            Type("entry: [Referência]", refe);
            Tap("button: Guardar");
            Assert.Contains("Não foi possível criar o cliente.", Screen);
            Assert.DoesNotContain(Store.R("entidades"), x => S(x, "nome") == "Outro " + refe);
        }

        [Fact]
        public void AUserWithFewerRightsListsAndCreatesOnlyClients()
        {
            // This user's rights disable the owner and promoter tabs and leave only Cliente and
            // Cancelar in the add menu, as elements 1 and 2.
            Login("rui.costa", "Porto2024");
            Menu("Entidades");
            Assert.Contains("button (disabled): Proprietários", Screen);
            Assert.Contains("button (disabled): Promotor", Screen);
            Tap("toolbar: Mais.png");
            Assert.Contains("[1] button: Cliente\n[2] button: Cancelar", Screen);
        }

        [Fact]
        public void APromotersPropertiesOpenTheirDetail()
        {
            Entidades("Promotor");
            Tap("row: Construções Tejo");
            Tap("image (tap): icon_acesso_imoveis.png");
            Assert.Contains("(EntidadesImovelListPage)", Screen);
            Assert.Contains("| AT-1006", Screen);
            Assert.Contains("| AT-1008", Screen);
            Tap("row: Apartamento T3 no Parque das Nações");
            Assert.Contains("(ImovelDetalhePage)", Screen);
            Has(@"label: Referência\n\[\d+\] label: AT-1008");
        }

        [Fact]
        public void CallsAndMailsAContactAndTheirManager()
        {
            Entidades();
            Tap("row: João Pereira | Lisboa");
            Tap("image (tap): icon_call_blue.png");
            Assert.Contains("[device] call 912345678", Screen);
            Tap("image (tap): icon_send_message_blue.png");
            Assert.Contains("[device] e-mail to joao.pereira@mail.pt", Screen);
            // The icon after a listed number dials that number.
            Send($"tap {N("label: 213987654") + 1}");
            Assert.Contains("[device] call 213987654", Screen);
            // The icon after the manager's name dials the manager's number, not the contact's.
            Send($"tap {N("label: Ana Martins") + 1}");
            Assert.Contains("[device] call 213456781", Screen);
        }

        [Fact]
        public void ManagerCallDialsThisContactsManagerAfterAnotherContactIsOpened()
        {
            var assunto = "Visita " + Guid.NewGuid().ToString("N")[..6];
            // The seeded action ties another contact to the property reached below, giving a path
            // from one contact's page into another's.
            lock (Store) Store.T("accoes").Add(new JsonObject { ["id"] = Store.NextId(), ["idAngariador"] = "1", ["idTipoAccao"] = "1", ["dia"] = -1, ["hora"] = "10:00",
                ["minutos"] = "30", ["assunto"] = assunto, ["texto"] = "", ["finalizado"] = "0", ["idEntidade"] = "101", ["idImovel"] = "3" });
            Entidades();
            Tap("row: Marta Sousa");
            Tap("icon_acoes_comerciai");
            Tap("Visita ao T1");
            Tap("label (tap): Apartamento T1 para arrendar na Foz");
            Tap("button: Acções");
            Tap(assunto);
            Tap("label (tap): João Pereira");
            Assert.Contains("label: CLI-0001", Screen);
            // Six backs unwind contact, seeded action, property's action list, property, first
            // action and action list, back to the first contact.
            for (int i = 0; i < 6; i++) Send("back");
            Assert.Contains("label: CLI-0002", Screen);
            // The manager call must dial this page's manager, not the manager of the contact
            // opened last.
            Send($"tap {N("label: Rui Costa") + 1}");
            Assert.Contains("[device] call 226543210", Screen);
        }

        [Fact]
        public void DialsOnlyNumbersThePhonewordTranslatorAccepts()
        {
            var nome = "Tel " + Guid.NewGuid().ToString("N")[..6];
            // Three digits from the tick count, e.g. ticks ending in 42 give "042", so the number
            // differs between runs.
            var n = (DateTime.Now.Ticks % 1000).ToString("000");
            Entidades();
            NovoCliente();
            Type("entry: [Nome]", nome);
            Type("entry: [Telefone]", "+351 21 000 " + n);
            Type("entry: [Telemóvel]", "ver e.mail");
            Tap("button: Guardar");
            Search(nome);
            Tap("row: " + nome);
            Tap("image (tap): icon_call_blue.png");
            // The dialled number is the entered one without its spaces.
            Assert.Contains($"[device] call +35121000{n}", Screen);
            // A mobile holding words rather than digits produces no device action.
            Send($"tap {N("label: ver e.mail") + 1}");
            Assert.DoesNotContain("[device]", Screen);
        }

        [Fact]
        public void CallsAndMailsFromPropertyAndLeadPages()
        {
            Entidades("Promotor");
            Tap("row: Construções Tejo");
            Tap("image (tap): icon_acesso_imoveis.png");
            Tap("row: Apartamento T3 no Parque das Nações");
            // On a row, the element one after is the call icon and two after is the mail icon.
            Send($"tap {N("row: Sofia Almeida") + 1}");
            Assert.Contains("[device] call 213456782", Screen);
            Send($"tap {N("row: Sofia Almeida") + 2}");
            Assert.Contains("[device] e-mail to sofia.almeida@atlantico.pt", Screen);
            Send($"tap {N("row: Construções Tejo") + 1}");
            Assert.Contains("[device] call 218765432", Screen);

            Menu("Leads");
            Tap("row: Joana Matos");
            Tap("image (tap): icon_call_blue.png");
            Assert.Contains("[device] call 914141414", Screen);
            Tap("image (tap): icon_send_message_blue.png");
            Assert.Contains("[device] e-mail to joana.matos@mail.pt", Screen);
        }
    }
}
