// Stand-in for the Plugin.Share library: sharing a text and link through CrossShare.Current.
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }

    public interface IShare
    {
        Task<bool> Share(ShareMessage message);
    }
}

namespace Plugin.Share
{
    public class CrossShare : IShare
    {
        public static IShare Current { get; set; } = new CrossShare();

        /// <summary>
        /// Only writes debug output; the library opens the system share sheet.
        /// </summary>
        public Task<bool> Share(ShareMessage message)
        {
            System.Diagnostics.Debug.WriteLine("Share: " + message.Title + " | " + message.Text + " | " + message.Url);
            return Task.FromResult(true);
        }
    }
}
