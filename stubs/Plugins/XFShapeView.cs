// Stand-in for the XFShapeView library: the ShapeView type.
namespace XFShapeView
{
    public class ShapeView : Xamarin.Forms.ContentView { }
}
