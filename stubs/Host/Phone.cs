// Stand-in for the Android device's system and services: files, display, activities started by intents, permissions, camera, gallery, GPS, share, e-mail, video, toasts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Util;
using Plugin.Geolocator.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager.Abstractions.EventArguments;
using Plugin.Messaging;
using Plugin.Share.Abstractions;

namespace CyroTix.Host
{
    sealed class Phone : ISystemServices, IMedia, IGeolocator, IShare, IMessaging, IEmailTask, IMediaManager, IPlaybackController, Acr.UserDialogs.IUserDialogs
    {
        readonly HashSet<string> granted = new HashSet<string>();
        readonly Action<string> show;
        readonly SynchronizationContext main;
        readonly string picture;
        readonly double latitude, longitude;
        int shots;

        public Phone(string filesDir, string picture, double latitude, double longitude, SynchronizationContext main, Action<string> show)
        {
            FilesDir = filesDir;
            this.picture = picture;
            this.latitude = latitude;
            this.longitude = longitude;
            this.main = main;
            this.show = show;
        }

        // A 1080x1920 phone at 480 dpi.
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3 };
        public string FilesDir { get; }

        public void StartActivity(Context context, Intent intent)
        {
            // Nothing is started; each intent only adds a device line.
            if (intent.Action == Intent.ActionCall) show("[device] call " + intent.Data.SchemeSpecificPart);
            else if (intent.Action == Intent.ActionView) show("[device] open " + intent.Data);
            else show("[device] start " + intent.Action + " " + intent.Data);
        }

        public Permission CheckSelfPermission(string permission)
        {
            lock (granted) return granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        // The user grants every request; the answer reaches the activity later on the main thread.
        public void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            lock (granted) granted.UnionWith(permissions);
            show("[device] permission granted: " + string.Join(", ", permissions));
            main.Post(_ => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()), null);
        }

        // Camera and gallery
        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        /// <summary>
        /// Every pick returns the same picture, and the options are ignored.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            show("[device] gallery: " + Path.GetFileName(picture));
            return Task.FromResult(new MediaFile(picture, () => File.OpenRead(picture)));
        }

        // Each capture gets its own file, as a camera numbers its pictures: test.jpg becomes test_1.jpg, test_2.jpg...
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            // Only the Name and Directory options are used; the photo is always a copy of the
            // fixed picture.
            var name = options?.Name ?? "IMG.jpg";
            var dir = Path.Combine(FilesDir, "Pictures", options?.Directory ?? "");
            Directory.CreateDirectory(dir);
            string path;
            do path = Path.Combine(dir, Path.GetFileNameWithoutExtension(name) + "_" + ++shots + Path.GetExtension(name));
            while (File.Exists(path));
            File.Copy(picture, path, true);
            show("[device] camera: " + Path.GetFileName(path));
            return Task.FromResult(new MediaFile(path, () => File.OpenRead(path)));
        }

        // GPS
        public double DesiredAccuracy { get; set; } = 100;
        public bool IsListening { get; private set; }
        public bool IsGeolocationEnabled => true;

        /// <summary>
        /// This is always the fixed position from the constructor; the timeout, token and heading
        /// are ignored.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false) =>
            Task.FromResult(new Position(latitude, longitude));

        /// <summary>
        /// This only records the listening state; no position updates ever follow.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null) =>
            Task.FromResult(IsListening = true);

        public Task<bool> StopListeningAsync() => Task.FromResult(!(IsListening = false));

        // Share and e-mail
        public Task<bool> Share(ShareMessage message)
        {
            // Sharing always reports success without showing a chooser.
            show("[device] share: " + string.Join(" | ", new[] { message.Title, message.Text, message.Url }.Where(s => !string.IsNullOrEmpty(s))));
            return Task.FromResult(true);
        }

        public IEmailTask EmailMessenger => this;
        public bool CanSendEmail => true;
        /// <summary>
        /// No mail app opens; the e-mail only becomes a device line.
        /// </summary>
        public void SendEmail(string to, string subject = null, string message = null) => show("[device] e-mail to " + to + ": " + subject + " | " + message);

        // Video
        public IPlaybackController PlaybackController => this;
        public event EventHandler<MediaFinishedEventArgs> MediaFinished;
        /// <summary>
        /// Playback only adds a device line, and MediaFinished is never raised.
        /// </summary>
        public Task Play() { show("[device] video: play"); return Task.CompletedTask; }
        public Task Stop() { show("[device] video: stop"); return Task.CompletedTask; }

        // Toasts
        public void ShowSuccess(string message, int timeoutMillis = 2000) => show("[success] " + message);
    }
}
