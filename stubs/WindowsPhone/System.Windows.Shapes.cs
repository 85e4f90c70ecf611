// Stands in for Silverlight's System.Windows.Shapes: the shapes in SketchPad's pages, with their sizes.
namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
    }

    public class Ellipse : FrameworkElement
    {
    }
}
