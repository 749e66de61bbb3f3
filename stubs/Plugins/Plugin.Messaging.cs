// Stand-in for the Plugin.Messaging library (Xam.Plugins.Messaging): e-mail through CrossMessaging.Current.EmailMessenger.
namespace Plugin.Messaging
{
    public interface IEmailTask
    {
        bool CanSendEmail { get; }
        void SendEmail(string to, string subject = null, string message = null);
    }

    public interface IMessaging
    {
        IEmailTask EmailMessenger { get; }
    }

    public class CrossMessaging : IMessaging, IEmailTask
    {
        public static IMessaging Current { get; set; } = new CrossMessaging();

        public IEmailTask EmailMessenger => this;
        public bool CanSendEmail => true;

        /// <summary>
        /// Only writes debug output; the library opens the device e-mail composer.
        /// </summary>
        public void SendEmail(string to, string subject = null, string message = null) =>
            System.Diagnostics.Debug.WriteLine("E-mail to " + to + ": " + subject + " | " + message);
    }
}
