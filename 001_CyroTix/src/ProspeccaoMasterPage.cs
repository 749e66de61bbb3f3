/*
 * Builds a MasterDetailPage whose menu pane holds GlobalSideMenuLayout2, given this page so
 * selections can swap Detail, starting on DashboardPage in a blue-barred NavigationPage.
 */
using Xamarin.Forms;

namespace CyroTix
{
    public class ProspeccaoMasterPage : MasterDetailPage
    {
        public ProspeccaoMasterPage()
        {
            Icon = "icon_hamburger.png";

            var menuPage = new ContentPage() { Icon = "icon_hamburger.png", Title = " " };
            menuPage.Content = new GlobalSideMenuLayout2(this);
            Master = menuPage;

            Detail = new NavigationPage(new DashboardPage()) { BarTextColor = Color.White, BarBackgroundColor = Global.JALVIROBlueColor };

        }

    }
}
