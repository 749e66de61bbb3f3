using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;
using static CyroTix.Server.Store;

namespace CyroTix.Tests
{
    public class InboxTests : AppTest
    {
        public InboxTests(ServerFixture fixture) : base(fixture) { }

        // The menu opens a page again only after another one was chosen.
        string Reopen(string item) { Menu("Painel"); return Menu(item); }
        /// <summary>
        /// Takes the last match, so a value repeated across runs finds the newest record.
        /// </summary>
        JsonObject Rec(string table, string key, string value) => Store.R(table).LastOrDefault(r => S(r, key) == value);
        /// <summary>
        /// Marks the record unread, so a test can prove that opening it marks it read.
        /// </summary>
        void Unread(string table, string id) { lock (Store) Store.Find(table, id)["lido"] = "0"; }
        /// <summary>
        /// Six hex digits of a new Guid, enough to tell this run's records apart.
        /// </summary>
        static string Uid() => Guid.NewGuid().ToString("N").Substring(0, 6);
        // The number of the k-th element whose line holds the text.
        int Nth(string text, int k) => int.Parse(Regex.Matches(Screen, @"\[(\d+)\] (.*)").Where(m => m.Groups[2].Value.Contains(text)).ElementAt(k - 1).Groups[1].Value);

        [Fact]
        public void RequestOpensMarkedReadAndCallsOrMails()
        {
            // Unread first, so the check below shows that opening the request marks it read.
            Unread("pedidos", "905");
            // The quotes, backslash and CRLF check escaping. The screen shows the line break as a
            // space.
            string nome = "Rita \"Rô\" 1\\B " + Uid();
            // Dated 400 days back, the request must still be listed.
            lock (Store) Store.T("pedidos").Add(new JsonObject { ["id"] = Store.NextId(), ["idImovel"] = "1", ["tipo"] = "Pedido de informação", ["nome"] = nome,
                ["mensagem"] = "Tem \"garagem\"?\r\nC:\\docs", ["data"] = DateTime.Today.AddDays(-400).ToString("yyyy-MM-dd"), ["hora"] = "09:00", ["lido"] = "1" });
            Login();
            Menu("Pedidos");
            Assert.Contains("row: Luísa Teixeira | Pedido de informação - AT-1001", Screen);
            Assert.Contains("row: Nuno Cardoso", Screen); // on the second page
            Tap("row: " + nome);
            Assert.Contains("label: Tem \"garagem\"? C:\\docs", Screen);
            Send("back");
            Tap("row: Paula Reis");
            Assert.Contains("label: O recheio está incluído?", Screen);
            Assert.Equal("1", S(Store.Find("pedidos", "905"), "lido"));
            Assert.Contains("[device] call 925666777", Tap("icon_call_blue"));
            Assert.Contains("[device] e-mail to paula.reis@mail.pt", Tap("icon_send_message_blue"));
        }

        [Fact]
        public void RequestsAndMessagesLoadAFailedPageOnTheNextScroll()
        {
            Login();
            foreach (var (menu, op) in new[] { ("Pedidos", "getPedidosInformacaoLista2Vs"), ("Mensagens", "getMensagensLista") })
            {
                // Set again for each menu, so only that list's second page fails.
                lock (Store) Store.Falha = (o, q) => o == op && q["pagina"] == "2";
                Reopen(menu);
                // Splitting on "row: " gives one more part than there are rows. The 5 rows are the
                // first page.
                Assert.Equal(5, Screen.Split("row: ").Length - 1);
                Send($"scroll {N("list")}");
                Assert.True(Screen.Split("row: ").Length - 1 > 5, Screen);
            }
        }

        [Fact]
        public void LeadOpensMarkedRead()
        {
            Unread("leads", "955");
            Login();
            Menu("Leads");
            Assert.Contains("row: Patrícia Rocha | Portal imobiliário - AT-1003", Screen); // on the second page
            Tap("row: Sónia Batista");
            Assert.Contains("== Montra da loja (LeadsDetalhePage)", Screen);
            Assert.Contains("label: Ainda não atribuída.", Screen);
            Assert.Equal("1", S(Store.Find("leads", "955"), "lido"));
        }

