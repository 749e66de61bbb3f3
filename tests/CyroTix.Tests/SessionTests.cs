/*
 * Drives the app through its screen text to check the session lifecycle: logging in, the alerts on
 * the login and password recovery pages, language choice, resuming a saved session after a
 * restart, forced logout of a stale session, and logging out with Sair. Each test acts through the
 * inherited helpers (Start, Login, Type, Tap, Pick, Send, Menu, Restart) and asserts on the Screen
 * text. Some tests also check Global.database or edit the server's data under a lock on Store.
 * Login with no arguments signs in the account greeted as Ana.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CyroTix.Tests
{
    public class SessionTests : AppTest
    {
        public SessionTests(ServerFixture fixture) : base(fixture) { }

        [Fact]
        public void LogInLoadsTheListsAndOpensTheDashboardWithTheUsersMenu()
        {
            Login();
            Assert.Contains("Painel (DashboardPage)", Screen);
            Assert.Contains("label: Olá, Ana", Screen);
            // Right after login the local database must already hold the lists: CountDistritos,
            // CountImovelTipos and CountInteresses must each be above one, not an exact count.
            Assert.True(Global.database.CheckLogged());
            Assert.True(Global.database.CountDistritos() > 1 && Global.database.CountImovelTipos() > 1 && Global.database.CountInteresses() > 1);
            // The menu shows the company name and Ana's entries, including Prospecção de imóveis.
            Send("menu");
            Assert.Contains("label: Atlântico Avenidas", Screen);
            Assert.Contains("row: Prospecção de imóveis", Screen);
            Assert.Contains("row: Sair", Screen);

            // A fresh Start and a login as another user checks that the menu is built per user:
            // Rui Costa gets Leads but neither Prospecção de imóveis nor Pedidos.
            Start();
            Type("entry: [ID da empresa]", "1001");
            Type("entry: [Utilizador]", "rui.costa");
            Type("password: [", "Porto2024");
            Tap("button: Entrar");
            Send("menu");
            Assert.Contains("label: Rui Costa", Screen);
            Assert.Contains("row: Leads", Screen);
            Assert.DoesNotContain("row: Prospecção de imóveis", Screen);
            Assert.DoesNotContain("row: Pedidos", Screen);
        }

        [Fact]
        public void LoginErrorsGetThePagesAlerts()
        {
            Start();
            // Tapping Entrar with every field empty raises the Campos em falta alert.
            Tap("button: Entrar");
            Assert.Contains("-- alert: Campos em falta", Screen);
            Tap("button: Ok");
            Type("entry: [ID da empresa]", "1001");
            // Sending done from the password field with only the company ID filled shows the same
            // missing-fields message.
            Send($"done {N("password")}");
            Assert.Contains("Preencha todos os campos", Screen);
            Tap("button: Ok");
            // A wrong password and an unknown company ID both give the same generic Erro text, and
            // afterwards the app stays on LoginPage with no logged session.
            Login(pass: "Errada2024");
            Assert.Contains("-- alert: Erro", Screen);
            Assert.Contains("Não foi possível entrar. Verifique os dados e tente novamente.", Screen);
            Tap("button: Ok");
            Login(empresa: "9999");
            Assert.Contains("Não foi possível entrar", Screen);
            Tap("button: Ok");
            Assert.Contains("(LoginPage)", Screen);
            Assert.False(Global.database.CheckLogged());
        }

        [Fact]
        public void ChosenLanguageRelabelsTheFormAndIsSentAsIdioma()
        {
            Start();
            // Picking English relabels the login form before any login happens.
            Pick("picker: [Idioma]", "English");
            Assert.Contains("entry: [Company ID]", Screen);
            Assert.Contains("button: Forgot your password?", Screen);
            Login();
            Assert.Contains("Dashboard (DashboardPage)", Screen);
            Assert.Contains("label: Hello, Ana", Screen);
            Tap("| Matches");
            Tap("row: Apartamento T2 nas Avenidas Novas");
            // The server names the client's preferences in the idioma it is sent.
            Assert.Contains("label: Sale", Screen);
            Assert.Contains("label: Used, Renovated", Screen);

            // After Restart the resumed session is still in English, so the server's answers stay
            // in English too.
            Restart();
            Assert.Contains("label: Hello, Ana", Screen);
            Tap("| Matches");
            Tap("row: Apartamento T2 nas Avenidas Novas");
            Assert.Contains("label: Sale", Screen);

            // The menu entry reads Log out and the picker reads Language, so logging out keeps the
            // chosen language until Português is picked again.
            Menu("Log out");
            Pick("picker: [Language]", "Português");
            Assert.Contains("entry: [ID da empresa]", Screen);
        }

        [Fact]
        public void SavedSessionResumesAndPassesTheSessionChecks()
        {
            Login();
            // Restart after a login resumes the saved session straight onto the dashboard,
            // skipping the login form.
            Restart();
            Assert.Contains("Painel (DashboardPage)", Screen);
            Assert.Contains("label: Olá, Ana", Screen);
            Tap("| Combinações");
            Assert.Contains("(CombosListPage)", Screen);
            // More than one row on CombosListPage shows that data was fetched with the resumed
            // session; the screen text is the failure message.
            Assert.True(Screen.Split('\n').Count(l => l.Contains("row: ")) > 1, Screen);
            Send("menu");
            Assert.Contains("label: Atlântico Avenidas", Screen);
        }

        [Fact]
        public void StaleSessionIsLoggedOutOnRestart()
        {
            // A unique user name per run keeps this test's account apart from other tests that
            // share the same server data.
            var user = "j78." + Guid.NewGuid().ToString("N")[..8];
            JsonObject u;
            lock (Store)
            {
                // The new account is a deep copy of ana.martins with its own id, user name and
                // password, so her record is left unchanged. DeepClone is needed because a
                // JsonNode that already has a parent cannot be added to another array.
                u = (JsonObject)Store.R("utilizadores").First(x => x["utilizador"]?.ToString() == "ana.martins").DeepClone();
                u["id"] = user;
                u["utilizador"] = user;
                u["password"] = "Antiga2024";
                Store.T("utilizadores").Add(u);
            }
            Login(user, "Antiga2024");
            Assert.Contains("(DashboardPage)", Screen);
            // Changing the password on the server after login makes the saved session stale. The
            // next Restart must fall back to LoginPage with the company ID still filled in and no
            // logged session.
            lock (Store) u["password"] = "Nova2024";
            Restart();
            Assert.Contains("(LoginPage)", Screen);
            Assert.Contains("entry: [ID da empresa] 1001", Screen);
            Assert.False(Global.database.CheckLogged());
            // A second Restart must still land on LoginPage, so the stale session is not kept.
            Restart();
            Assert.Contains("(LoginPage)", Screen);
        }

        [Fact]
        public void SairDropsTheTablesAndReturnsToLogin()
        {
            Login();
            // Sair clears the local tables, so CountDistritos drops to 0, while the company ID
            // stays filled in on the login form.
            Menu("Sair");
            Assert.Contains("(LoginPage)", Screen);
            Assert.Contains("entry: [ID da empresa] 1001", Screen);
            Assert.False(Global.database.CheckLogged());
            Assert.Equal(0, Global.database.CountDistritos());
            // After Restart no session resumes, and a new login loads the lists again.
            Restart();
            Assert.Contains("(LoginPage)", Screen);
            Login();
            Assert.Contains("(DashboardPage)", Screen);
            Assert.True(Global.database.CountDistritos() > 1);
        }

        [Fact]
        public void RecoverPasswordShowsTheServersAnswer()
        {
            Start();
            Type("entry: [ID da empresa]", "1001");
            Tap("button: Esqueceu a palavra-passe?");
            Assert.Contains("(RecuperarContaPage)", Screen);
            Assert.Contains("entry: [ID da empresa] 1001", Screen);
            // Counting envios before sending lets the check below look only at records added by
            // this request.
            int antes = Store.R("envios").Count();
            Type("entry: [Email]", "ana.martins@atlantico.pt");
            Tap("button: Enviar");
            Assert.Contains("-- alert: Sucesso", Screen);
            Assert.Contains("Enviámos um email com as instruções para recuperar a palavra-passe.", Screen);
            Assert.Contains(Store.R("envios").Skip(antes), e => e["tipo"]?.ToString() == "recuperacaoPassword" && e["para"]?.ToString() == "ana.martins@atlantico.pt");
            Tap("button: Ok");
            Assert.Contains("(LoginPage)", Screen);
        }

        [Fact]
        public void RecoverPasswordErrors()
        {
            Start();
            Tap("button: Esqueceu a palavra-passe?");
            Type("entry: [ID da empresa]", "1001");
            // With only the company ID filled, Enviar gives the missing-fields alert; an email
            // that matches no account then gives Erro and stays on RecuperarContaPage.
            Tap("button: Enviar");
            Assert.Contains("-- alert: Campos em falta", Screen);
            Assert.Contains("Preencha todos os campos", Screen);
            Tap("button: Ok");
            Type("entry: [Email]", "ninguem@exemplo.pt");
            Tap("button: Enviar");
            Assert.Contains("-- alert: Erro", Screen);
            Tap("button: Ok");
            Assert.Contains("(RecuperarContaPage)", Screen);
            Tap("button: Cancelar");
            Assert.Contains("(LoginPage)", Screen);
        }
    }
}
