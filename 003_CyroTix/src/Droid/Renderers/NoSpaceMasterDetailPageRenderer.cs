/*
 * Android renderer for NoSpaceMasterDetailPage that removes the top padding from the detail
 * container when the master-detail page sits inside a NavigationPage. It reads the container's
 * private fields by reflection to decide this.
 */
using System.Reflection;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

using CyroTix;
using Droid.Renderers;

[assembly: ExportRenderer(typeof(NoSpaceMasterDetailPage), typeof(NoSpaceMasterDetailPageRenderer))]
namespace Droid.Renderers
{
    public class NoSpaceMasterDetailPageRenderer : MasterDetailPageRenderer
    {
        public override void AddView(Android.Views.View child)
        {
            try
            {
                var isMasterField = child.GetType().GetField("_isMaster", BindingFlags.Instance | BindingFlags.NonPublic);
                // A missing field or property means the child is not the expected container, so it
                // is added unchanged.
                if (isMasterField == null) return;

                var value = isMasterField.GetValue(child);
                if ((bool)value == true) return;

                var parentField = child.GetType().GetField("_parent", BindingFlags.Instance | BindingFlags.NonPublic);
                if (parentField == null) return;
                var parent = parentField.GetValue(child) as MasterDetailPage;
                if (parent == null || !(parent.Parent is NavigationPage)) return;

                var property = child.GetType().GetProperty("TopPadding", BindingFlags.Instance | BindingFlags.Public);
                if(property != null)
                {
                    property.SetValue(child, 0);
                }
            }
            finally
            {
                // Running in finally adds every child, including after an early return or a
                // reflection exception.
                base.AddView(child);
            }
        }
    }
}
