/*
 * Drives the app through its commercial-action and agenda screens against the in-process server,
 * checking both the screen text and the rows the server's Store ends up holding. Each test logs
 * in, navigates by menu and taps elements found through N, and reads Screen after every command.
 * Some tests seed or remove Store rows under a lock on Store, before or during a flow, to set up
 * server-side cases such as a deleted appointment or extra search hits. The helpers build relative
 * dates, unique subjects and the command strings for calendar picks, fields that follow their
 * labels, and searches.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static CyroTix.Server.Store;

namespace CyroTix.Tests
{
    public class AgendaTests : AppTest
    {
        public AgendaTests(ServerFixture fixture) : base(fixture) { }

        /// <summary>
        /// Formats today plus d days, so seeded and expected dates move with the run date; Dia(3)
        /// is three days ahead in yyyy-MM-dd, the form stored rows use, while the dd/MM/yyyy form
        /// matches list rows.
        /// </summary>
        static string Dia(int d, string f = "yyyy-MM-dd") => DateTime.Today.AddDays(d).ToString(f);
        /// <summary>
        /// Appends a space and the first six hex digits of a new GUID, so a run's record can be
        /// found by exact match even when earlier runs left rows with the same base text in the
        /// shared Store.
        /// </summary>
        static string Unico(string s) => s + " " + Guid.NewGuid().ToString("N").Substring(0, 6);
        /// <summary>
        /// Sends a date to the element whose line holds "calendar:"; a yyyy-MM value changes the
        /// month shown, while a full yyyy-MM-dd opens that day's page.
        /// </summary>
        string Calendario(string dia) => Send($"date {N("calendar:")} {dia}");
        /// <summary>
        /// Targets the element numbered one after the label, which is the input laid out right
        /// below it; cmd is type, time or toggle, and toggle is sent with an empty value.
        /// </summary>
        string Apos(string label, string cmd, string value) => Send($"{cmd} {N(label) + 1} {value}");
        /// <summary>
        /// Types the text into the search field, then sends done on it, and returns the screen
        /// after done.
        /// </summary>
        string Procurar(string texto) { Send($"type {N("search")} {texto}"); return Send($"done {N("search")}"); }

        [Fact]
        public void ContactAndPropertyListTheirCommercialActions()
        {
            Login();
            Menu("Entidades");
            Tap("row: João Pereira");
            Tap("icon_acoes_comerciai");
            Assert.Contains("(AccaoComercialListPage)", Screen);
            // Rows read type | date and time | subject; the seeded dates are relative to today,
            // hence the negative offsets.
            Assert.Contains("row: Reunião | " + Dia(-1, "dd/MM/yyyy") + " 09:00 | Negociação de preço", Screen);
            Assert.Contains("row: Visita | " + Dia(-10, "dd/MM/yyyy") + " 10:00 | Primeira visita", Screen);
            // Actions are filtered per contact: this visit belongs to another contact's property
            // and must not appear here.
            Assert.DoesNotContain("Visita ao apartamento", Screen);

            // The same list reached from a property shows that property's actions instead.
            Menu("Prospecção de imóveis");
            Tap("row: Apartamento T3 na Avenida da República");
            Tap("button: Acções");
            Assert.Contains("row: Chamada telefónica | " + Dia(-7, "dd/MM/yyyy") + " 11:30 | Primeiro contacto com a proprietária", Screen);
            Assert.Contains("Visita ao apartamento", Screen);
            Assert.DoesNotContain("Negociação de preço", Screen);
        }

        [Fact]
        public void ViewAnActionFollowItsLinksAndFinalizeIt()
        {
            Login();
            Menu("Prospecção de imóveis");
            Tap("row: Apartamento T3 na Avenida da República");
            Tap("button: Acções");
            Tap("Visita ao apartamento");
            Assert.Contains("(AccaoComercialDetalhePage)", Screen);
            Assert.Contains("label: Precisa de obras na cozinha.", Screen);
            // Both links on the detail open their targets, and back returns to the action detail,
            // so Finalizar is still reachable afterwards.
            Tap("label (tap): Apartamento T3 na Avenida da República");
            Assert.Contains("(ImovelDetalhePage)", Screen);
            Send("back");
            Tap("label (tap): Fernanda Gomes");
            Assert.Contains("(EntidadeDetailPage)", Screen);
            Assert.Contains("PRO-0005", Screen);
            Send("back");

            // Finalizing returns to the list and sets finalizado to "1" on action 857; reopening
            // it then offers no Finalizar button.
            Tap("button: Finalizar");
            Assert.Contains("[success] Dados actualizados.", Screen);
            Assert.Contains("(AccaoComercialListPage)", Screen);
            Assert.Equal("1", S(Store.Find("accoes", "857"), "finalizado"));
            Tap("Visita ao apartamento");
            Assert.DoesNotContain("button: Finalizar", Screen);
        }

        [Fact]
        public void RecordAnActionForAContactAndAddItToTheAgenda()
        {
            // The subject carries a double quote and a backslash, so the exact matches on screen
            // and in the store pass only if both come through unchanged.
            var assunto = Unico("Visita \"T4\" 1\\B");
            Login();
            Menu("Entidades");
            Tap("row: Tiago Fernandes");
            Tap("icon_acoes_comerciai");
            Tap("toolbar: Adicionar");
            Assert.Contains("(CriarAccaoComercialPage)", Screen);
            Pick("picker: [Tipo de acção*]", "Visita");
            Apos("label: Assunto*", "type", assunto);
            Send($"date {N("date:")} {Dia(3)}");
            Apos("label: Hora de início", "time", "10:00");
            Apos("label: Hora de fim", "time", "10:45");
            Apos("label: Descrição", "type", "Quer voltar com a família");
            // This toggle is what makes the create also add the agenda row checked below.
            Apos("label: Adicionar à agenda", "toggle", "");
            Tap("tap: Pesquisar imóvel");
            Procurar("Estoril");
            Tap("row: Moradia T4 com piscina no Estoril");
            Assert.Contains("tap: Moradia T4 com piscina no Estoril", Screen);
            Tap("button: Criar");

            Assert.Contains("(AccaoComercialListPage)", Screen);
            Assert.Contains("row: Visita | " + Dia(3, "dd/MM/yyyy") + " 10:00 | " + assunto, Screen);
            var a = Store.R("accoes").Single(r => S(r, "assunto") == assunto);
            // minutos comes from the two times: 10:00 to 10:45 gives 45, and a new action starts
            // with finalizado "0".
            Assert.Equal(("107", "2", "1", Dia(3), "45", "0"), (S(a, "idEntidade"), S(a, "idImovel"), S(a, "idTipoAccao"), S(a, "data"), S(a, "minutos"), S(a, "finalizado")));
            var ag = Store.R("agenda").Single(r => S(r, "assunto") == assunto);
            Assert.Equal((Dia(3), "10:00", "10:45", "107"), (S(ag, "data"), S(ag, "horaIni"), S(ag, "horaFim"), S(ag, "idEntidade")));

            Menu("Agenda");
            Calendario(Dia(3));
            // Day rows read subject | start | - | end | state, and a new appointment is Pendente.
            Assert.Contains("row: " + assunto + " | 10:00 | - | 10:45 | Pendente", Screen);
        }

        [Fact]
        public void BrowseTheAgendaByMonthDayAndAppointment()
        {
            Login();
            Menu("Agenda");
            // The agenda opens on the current month, with markers on today and two days ahead.
            Assert.Contains("calendar: " + Dia(0, "yyyy-MM"), Screen);
            Assert.Contains("appointment: " + Dia(0), Screen);
            Assert.Contains("appointment: " + Dia(2), Screen);

            // Three months ahead the shown month changes and today's marker is gone.
            Calendario(DateTime.Today.AddMonths(3).ToString("yyyy-MM"));
            Assert.Contains("calendar: " + DateTime.Today.AddMonths(3).ToString("yyyy-MM"), Screen);
            Assert.DoesNotContain("appointment: " + Dia(0), Screen);
            Calendario(Dia(0));
            Assert.Contains("(AgendaDiaPage)", Screen);
            Assert.Contains("row: Visita ao T2 das Avenidas Novas | 10:00 | - | 11:00", Screen);
            Assert.Contains("row: Ligar à proprietária do T3 | 15:30 | - | 16:00", Screen);

            Tap("Visita ao T2 das Avenidas Novas");
            Assert.Contains("(AgendaDetalhePage)", Screen);
            Assert.Contains("label: Levar chaves e planta.", Screen);
            Tap("label (tap): João Pereira");
            Assert.Contains("(EntidadeDetailPage)", Screen);
            Assert.Contains("CLI-0001", Screen);
            Send("back");
            Tap("label (tap): AT-1001");
            Assert.Contains("(ImovelDetalhePage)", Screen);
            // Three backs: property to appointment detail, detail to day page, day page to
            // calendar, which shows today's marker again.
            Send("back");
            Send("back");
            Send("back");
            Assert.Contains("appointment: " + Dia(0), Screen);
        }

        [Fact]
        public void ADayOpensAgainAndShowsNoEventsWhenTheyFailToLoad()
        {
            Login();
            Menu("Agenda");
            Calendario(Dia(0));
            Send("back");
            // Reopening a day that was opened and left must open the day page again.
            Assert.Contains("(AgendaDiaPage)", Calendario(Dia(0)));
            Send("back");
            // The app's session hash goes stale: the server refuses the day's events.
            WebCalls.Hash = "0";
            // With the events refused the day page still opens, with no error shown and no rows
            // listed.
            Assert.Contains("(AgendaDiaPage)", Calendario(Dia(0)));
            Assert.DoesNotContain("[error]", Screen);
            Assert.DoesNotContain("row:", Screen);
        }

        [Fact]
        public void CloseAnAppointment()
        {
            Login();
            Menu("Agenda");
            Calendario(Dia(5));
            Tap("Avaliação em Cascais");
            Assert.Contains("label: Pendente", Screen);
            Tap("button: Finalizar");
            Assert.Contains("[success] Compromisso concluído", Screen);
            Assert.Contains("row: Avaliação em Cascais | 14:00 | - | 15:30 | Finalizado", Screen);
            // After closing, the day list shows Finalizado and appointment 805 holds idEstado "2".
            Assert.Equal("2", S(Store.Find("agenda", "805"), "idEstado"));
            Tap("Avaliação em Cascais");
            Assert.Contains("label: Finalizado", Screen);
            Assert.DoesNotContain("button: Finalizar", Screen);
        }

        [Fact]
        public void RefusedCloseAndCreateShowAnError()
        {
            var assunto = Unico("Já apagado");
            string id;
            // The row gets a fresh id, so this test owns an appointment it can delete mid-flow
            // without touching shared seed rows.
            lock (Store)
            {
                id = Store.NextId();
                Store.T("agenda").Add(new JsonObject { ["id"] = id, ["idAngariador"] = "1", ["idTipoAccao"] = "1", ["data"] = Dia(6), ["horaIni"] = "09:00",
                    ["horaFim"] = "10:00", ["assunto"] = assunto, ["texto"] = "", ["idEstado"] = "1", ["idEntidade"] = "101", ["idImovel"] = "1" });
            }
            Login();
            Menu("Agenda");
            Calendario(Dia(6));
            // The detail is opened before the removal, so the page holds an appointment the server
            // no longer has.
            Tap(assunto);
            // Deleted on the server meanwhile: the close is refused.
            lock (Store) Store.T("agenda").Remove(Store.Find("agenda", id));
            Tap("button: Finalizar");
            Assert.Contains("-- alert: Erro", Screen);
            Assert.DoesNotContain("[success]", Screen);
            // Dismissing the alert leaves the user on the detail page.
            Tap("button: Ok");
            Assert.Contains("(AgendaDetalhePage)", Screen);

            // An appointment with no action type is refused: the form stays.
            Send("back");
            Send("back");
            Tap("toolbar: Adicionar");
            Apos("label: Assunto", "type", assunto);
            Tap("button: Criar");
            Assert.Contains("-- alert: Erro", Screen);
            Assert.Contains("(AgendaCriarPage)", Screen);
            Assert.DoesNotContain(Store.R("agenda"), r => S(r, "assunto") == assunto);
        }

        [Fact]
        public void CreateAnAppointmentThatShowsOnItsDay()
        {
            var assunto = Unico("Reunião");
            // Forty days ahead always falls in a later month, since no month has more than 31
            // days, so the calendar must move to that month before its marker shows.
            var dia = DateTime.Today.AddDays(40);
            var casa = Unico("Casa \"Mar\" 1\\B no Estoril");
            var carlos = Unico("Carlos \"Zé\" 1\\B");
            // Seeds a property and a contact whose names match the searches below, so each search
            // must list the new row beside the older ones; the older rows are then picked.
            lock (Store)
            {
                Store.T("imoveis").Add(new JsonObject { ["id"] = Store.NextId(), ["titulo"] = casa });
                Store.T("entidades").Add(new JsonObject { ["id"] = Store.NextId(), ["nome"] = carlos });
            }
            Login();
            Menu("Agenda");
            Tap("toolbar: Adicionar");
            Assert.Contains("(AgendaCriarPage)", Screen);
            Send($"date {N("date:")} {dia:yyyy-MM-dd}");
            Apos("label: Hora de início", "time", "14:00");
            Apos("label: Hora de fim", "time", "15:00");
            Pick("picker: [Tipo de acção]", "Reunião");
            Apos("label: Assunto", "type", assunto);
            Apos("label: Resumo", "type", "Levar a proposta");
            Tap("tap: Pesquisar imóvel");
            Procurar("Estoril");
            Assert.Contains("row: " + casa, Screen);
            Tap("row: Moradia T4 com piscina no Estoril");
            Tap("tap: Pesquisar cliente");
            Procurar("Carlos");
            Assert.Contains("row: " + carlos, Screen);
            Tap("row: Carlos Rodrigues");
            Assert.Contains("tap: Carlos Rodrigues", Screen);
            Tap("button: Criar");

            Assert.Contains("(AgendaListPage)", Screen);
            var a = Store.R("agenda").Single(r => S(r, "assunto") == assunto);
            // The stored row keeps the entered date and times, the picked type as "2", the picked
            // contact and property, and idAngariador "1".
            Assert.Equal(($"{dia:yyyy-MM-dd}", "14:00", "15:00", "2", "103", "2", "1"),
                (S(a, "data"), S(a, "horaIni"), S(a, "horaFim"), S(a, "idTipoAccao"), S(a, "idEntidade"), S(a, "idImovel"), S(a, "idAngariador")));
            Calendario($"{dia:yyyy-MM}");
            Assert.Contains($"appointment: {dia:yyyy-MM-dd}", Screen);
            Calendario($"{dia:yyyy-MM-dd}");
            Assert.Contains("row: " + assunto + " | 14:00 | - | 15:00 | Pendente", Screen);
            Tap(assunto);
            Assert.Contains("label: Levar a proposta", Screen);
            Assert.Contains("label (tap): Carlos Rodrigues", Screen);
            // The property link shows its reference rather than the title picked in the search.
            Assert.Contains("label (tap): AT-1002", Screen);
        }

        [Fact]
        public void AppointmentTimesStayWithinTheDay()
        {
            Login();
            Menu("Agenda");
            Tap("toolbar: Adicionar");
            // 23:59 leaves no later minute in the day for the end; only the absence of an error
            // and the moved end are checked.
            Apos("label: Hora de início", "time", "23:59");
            Assert.DoesNotContain("[error]", Screen);
            Assert.DoesNotContain("time: 08:00", Screen); // the end follows the start
            Apos("label: Hora de fim", "time", "0:00");
            Assert.DoesNotContain("[error]", Screen);
            Assert.DoesNotContain("time: 23:59", Screen); // the start follows the end
        }

        [Fact]
        public void RecordingAnActionNeedsItsTypeAndSubject()
        {
            var assunto = Unico("Sem tipo");
            Login();
            Menu("Entidades");
            Tap("row: Carlos Rodrigues");
            Tap("icon_acoes_comerciai");
            Tap("toolbar: Adicionar");
            // Three refused submits follow: nothing filled, type only, and subject only after the
            // type is set back to Seleccione; each gives the same alert and keeps the form.
            Tap("button: Criar");
            Assert.Contains("-- alert: Erro", Screen);
            Assert.Contains("Preencha os campos obrigatórios.", Screen);
            Tap("button: Ok");
            Pick("picker: [Tipo de acção*]", "Visita");
            Tap("button: Criar");
            Assert.Contains("Preencha os campos obrigatórios.", Screen);
            Tap("button: Ok");
            Pick("picker: [Tipo de acção*]", "Seleccione");
            Apos("label: Assunto*", "type", assunto);
            Tap("button: Criar");
            Assert.Contains("Preencha os campos obrigatórios.", Screen);
            Tap("button: Ok");
            Assert.Contains("(CriarAccaoComercialPage)", Screen);
            Assert.DoesNotContain(Store.R("accoes"), r => S(r, "assunto") == assunto);
        }

        [Fact]
        public void ActionListKeepsItsContactAfterFollowingALink()
        {
            Login();
            Menu("Entidades");
            // The contact is listed under the owners tab.
            Tap("button: Proprietários");
            Tap("row: Helena Costa");
            Tap("icon_acoes_comerciai");
            Assert.Contains("Avaliação da moradia de Cascais", Screen);
            Tap("Avaliação do imóvel");
            Tap("label (tap): Moradia T4 com piscina no Estoril");
            Assert.Contains("(ImovelDetalhePage)", Screen);
            // Two backs from the property: to the action detail, then to the list, which must
            // still hold this contact's actions.
            Send("back");
            Send("back");
            Assert.Contains("(AccaoComercialListPage)", Screen);
            Assert.Contains("Avaliação da moradia de Cascais", Screen);
            Assert.Contains("Avaliação do imóvel", Screen);
            // Back to the contact detail, then into a property through the properties icon and
            // back twice, so the actions icon is reopened after another page came in between.
            Send("back");
            Tap("icon_acesso_imoveis");
            Tap("row: Moradia T4 com piscina no Estoril");
            Send("back");
            Send("back");
            Tap("icon_acoes_comerciai");
            Assert.Contains("Avaliação da moradia de Cascais", Screen);
            Assert.Contains("Avaliação do imóvel", Screen);
        }
    }
}
