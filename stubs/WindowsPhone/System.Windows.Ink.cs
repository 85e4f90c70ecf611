// Stands in for Silverlight's System.Windows.Ink: strokes with their points and drawing attributes.
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Ink
{
    public class Stroke
    {
        public Stroke() : this(new StylusPointCollection())
        {
        }

        public Stroke(StylusPointCollection stylusPoints)
        {
            StylusPoints = stylusPoints;
        }

        public DrawingAttributes DrawingAttributes { get; set; } = new DrawingAttributes();

        public StylusPointCollection StylusPoints { get; set; }
    }

    public class StrokeCollection : Collection<Stroke>
    {
    }

    public class DrawingAttributes
    {
        public Color Color { get; set; }

        public Color OutlineColor { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
