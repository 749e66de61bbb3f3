// Stand-in for the Plugin.MediaManager library (0.4 API): video playback through CrossMediaManager.Current and the Forms VideoView.
using System;
using System.Threading.Tasks;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager.Abstractions.Enums;
using Plugin.MediaManager.Abstractions.EventArguments;
using Xamarin.Forms;

namespace Plugin.MediaManager.Abstractions.Enums
{
    public enum VideoAspectMode { AspectFit }
}

namespace Plugin.MediaManager.Abstractions.EventArguments
{
    public class MediaFinishedEventArgs : EventArgs { }
}

namespace Plugin.MediaManager.Abstractions.Implementations { internal class Placeholder { } }

namespace Plugin.MediaManager.Abstractions
{
    public interface IPlaybackController
    {
        Task Play();
        Task Stop();
    }

    public interface IMediaManager
    {
        IPlaybackController PlaybackController { get; }
        event EventHandler<MediaFinishedEventArgs> MediaFinished;
    }
}

namespace Plugin.MediaManager
{
    // Without a player nothing plays, so nothing finishes.
    public class CrossMediaManager : IMediaManager, IPlaybackController
    {
        public static IMediaManager Current { get; set; } = new CrossMediaManager();

        public IPlaybackController PlaybackController => this;
        /// <summary>
        /// Handlers are dropped and never called; the library raises this event when playback ends.
        /// </summary>
        public event EventHandler<MediaFinishedEventArgs> MediaFinished { add { } remove { } }
        public Task Play() => Task.CompletedTask;
        public Task Stop() => Task.CompletedTask;
    }
}

namespace Plugin.MediaManager.Forms
{
    /// <summary>
    /// Shows nothing; the library renders the video here.
    /// </summary>
    public class VideoView : View
    {
        public string Source { get; set; }
        public VideoAspectMode AspectMode { get; set; }
    }
}
