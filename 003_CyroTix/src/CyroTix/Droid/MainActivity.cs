/*
 * Android launcher activity that boots the Xamarin.Forms app. It sets the toolbar layouts, then
 * initializes Forms, cached-image rendering, maps and dialogs. It stores the screen size in
 * density-independent units on App, and stores the Firebase token and its type on Global, before
 * loading App. It also relays runtime-permission results to Plugin.Permissions. It completes the
 * image-pick task held in PickImageTaskCompletionSource, which a caller must set before starting
 * an intent with request code PickImageId.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Xamarin.Forms;
using CyroTix;

using Android.Util;
using Firebase.Iid;

using FFImageLoading.Forms.Droid;
using Xamarin.Forms.Maps.Android;
using FFImageLoading;
using Plugin.Permissions;

namespace CyroTix.Droid
{
	[Activity(Label = "JALVIRO Mobile", Icon = "@drawable/icon", Theme = "@style/MyTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
		const string TAG = "MainActivity";

        public TaskCompletionSource<Stream> PickImageTaskCompletionSource { set; get; }
		public static readonly int PickImageId = 1000;

		protected override void OnCreate(Bundle bundle)
		{
            // For Navgation Bar
            TabLayoutResource = Resource.Layout.Tabbar;
            // Both layout resources must be assigned before base.OnCreate, which reads them when
            // it builds the AppCompat toolbar and tabs.
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            Forms.Init(this, bundle);
            CachedImageRenderer.Init();

            Forms.SetTitleBarVisibility(AndroidTitleBarVisibility.Never);

            Xamarin.FormsMaps.Init(this, bundle);

            DisplayMetrics metrics = Resources.DisplayMetrics;
            Int32 width = metrics.WidthPixels;
            Int32 height = metrics.HeightPixels;
            Single dens = metrics.Density;

            // Dividing pixels by density gives device-independent units; for example, 1080 px at
            // density 3.0 gives (1080 - 0.5) / 3 = 359.83.
            App.ScreenWidth = (width - 0.5f) / dens;
            App.ScreenHeight = (height - 0.5f) / dens;

            Acr.UserDialogs.UserDialogs.Init(this);

            Log.Debug(TAG, "InstanceID token retrieved");
            Global.registToken = FirebaseInstanceId.Instance.Token;
            Global.tokenType = "android";

            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Forwarding lets the permissions plugin complete the request it is awaiting.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);

            if (requestCode == PickImageId)
            {
                if ((resultCode == Result.Ok) && (intent != null))
                {
                    Android.Net.Uri uri = intent.Data;
                    // The opened stream goes to whoever awaits the task, and that caller is
                    // responsible for closing it.
                    Stream stream = ContentResolver.OpenInputStream(uri);

                    // Set the Stream as the completion of the Task
                    PickImageTaskCompletionSource.SetResult(stream);
                }
                else
                {
                    // A cancelled result or a missing intent completes the task with null, so
                    // callers must check for a null stream. The source must be set and not already
                    // completed, or SetResult throws.
                    PickImageTaskCompletionSource.SetResult(null);
                }
            }
        }
    }
}
