// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init with the platform services on the activity's main thread, FormsAppCompatActivity and the renderer base the head extends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public enum AndroidTitleBarVisibility { Default, Never }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        internal static SynchronizationContext Main;
        internal static int MainThread;

        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Main = SynchronizationContext.Current;
            MainThread = Environment.CurrentManagedThreadId;
            Device.PlatformServices = new AndroidPlatformServices();
            // The idiom is always Phone here, whereas Xamarin.Forms on Android picks Phone or
            // Tablet from the screen's smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            Registrar.ExtraAssemblies = new[] { activity.GetType().Assembly };
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        public static void SetTitleBarVisibility(AndroidTitleBarVisibility visibility)
        {
            var window = ((global::Android.App.Activity)Context).Window;
            if (visibility == AndroidTitleBarVisibility.Never) window.AddFlags(WindowManagerFlags.Fullscreen);
            else window.ClearFlags(WindowManagerFlags.Fullscreen);
        }

        // Work for the main thread counts as an operation of its SynchronizationContext until it is done.
        internal static void PostDelayed(TimeSpan delay, Func<bool> callback)
        {
            var main = Main;
            main.OperationStarted();
            void Arm() => Task.Delay(delay).ContinueWith(_ => main.Post(__ =>
            {
                bool more = false;
                try { more = callback(); }
                finally { if (more) Arm(); else main.OperationCompleted(); }
            }, null));
            Arm();
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        /// <summary>
        /// The main thread here is the thread that called Init, whereas Xamarin.Forms on Android
        /// compares the current Looper with the main Looper.
        /// </summary>
        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != Forms.MainThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// This is always Light here, whereas Xamarin.Forms on Android reads the night mode from
        /// the configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Forms.Main.Post(_ => action(), null);
        public Ticker CreateTicker() => new AndroidTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();
        public void QuitApplication() => throw new NotSupportedException();
        /// <summary>
        /// This is always an empty size here, whereas Android measures the view through its
        /// renderer.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => Forms.PostDelayed(interval, callback);

        public void OpenUriAction(Uri uri) =>
            Forms.Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 96;
                default: return 14;
            }
        }
    }

    // Animation frames at 60 per second on the main thread.
    class AndroidTicker : Ticker
    {
        int generation;
        bool running;

        protected override void EnableTimer()
        {
            running = true;
            int g = ++generation;
            // This is a fixed 16 ms delay that is re-armed after each frame, whereas Android's
            // ticker follows the display's frames through an animator.
            Forms.PostDelayed(TimeSpan.FromMilliseconds(16), () => { if (!running || g != generation) return false; SendSignals(); return true; });
        }

        protected override void DisableTimer() => running = false;
    }

    // The app's isolated storage, under its files folder.
    class IsolatedStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Forms.Context.FilesDir.AbsolutePath, ".isolated-storage", path);

        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        // The app looks up none of Device.Styles, so the system dictionary is empty.
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Application.Properties in the app's files folder.
    class Deserializer : IDeserializer
    {
        static string StorePath => Path.Combine(Forms.Context.FilesDir.AbsolutePath, "PropertyStore.forms");
        static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(StorePath)) return Task.FromResult<IDictionary<string, object>>(null);
            using (var stream = File.OpenRead(StorePath))
                return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            using (var stream = File.Create(StorePath))
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// This derives from Activity, not AppCompatActivity, so none of the AppCompat base behaviour
    /// is present.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>
        /// This only makes the application current; unlike on Android, no platform or renderers are
        /// built for its main page.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            if (application == null) throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class MasterDetailPageRenderer
    {
        /// <summary>
        /// This does nothing here, whereas the real renderer, a drawer layout, adds the child view.
        /// </summary>
        public virtual void AddView(global::Android.Views.View child) { }
    }
}