        [Fact]
        public void LeadReassignedShowsItsNewAgent()
        {
            // The "e" and "l" prefixes keep these ids apart from the numeric ones of NextId and
            // the seed.
            string u = Uid(), nome = "Lead J12 " + u;
            lock (Store)
            {
                Store.T("entidades").Add(new JsonObject { ["id"] = "e" + u, ["tipo"] = "0", ["ref"] = "J12-" + u, ["nome"] = nome, ["gestor"] = "1" });
                Store.T("leads").Add(new JsonObject { ["id"] = "l" + u, ["idOrigem"] = "1", ["idAngariador"] = "1", ["nome"] = nome, ["idEntidade"] = "e" + u, ["data"] = DateTime.Today.ToString("yyyy-MM-dd"), ["hora"] = "23:59", ["lido"] = "0" });
            }
            Login();
            Menu("Leads");
            Tap("row: " + nome);
            Tap("button: Transferir lead");
            Pick("picker: [Atribuir a]", "Miguel Ferreira");
            // The form's only switch. After sending, the entity's manager must follow the lead's
            // new agent.
            Send("toggle " + N("switch:"));
            Tap("button: Enviar");
            Assert.Contains("Lead guardado com sucesso.", Screen);
            Tap("Ok");
            // The agent picked is stored as id 4, both on the lead and as the entity's manager.
            Assert.Equal("4", S(Store.Find("leads", "l" + u), "idAngariador"));
            Assert.Equal("4", S(Store.Find("entidades", "e" + u), "gestor"));
            Reopen("Leads");
            Tap("row: " + nome);
            Assert.Contains("label: Miguel Ferreira", Screen);
        }

        void NewLead()
        {
            Menu("Leads");
            Tap("toolbar: Criar Lead");
        }

        [Fact]
        public void LeadCreatedWithNewContactShowsInTheList()
        {
            string nome = "Lead Novo " + Uid();
            Login();
            NewLead();
            Pick("picker: [Origem]", "Telefone");
            Pick("picker: [Anúncios activos]", "Imovirtual");
            Pick("picker: [Interesse]", "Comprar");
            Pick("picker: [Atribuir a]", "Sofia Almeida");
            Tap("tap: Pesquisar imóvel");
            Type("search", "Campo de Ourique");
            Send("done " + N("search"));
            Tap("row: Apartamento T2 em Campo de Ourique");
            Tap("AdicionarCliente");
            Type("[Nome*]", nome);
            Type("[Telefone]", "960001122");
            Type("[Email]", "novo@j12.pt");
            Send("toggle " + Nth("switch: off", 2)); // Cliente
            Type("editor", "Ligou hoje");
            Tap("button: Enviar");
            Assert.Contains("Lead guardado com sucesso.", Screen);
            Tap("Ok");
            var l = Rec("leads", "nome", nome);
            // These are the ids the chosen options are stored under, along with the typed contact
            // fields.
            Assert.Equal(("3", "2", "2", "3", "960001122", "novo@j12.pt", "Ligou hoje"),
                (S(l, "idOrigem"), S(l, "idAnuncio"), S(l, "idInteresse"), S(l, "idAngariador"), S(l, "telefone"), S(l, "email"), S(l, "obs")));
            Assert.Equal("Apartamento T2 em Campo de Ourique", S(Store.Find("imoveis", S(l, "idImovel")), "titulo"));
            // Type "0" is a client, as set by the switch turned on above.
            Assert.Equal("0", S(Store.Find("entidades", S(l, "idEntidade")), "tipo"));
            Reopen("Leads");
            Assert.Contains($"row: {nome} | Telefone - Apartamento T2 em Campo de Ourique", Screen);
        }

