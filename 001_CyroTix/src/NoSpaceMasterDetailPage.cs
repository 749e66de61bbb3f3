using Xamarin.Forms;

namespace CyroTix
{
    /// <summary>
    /// Master-detail page whose Android renderer removes the detail's top padding.
    /// </summary>
    public class NoSpaceMasterDetailPage : MasterDetailPage
    {
    }
}
