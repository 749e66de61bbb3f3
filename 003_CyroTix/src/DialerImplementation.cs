using Android.Content;

using CyroTix.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(DialerImplementation))]
namespace CyroTix.Droid
{
    /// <summary>
    /// Dials by starting the call activity for the number; false when there is no activity to start it from.
    /// </summary>
    public class DialerImplementation : CyroTix.IDialer
    {
        public bool Dial(string number)
        {
            var context = Xamarin.Forms.Forms.Context;
            if (context == null) return false;
            context.StartActivity(new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + number)));
            return true;
        }
    }
}
