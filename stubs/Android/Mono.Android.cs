// Stand-in for Mono.Android: the Android and Java types that the head calls, wired to the device through Context.Services.
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Views;

namespace Android { internal class Manifest { } }
namespace Android.Widget { internal class Toast { } }
namespace Android.Graphics { internal class Color { } }
namespace Java.Lang { internal class JavaSystem { } }

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        // The head is the only resource assembly, so its ids need no update.
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }

    public static class Log
    {
        /// <summary>
        /// Returns 0 and writes to standard error; Android's Log.d writes to logcat and returns the
        /// number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg) { Console.Error.WriteLine("D/" + tag + ": " + msg); return 0; }
    }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        /// <summary>
        /// Returns the text after the first colon without decoding; Android's getSchemeSpecificPart
        /// decodes percent escapes.
        /// </summary>
        public string SchemeSpecificPart => text.Substring(text.IndexOf(':') + 1);
        public string Path => new System.Uri(text).LocalPath;
        public override string ToString() => text;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = Context.Services.DisplayMetrics;
    }
}

namespace Android.Content
{
    // What the device's system does for an app: its files, its display, the activities it starts, its permissions.
    public interface ISystemServices
    {
        string FilesDir { get; }
        Android.Util.DisplayMetrics DisplayMetrics { get; }
        void StartActivity(Context context, Intent intent);
        Permission CheckSelfPermission(string permission);
        void RequestPermissions(Activity activity, string[] permissions, int requestCode);
    }

    public class Context
    {
        public static ISystemServices Services { get; set; }
        public Java.IO.File FilesDir => new Java.IO.File(Services.FilesDir);
        public Res.Resources Resources => new Res.Resources();
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual void StartActivity(Intent intent) => Services.StartActivity(this, intent);
        public Permission CheckSelfPermission(string permission) => Services.CheckSelfPermission(permission);
    }

    public class ContentResolver
    {
        /// <summary>
        /// Opens the URI's path as a local file, so only file paths work; Android's ContentResolver
        /// also serves content URIs through providers.
        /// </summary>
        public Stream OpenInputStream(Android.Net.Uri uri) => System.IO.File.OpenRead(uri.Path);
    }

    public class Intent
    {
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public string Action { get; }
        public Android.Net.Uri Data { get; }
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { Fullscreen = 0x400, ForceNotFullscreen = 0x800 }

    [Flags]
    public enum SystemUiFlags { Visible = 0, LowProfile = 1, HideNavigation = 2, Fullscreen = 4, LayoutStable = 0x100, LayoutHideNavigation = 0x200, LayoutFullscreen = 0x400, Immersive = 0x800 }

    [Flags]
    public enum StatusBarVisibility { Visible = 0, Hidden = 1 }

    public class WindowManagerLayoutParams
    {
        public WindowManagerFlags Flags { get; set; }
    }

    public class View
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public class Window
    {
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public View DecorView { get; } = new View();
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : Android.Content.Context
    {
        public Window Window { get; } = new Window();
        /// <summary>
        /// Empty here; on Android, subclasses must call the base onCreate or the system throws
        /// SuperNotCalledException.
        /// </summary>
        protected internal virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
        public void RequestPermissions(string[] permissions, int requestCode) => Services.RequestPermissions(this, permissions, requestCode);
    }

    // The system's entry to an activity's lifecycle.
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Android.OS.Bundle icicle) => activity.OnCreate(icicle);
    }
}