        [Fact]
        public void LeadFormAlertsAndContactChecks()
        {
            Login();
            NewLead();
            // The alerts come in this order, each only once the one before is met. First the
            // observations, then the entity type while searching with nothing picked. In add mode
            // they are the required name, a contact, the type and finally a duplicate.
            Assert.Contains("Deve preencher o campo Observações.", Tap("button: Enviar"));
            Tap("Ok");
            Type("editor", "Obs J12");
            Assert.Contains("Deve seleccionar um tipo de entidade.", Tap("button: Enviar")); // search mode, nothing picked
            Tap("Ok");
            Tap("AdicionarCliente");
            Assert.Contains("Preencha os campos obrigatórios.", Tap("button: Enviar"));
            Tap("Ok");
            Type("[Nome*]", "Joao P");
            Assert.Contains("Preencha pelo menos um contacto.", Tap("button: Enviar"));
            Tap("Ok");
            Type("[Telefone]", "912 345 678");
            Assert.Contains("Deve seleccionar um tipo de entidade.", Tap("button: Enviar"));
            Tap("Ok");
            Send("toggle " + Nth("switch: off", 2));
            int antes = Store.R("leads").Count();
            // The name and phone match an existing client. "Não" stores no lead, while "Sim" saves
            // it on that client.
            Assert.Contains("Já existe um cliente com estes dados.", Tap("button: Enviar"));
            Tap("Não");
            Assert.Equal(antes, Store.R("leads").Count());
            Tap("button: Enviar");
            Tap("Sim");
            Assert.Contains("Lead guardado com sucesso.", Screen);
            Tap("Ok");
            var l = Store.R("leads").Last();
            // The lead takes the existing client's id and name, not the typed ones.
            Assert.Equal(("101", "João Pereira", "Obs J12"), (S(l, "idEntidade"), S(l, "nome"), S(l, "obs")));
            // An existing contact picked through the search.
            NewLead();
            Tap("tap: Pesquisar cliente");
            Type("search", "Marta");
            Send("done " + N("search"));
            Tap("row: Marta Sousa");
            Type("editor", "Escolhida J12");
            Tap("button: Enviar");
            Tap("Ok");
            l = Rec("leads", "obs", "Escolhida J12");
            Assert.Equal(("102", "Marta Sousa"), (S(l, "idEntidade"), S(l, "nome")));
        }

        [Fact]
        public void LeadAddModeDropsAPickedContact()
        {
            Login();
            NewLead();
            Tap("tap: Pesquisar cliente");
            Type("search", "Marta");
            Send("done " + N("search"));
            Tap("row: Marta Sousa");
            // Switching to add mode drops the picked client. The typed contact is what gets
            // checked, and it is found to be a duplicate.
            Tap("AdicionarCliente");
            Tap("tap: Pesquisar imóvel");
            Type("search", "Campo de Ourique");
            Send("done " + N("search"));
            Tap("row: Apartamento T2 em Campo de Ourique");
            Type("[Nome*]", "Joao P");
            Type("[Telefone]", "912 345 678");
            Send("toggle " + Nth("switch: off", 2));
            Type("editor", "Obs modo novo");
            int antes = Store.R("leads").Count();
            Assert.Contains("Já existe um cliente com estes dados.", Tap("button: Enviar"));
            Tap("Não");
            Assert.Equal(antes, Store.R("leads").Count());
        }

        [Fact]
        public void MessageOpensMarkedReadAndLinksContactAndProperty()
        {
            // Unread first, so the check below shows that opening the message marks it read.
            Unread("mensagens", "1002");
            Login();
            Menu("Mensagens");
            Assert.Contains("row: Imobiliária Atlântico | Novos objectivos", Screen); // on the second page
            Tap("row: Rui Costa | Cliente interessado");
            Assert.Contains("label: A Marta Sousa pode ter interesse na loja de Lagos.", Screen);
            Assert.Equal("1", S(Store.Find("mensagens", "1002"), "lido"));
            Tap("label (tap): Marta Sousa");
            Assert.Contains("(EntidadeDetailPage)", Screen);
            Assert.Contains("label: CLI-0002", Screen);
            Send("back");
            Tap("label (tap): AT-1004");
            Assert.Contains("(ImovelDetalhePage)", Screen);
        }

