// Stand-in for the Android parts of the plugins: FFImageLoading's renderer init, Xamarin.Forms.Maps' init, Firebase's instance id, Plugin.Permissions' Android implementation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace FFImageLoading.Forms.Droid
{
    public class CachedImageRenderer
    {
        // CachedImage needs no native renderer here, so there is nothing to register.
        public static void Init() { }
    }
}

namespace Xamarin.Forms.Maps.Android { internal class MapRenderer { } }

namespace Xamarin
{
    public static class FormsMaps
    {
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle) { }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        // No push service issues a token here, as on a first launch before Firebase answers.
        public string Token { get; private set; }
    }
}

namespace Plugin.Permissions
{
    // Asks the system through the current activity; the answer comes back through the activity's OnRequestPermissionsResult.
    public class PermissionsImplementation : IPermissions
    {
        const int RequestCode = 24;
        TaskCompletionSource<Dictionary<Permission, PermissionStatus>> pending;
        Permission[] asked;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        static string Name(Permission permission) =>
            permission == Permission.Phone ? "android.permission.CALL_PHONE" : "android.permission.ACCESS_FINE_LOCATION";

        static global::Android.App.Activity Activity => (global::Android.App.Activity)Xamarin.Forms.Forms.Context;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(Activity.CheckSelfPermission(Name(permission)) == global::Android.Content.PM.Permission.Granted ? PermissionStatus.Granted : PermissionStatus.Denied);

        // A rationale is due only after a refusal, and the system here refuses nothing.
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            asked = permissions.Distinct().ToArray();
            pending = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>();
            Activity.RequestPermissions(asked.Select(Name).ToArray(), RequestCode);
            return pending.Task;
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode != RequestCode || pending == null) return;
            var result = asked.ToDictionary(p => p, p =>
            {
                int i = Array.IndexOf(permissions, Name(p));
                return i >= 0 && grantResults[i] == global::Android.Content.PM.Permission.Granted ? PermissionStatus.Granted : PermissionStatus.Denied;
            });
            var done = pending;
            pending = null;
            done.SetResult(result);
        }
    }
}
