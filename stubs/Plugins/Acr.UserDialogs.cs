// Stand-in for the Acr.UserDialogs library: UserDialogs.Instance.ShowSuccess and UserDialogs.Init.
namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowSuccess(string message, int timeoutMillis = 2000);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogs();
        public static object Activity { get; private set; }

        public static void Init(object activity) => Activity = activity;

        /// <summary>
        /// Only writes debug output; the library shows the message on screen.
        /// </summary>
        public void ShowSuccess(string message, int timeoutMillis = 2000) =>
            System.Diagnostics.Debug.WriteLine("UserDialogs success: " + message);
    }
}