        [Fact]
        public void MessageWrittenReachesItsRecipients()
        {
            string assunto = "Assunto J12 " + Uid();
            Login();
            Menu("Mensagens");
            Tap("toolbar: Criar Mensagem");
            Tap("tap: Destinatários");
            Assert.Contains("[success] Destinatário adicionado", Tap("row: Rui Costa"));
            Tap("row: Miguel Ferreira");
            Send("back");
            Assert.Contains("tap: Destinatários | Rui Costa | Miguel Ferreira", Screen);
            // Removing the second recipient leaves a single record to store.
            Send("tap " + (N("label: Miguel Ferreira") + 1)); // its remove icon
            Type("entry", assunto);
            Type("editor", "Texto J12");
            Tap("tap: Pesquisar imóvel");
            Type("search", "Campo de Ourique");
            Send("done " + N("search"));
            Tap("row: Apartamento T2 em Campo de Ourique");
            Tap("tap: Pesquisar cliente");
            Type("search", "Marta");
            Send("done " + N("search"));
            Tap("row: Marta Sousa");
            Tap("button: Enviar");
            Assert.Contains("(MensagensListPage)", Screen);
            var m = Store.R("mensagens").Where(x => S(x, "assunto") == assunto).ToList();
            // Single() proves there is one record: recipient 2 and sender 1, the user logged in,
            // with the linked client and property.
            Assert.Equal(("2", "1", "Texto J12", "102", "Apartamento T2 em Campo de Ourique"), (S(m.Single(), "idDestinatario"), S(m[0], "idEnviado"),
                S(m[0], "texto"), S(m[0], "idEntidade"), S(Store.Find("imoveis", S(m[0], "idImovel")), "titulo")));
            // Logs in as the recipient to find the message in their list.
            Menu("Sair");
            Login("rui.costa", "Porto2024");
            Menu("Mensagens");
            Assert.Contains($"row: Ana Martins | {assunto}", Screen);
        }

        [Fact]
        public void ReplyGoesToTheSenderAndAgencyReachesItsAgents()
        {
            string assunto = "Resposta J12 " + Uid();
            Login();
            Menu("Mensagens");
            Tap("row: Imobiliária Atlântico | Reunião geral");
            Assert.DoesNotContain("toolbar: Responder", Screen); // sent by the company
            Send("back");
            Tap("row: Sofia Almeida | Chaves do T2");
            Tap("toolbar: Responder");
            Assert.Contains("== Responder à mensagem (CriarMensagemPage)", Screen);
            // A reply has no recipient picker. It goes to the sender, id 3, with the original
            // message 1001 as idResposta.
            Assert.DoesNotContain("Destinatários", Screen);
            Type("entry", assunto);
            Type("editor", "Obrigada");
            Tap("button: Enviar");
            var r = Rec("mensagens", "assunto", assunto);
            Assert.Equal(("3", "1001"), (S(r, "idDestinatario"), S(r, "idResposta")));
            Send("back");
            Tap("toolbar: Criar Mensagem");
            Tap("tap: Destinatários");
            Tap("row: Todos na agência");
            Send("back");
            Type("entry", assunto + "b");
            Tap("button: Enviar");
            Assert.Equal(new[] { "3" }, Store.R("mensagens").Where(x => S(x, "assunto") == assunto + "b").Select(x => S(x, "idDestinatario")));
        }

        [Fact]
        public void FewerRightsHideRequestsTransferAndEntityTypes()
        {
            Login("rui.costa", "Porto2024");
            Send("menu");
            Assert.DoesNotContain("row: Pedidos", Screen);
            Tap("row: Leads");
            Tap("row: Joana Matos");
            Assert.DoesNotContain("Transferir lead", Screen);
            Send("back");
            Tap("toolbar: Criar Lead");
            Tap("AdicionarCliente");
            Assert.Equal(2, Regex.Matches(Screen, "switch:").Count); // notify by e-mail, client
            Assert.DoesNotContain("label: Proprietário", Screen);
            Assert.DoesNotContain("label: Promotor", Screen);
        }
    }
}
