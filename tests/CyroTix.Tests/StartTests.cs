/*
 * Checks that a fresh Start opens LoginPage with the company ID, user and password fields, the
 * language picker set to Português, and the Entrar and password recovery buttons.
 */
using Xunit;

namespace CyroTix.Tests
{
    public class StartTests : AppTest
    {
        public StartTests(ServerFixture fixture) : base(fixture) { }

        [Fact]
        public void MainActivityStartsOnTheLoginPage()
        {
            // Start returns the screen text, so that value is asserted on directly.
            var screen = Start();
            Assert.Contains("(LoginPage)", screen);
            Assert.Contains("entry: [ID da empresa]", screen);
            Assert.Contains("entry: [Utilizador]", screen);
            Assert.Contains("password: [Palavra-passe]", screen);
            Assert.Contains("picker: [Idioma] Português", screen);
            Assert.Contains("button: Entrar", screen);
            Assert.Contains("button: Esqueceu a palavra-passe?", screen);
        }
    }
}
