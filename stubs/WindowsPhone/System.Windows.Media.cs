// Stands in for Silverlight's System.Windows.Media: colours, brushes, transforms and geometries,
// each keeping the values it is given; nothing is drawn.
namespace System.Windows.Media
{
    /// <summary>
    /// This Color compares by value through the default struct Equals. Unlike Silverlight's Color,
    /// it defines no == or != operator and no #AARRGGBB ToString.
    /// </summary>
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);

        public static Color White => Color.FromArgb(255, 255, 255, 255);

        public static Color Transparent => Color.FromArgb(0, 255, 255, 255);
    }

    public class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class ImageSource
    {
    }

    public class Transform
    {
    }

    public class CompositeTransform : Transform
    {
        public double CenterX { get; set; }

        public double CenterY { get; set; }

        public double ScaleX { get; set; } = 1;

        public double ScaleY { get; set; } = 1;

        public double Rotation { get; set; }

        public double TranslateX { get; set; }

        public double TranslateY { get; set; }
    }

    public class RotateTransform : Transform
    {
        public double Angle { get; set; }
    }

    public class Geometry
    {
    }

    public class EllipseGeometry : Geometry
    {
        public Point Center { get; set; }

        public double RadiusX { get; set; }

        public double RadiusY { get; set; }
    }

    public class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
    }
}
