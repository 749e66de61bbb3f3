/*
 * Declares a platform service that hides and shows the status bar.
 */
namespace CyroTix
{
    public interface IStatusBar
    {
        void HideStatusBar();

        void ShowStatusBar();
    }
}
