using System;
using System.IO;
using System.Linq;
using CyroTix.Host;
using CyroTix.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyroTix.Tests
{
    /// <summary>The stand-in API server, started once on a free loopback port; the app finds it through CYROTIX_API_URL.</summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly WebApplication Server;
        public readonly Store Store;

        public ServerFixture()
        {
            Server = ServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            Server.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("CYROTIX_API_URL", Server.Urls.First());
            Store = Server.Services.GetRequiredService<Store>();
        }

        public void Dispose() => Server.StopAsync().GetAwaiter().GetResult();
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<ServerFixture> { }

    /// <summary>Starts the app from MainActivity through the Host, with a fresh data folder, and drives it by the screen commands.</summary>
    [Collection("app")]
    public abstract class AppTest : IDisposable
    {
        protected readonly ServerFixture Fixture;
        protected AppHost App;
        protected string Screen;
        string dataDir;

        protected AppTest(ServerFixture fixture) => Fixture = fixture;

        protected Store Store => Fixture.Store;

        protected string Start(string dir = null)
        {
            dataDir = dir ?? Directory.CreateTempSubdirectory("cyrotix").FullName;
            Environment.SetEnvironmentVariable("CYROTIX_DATA_DIR", dataDir);
            App = AppHost.Start();
            return Screen = App.Screen();
        }

        /// <summary>Restarts the app on the same data folder, as a user reopening it.</summary>
        protected string Restart()
        {
            App.Stop();
            return Start(dataDir);
        }

        protected string Send(string command) => Screen = App.Send(command);

        /// <summary>The number of the first element on the screen whose line holds the text.</summary>
        protected int N(string text)
        {
            int n = App.Find(text);
            Assert.True(n > 0, $"'{text}' is not on the screen:\n{Screen}");
            return n;
        }

        protected string Tap(string text) => Send("tap " + N(text));
        protected string Type(string text, string value) => Send($"type {N(text)} {value}");
        protected string Pick(string text, string choice) => Send($"pick {N(text)} {choice}");
        protected string Menu(string row) { Send("menu"); return Tap("row: " + row); }

        protected string Login(string user = "ana.martins", string pass = "Lisboa2024", string empresa = "1001")
        {
            if (App == null) Start();
            Type("entry: [", empresa);
            Send($"type {N("entry: [") + 1} {user}");
            Send($"type {N("password")} {pass}");
            return Send($"done {N("password")}");
        }

        public void Dispose()
        {
            App?.Stop();
            lock (Store) Store.Falha = null;
            // The language is the app's static state: a test that failed in another language leaves the next one in Portuguese.
            AppResources.Culture = new System.Globalization.CultureInfo("PT");
            Global.language = "PT";
            try { Directory.Delete(dataDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
