// Stand-in for the Android device running the app: launches the head's launcher activity, shows pages as Android's renderers do, waits until the app is idle.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyroTix.Host
{
    public sealed partial class AppHost
    {
        readonly MainLoop loop = new MainLoop();
        readonly StringBuilder log = new StringBuilder();
        readonly List<Page> shown = new List<Page>();
        readonly List<object> dialogs = new List<object>();
        bool syncing, stopped;

        /// <summary>The activity that the launcher started.</summary>
        public Activity Activity { get; private set; }
        /// <summary>The app's data folder (CYROTIX_DATA_DIR).</summary>
        public string DataDir { get; private set; }

        /// <summary>Starts the app as the launcher does; settings come from CYROTIX_DATA_DIR, CYROTIX_PICTURE and CYROTIX_GPS.</summary>
        public static AppHost Start()
        {
            var host = new AppHost();
            host.Launch();
            return host;
        }

        void Launch()
        {
            DataDir = Environment.GetEnvironmentVariable("CYROTIX_DATA_DIR");
            if (string.IsNullOrEmpty(DataDir)) DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyroTix");
            Directory.CreateDirectory(DataDir);
            var picture = Environment.GetEnvironmentVariable("CYROTIX_PICTURE");
            if (string.IsNullOrEmpty(picture))
            {
                picture = Path.Combine(DataDir, "DCIM", "picture.png");
                Directory.CreateDirectory(Path.GetDirectoryName(picture));
                File.WriteAllBytes(picture, Convert.FromBase64String(SmallPicture));
            }
            var gps = (Environment.GetEnvironmentVariable("CYROTIX_GPS") ?? "38.7223,-9.1393").Split(',');
            var phone = new Phone(DataDir, picture, double.Parse(gps[0], CultureInfo.InvariantCulture), double.Parse(gps[1], CultureInfo.InvariantCulture), loop, Show);

            Context.Services = phone;
            Plugin.Permissions.CrossPermissions.Current = Plugin.Permissions.PermissionsImplementation.Current;
            Plugin.Media.CrossMedia.Current = phone;
            Plugin.Geolocator.CrossGeolocator.Current = phone;
            Plugin.Share.CrossShare.Current = phone;
            Plugin.Messaging.CrossMessaging.Current = phone;
            Plugin.MediaManager.CrossMediaManager.Current = phone;
            Acr.UserDialogs.UserDialogs.Instance = phone;
            HttpWatch.Begin();

            loop.Crashed = e => { Show("[error] " + e.GetType().Name + ": " + e.Message); Console.Error.WriteLine(e); };
            loop.AfterEach = SyncPages;
            loop.Invoke(() =>
            {
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => dialogs.Add(a));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => dialogs.Add(a));
                MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) => { dialogs.Add(a); promptText = a.InitialValue; });
                var launcher = Assembly.Load("CyroTix.Droid").GetTypes()
                    .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                Activity = (Activity)Activator.CreateInstance(launcher);
                new Instrumentation().CallActivityOnCreate(Activity, null);
            });
        }

        /// <summary>Runs one screen command (tap N, type N text, done N, pick N choice, toggle N, date N value, refresh N, scroll N, back, menu, screen, quit) and returns the screen once the app is idle.</summary>
        public string Send(string command)
        {
            if (stopped) return "";
            if (command.Trim() == "quit") { Stop(); return ""; }
            loop.Invoke(() =>
            {
                string error;
                try { error = Execute(command.Trim()); }
                catch (Exception e) { error = "[error] " + e.GetType().Name + ": " + e.Message; Console.Error.WriteLine(e); }
                if (error != null) Show(error);
            });
            return Screen();
        }

        /// <summary>The device lines since the last screen, then the visible page, once the app is idle.</summary>
        public string Screen()
        {
            if (stopped) return "";
            string text = null;
            for (int round = 0; round < 20; round++)
            {
                WaitIdle();
                bool appeared = false;
                loop.Invoke(() =>
                {
                    try { text = Render(out appeared); }
                    catch (Exception e) { text = "[error] " + e.GetType().Name + ": " + e.Message + "\n"; Console.Error.WriteLine(e); }
                });
                if (!appeared) break;
            }
            lock (log)
            {
                text = log + text;
                log.Clear();
            }
            return text;
        }

        /// <summary>The number of the first element on the last screen whose line contains the text, or 0.</summary>
        public int Find(string text)
        {
            int i = items.FindIndex(x => x.Line.Contains(text));
            return i + 1;
        }

        /// <summary>Quits the app: it goes to sleep as Android sends it when it leaves the screen, and Forms saves Application.Properties.</summary>
        public void Stop()
        {
            if (stopped) return;
            stopped = true;
            int open = 0;
            loop.Invoke(() =>
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
                MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
                open = loop.Operations;
                Application.Current?.SendSleep();
            });
            // Forms saves in an async void method, an operation of the main loop until the properties file is written.
            for (var t = Stopwatch.StartNew(); loop.Operations > open && t.ElapsedMilliseconds < 5000;) Thread.Sleep(10);
            loop.Stop();
        }

        void Show(string line)
        {
            lock (log) log.AppendLine(line);
        }

        // Idle: nothing queued on the main thread, no HTTP request in flight and no operation open, on two polls in a row.
        // Work the main thread still awaits (an operation open: timers, async handlers) is waited for until quiet for 2 s, unless a dialog waits for the user.
        void WaitIdle()
        {
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            int idle = 0;
            while (total.ElapsedMilliseconds < 15000)
            {
                Thread.Sleep(10);
                if (loop.Pending > 0 || HttpWatch.InFlight > 0) { quiet.Restart(); idle = 0; continue; }
                if (loop.Operations > 0 && dialogs.Count == 0 && quiet.ElapsedMilliseconds < 2000) { idle = 0; continue; }
                if (++idle >= 2) return;
            }
        }

        // What the screen shows: the top modal page or the main page, down through navigation and master-detail pages.
        List<Page> VisibleChain()
        {
            var chain = new List<Page>();
            var main = Application.Current?.MainPage;
            if (main == null) return chain;
            void Add(Page p)
            {
                if (p == null) return;
                chain.Add(p);
                if (p is NavigationPage n) Add(n.CurrentPage);
                else if (p is MasterDetailPage m) { Add(m.Detail); if (m.IsPresented) Add(m.Master); }
            }
            Add(main.Navigation.ModalStack.LastOrDefault() ?? main);
            return chain;
        }

        // Pages that become visible appear, pages that are hidden disappear, as Android's renderers make them.
        void SyncPages()
        {
            if (syncing) return;
            syncing = true;
            try
            {
                for (int round = 0; round < 10; round++)
                {
                    var now = VisibleChain();
                    if (now.SequenceEqual(shown)) break;
                    var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
                    var added = now.Where(p => !shown.Contains(p)).ToList();
                    shown.Clear();
                    shown.AddRange(now);
                    foreach (var p in added) p.IsPlatformEnabled = true;
                    foreach (var p in gone) p.SendDisappearing();
                    foreach (var p in added) p.SendAppearing();
                }
            }
            finally { syncing = false; }
        }

        const string SmallPicture = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGOQ03CDIwbiOADhNAjBval41gAAAABJRU5ErkJggg==";
    }
}
