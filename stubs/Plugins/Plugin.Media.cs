// Stand-in for the Plugin.Media library (Xam.Plugin.Media): camera and gallery access through CrossMedia.Current.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public class PickMediaOptions
    {
        public bool RotateImage { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool RotateImage { get; set; }
    }

    public class MediaFile : IDisposable
    {
        readonly Func<Stream> streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter) { Path = path; this.streamGetter = streamGetter; }

        public string Path { get; }
        public Stream GetStream() => streamGetter();
        public void Dispose() { }
    }
}

namespace Plugin.Media
{
    public class CrossMedia : IMedia
    {
        public static IMedia Current { get; set; } = new CrossMedia();

        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsCameraAvailable => false;
        public bool IsTakePhotoSupported => false;
        public bool IsPickPhotoSupported => false;
        /// <summary>
        /// Returns null at once, which the library does only when the user cancels; no picker or
        /// camera opens.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult<MediaFile>(null);
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult<MediaFile>(null);
    }
}
