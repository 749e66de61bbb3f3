/*
 * Checks the dashboard after login: greeting, chart, counter tiles and the modules they open,
 * which tiles a user's rights show, and the matches list and detail with its links, selection and
 * property e-mail. Rows counts list rows so a tile's counter can be compared with the list it
 * opens. Store.Falha is given a predicate over operation and query, and AppTest.Dispose sets it
 * back to null.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace CyroTix.Tests
{
    public class DashboardTests : AppTest
    {
        public DashboardTests(ServerFixture fixture) : base(fixture) { }

        /// <summary>
        /// One screen line per list row shown.
        /// </summary>
        int Rows() => Screen.Split('\n').Count(l => l.Contains("row: "));

        /// <summary>
        /// Opens the matches tile from the dashboard, then the match with that title.
        /// </summary>
        string Combo(string titulo)
        {
            Tap("| Combinações");
            return Tap("row: " + titulo);
        }

        [Fact]
        public void DashboardShowsTheGreetingTheCountersAndTilesThatOpenTheModules()
        {
            // The seeded match is dated 400 days back, and the final check expects it in the list
            // and in the counter.
            var cliente = "Cliente \"Combo\" 1\\B " + Guid.NewGuid().ToString("N")[..6];
            lock (Store)
            {
                var id = Store.NextId();
                Store.T("entidades").Add(new JsonObject { ["id"] = id, ["nome"] = cliente, ["gestor"] = "1" });
                Store.T("combinacoes").Add(new JsonObject { ["id"] = Store.NextId(), ["idImovel"] = "1", ["idEntidade"] = id, ["data"] = DateTime.Today.AddDays(-400).ToString("yyyy-MM-dd") });
            }
            Login();
            Assert.Contains("label: Olá, Ana", Screen);
            Assert.Contains("label: O seu painel de bordo", Screen);
            Assert.Contains("chart: 2016 | 2017", Screen);
            foreach (var (tile, page) in new[] { ("Imóveis", "ImoveisSearchPage"), ("Em prospecção", "ProspeccaoImoveisListPage"),
                ("Clientes", "EntidadesListPage"), ("Proprietários", "EntidadesListPage"), ("Mensagens por ler", "MensagensListPage"),
                ("Leads novos", "LeadsListPage"), ("Tarefas de hoje", "AgendaListPage"), ("Combinações", "CombosListPage") })
            {
                // Each tile reads tap: count | name.
                Assert.Matches(@"tap: \d+ \| " + tile + "\n", Screen);
                Tap("| " + tile);
                Assert.Contains($"({page})", Screen);
                // If back does not reach the dashboard, the app is restarted on the same data
                // folder so the next tile starts from the dashboard.
                if (!Send("back").Contains("(DashboardPage)")) Restart();
            }
            Tap("| Proprietários");
            Assert.Contains("| PRO-", Screen);
            Assert.DoesNotContain("| CLI-", Screen);

            // After restarting, the matches counter is read again; the full list must hold exactly
            // that many rows.
            Restart();
            var combos = Regex.Match(Screen, @"tap: (\d+) \| Combinações").Groups[1].Value;
            Tap("| Combinações");
            Assert.True(Rows() > 1, Screen);
            Assert.Equal(combos, Rows().ToString());
            Assert.Contains(cliente, Screen);
        }

        [Fact]
        public void AMatchesPageThatFailsLoadsOnTheNextScroll()
        {
            Login();
            var combos = Regex.Match(Screen, @"tap: (\d+) \| Combinações").Groups[1].Value;
            // Only requests for page "2" of the matches list match the predicate; page 1 gives 5
            // rows and the scroll must bring the rest, up to the tile's count.
            lock (Store) Store.Falha = (op, q) => op == "getImoveisCombinacoesLista" && q["pagina"] == "2";
            Tap("| Combinações");
            Assert.Equal(5, Rows());
            Send($"scroll {N("list")}");
            Assert.Equal(combos, Rows().ToString());
        }

        [Fact]
        public void TilesFollowTheUsersMenuFlags()
        {
            Login("rui.costa", "Porto2024");
            Assert.Contains("label: Olá, Rui", Screen);
            // This user gets no chart, sees Em prospecção as a plain label rather than a tile, and
            // has no owners tile.
            Assert.DoesNotContain("chart:", Screen);
            Assert.Contains("label: Em prospecção", Screen);
            Assert.DoesNotContain("| Em prospecção", Screen);
            Assert.DoesNotContain("| Proprietários", Screen);
            Assert.Contains("| Clientes", Screen);
            Assert.Contains("| Leads novos", Screen);
            // Rui may not e-mail a property: the match has no mail icon.
            Combo("Apartamento T1 para arrendar na Foz");
            Assert.Contains("(CombosDetalhePage)", Screen);
            Assert.DoesNotContain("icon_send_message_blue", Screen);
        }

        [Fact]
        public void MatchOpensWithLinksToThePropertyAndTheClientAndIsAddedToTheSelection()
        {
            Login();
            Tap("| Combinações");
            // Row count before opening the match, compared after back and again after refresh.
            int linhas = Rows();
            Tap("row: Apartamento T2 nas Avenidas Novas");
            Assert.Contains("label: AT-1001", Screen);
            Assert.Contains("label: 325.000 €", Screen);
            Assert.Contains("label: Ana Martins, Sofia Almeida", Screen);
            Assert.Contains("label: 2 - 3", Screen);
            Assert.Contains("label: 200000 - 350000 €", Screen);
            Assert.Contains("label: Avenidas Novas, Campo de Ourique", Screen);
            Tap("image (tap): arrowIconBlue.png");
            Assert.Contains("(ImovelDetalhePage)", Screen);
            Assert.Contains("label: AT-1001", Screen);
            Send("back");
            // The element after the client's name opens the client.
            Send($"tap {N("label: João Pereira") + 1}");
            Assert.Contains("(EntidadeDetailPage)", Screen);
            Assert.Contains("label: CLI-0001", Screen);
            Send("back");
            Tap("toolbar: Add. Selecção");
            Assert.Contains("Tem a certeza que quer adicionar à selecção?", Screen);
            Tap("button: Sim");
            Assert.Contains("-- alert: Sucesso", Screen);
            // Confirming marks match 1101 as selected in the store.
            Assert.Equal("1", Store.Find("combinacoes", "1101")["selecionado"].ToString());
            Tap("button: Ok");
            // Back on the list, and after a pull to refresh, every page is shown again from the first.
            Assert.Equal(linhas, Send("back").Split('\n').Count(l => l.Contains("row: ")));
            Send($"refresh {N("list (refresh)")}");
            Assert.Equal(linhas, Rows());
        }

        [Fact]
        public void MatchedPropertyIsEmailedToTheClient()
        {
            Login();
            Combo("Apartamento T2 nas Avenidas Novas");
            Tap("image (tap): icon_send_message_blue.png");
            Assert.Contains("(ShareEmailPage)", Screen);
            // The recipient picker has the client's address chosen and also offers Novo email.
            Assert.Contains("picker: [Email] joao.pereira@mail.pt (2/2) {Novo email | joao.pereira@mail.pt}", Screen);
            Assert.Contains("entry: ana.martins@atlantico.pt", Screen);
            var assunto = "Proposta " + Guid.NewGuid().ToString("N")[..6];
            Send($"type {N("label: Assunto*") + 1} {assunto}");
            Pick("picker: [Idioma] Português", "English");
            // The count before sending, so Skip(antes).Single() picks out exactly the one new
            // send.
            int antes = Store.R("envios").Count();
            Tap("button: Enviar");
            Assert.Contains("-- alert: Sucesso", Screen);
            var envio = Store.R("envios").Skip(antes).Single();
            Assert.Equal(assunto, envio["assunto"].ToString());
            Assert.Equal("joao.pereira@mail.pt", envio["para"].ToString());
            Assert.Equal("1", envio["idImovel"].ToString());
            Assert.Equal("PT1", envio["idioma"].ToString());
            Tap("button: Ok");
            Assert.Contains("(CombosDetalhePage)", Screen);
        }

        [Fact]
        public void EmailChecksTheRecipientAndTheSubject()
        {
            Login();
            Combo("Apartamento T2 nas Avenidas Novas");
            Tap("image (tap): icon_send_message_blue.png");
            int antes = Store.R("envios").Count();
            Tap("button: Enviar");
            Assert.Contains("-- alert: Erro", Screen);
            Assert.Contains("Preencha todos os campos(*)", Screen);
            Tap("button: Ok");
            Pick("picker: [Email]", "Novo email");
            // A malformed address is refused with the same message, and no send is stored.
            Send($"type {N("label: Novo email*") + 1} nao-e-um-email");
            Send($"type {N("label: Assunto*") + 1} Assunto");
            Tap("button: Enviar");
            Assert.Contains("Preencha todos os campos(*)", Screen);
            Tap("button: Ok");
            Assert.Equal(antes, Store.R("envios").Count());
            Send($"type {N("label: Novo email*") + 1} novo.cliente@exemplo.pt");
            Tap("button: Enviar");
            Assert.Contains("-- alert: Sucesso", Screen);
            Assert.Equal("novo.cliente@exemplo.pt", Store.R("envios").Skip(antes).Single()["para"].ToString());
        }
    }
}
