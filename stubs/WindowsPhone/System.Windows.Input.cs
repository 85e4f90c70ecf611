// Stands in for Silverlight's System.Windows.Input: the mouse (finger) events and their stylus points,
// the stylus points of strokes, and the manipulation events a slider raises.
using System.Collections.ObjectModel;

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
        internal MouseEventArgs(Point point)
        {
            StylusDevice = new StylusDevice(point);
        }

        public StylusDevice StylusDevice { get; }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point point) : base(point)
        {
        }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public sealed class StylusDevice
    {
        private readonly Point point;

        internal StylusDevice(Point point)
        {
            this.point = point;
        }

        /// <summary>
        /// In this stub the point is only shifted by the element's Canvas.Left and Top and comes
        /// back alone. Silverlight also applies render transforms and may return several points
        /// gathered since the last event.
        /// </summary>
        public StylusPointCollection GetStylusPoints(UIElement relativeTo)
        {
            Point local = relativeTo.ToLocal(point);
            return new StylusPointCollection { new StylusPoint(local.X, local.Y) };
        }
    }

    public struct StylusPoint
    {
        public StylusPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public class StylusPointCollection : Collection<StylusPoint>
    {
        public void Add(StylusPointCollection stylusPoints)
        {
            foreach (StylusPoint point in stylusPoints)
            {
                Add(point);
            }
        }
    }

    public sealed class ManipulationStartedEventArgs : RoutedEventArgs
    {
    }

    public sealed class ManipulationCompletedEventArgs : RoutedEventArgs
    {
    }
}
