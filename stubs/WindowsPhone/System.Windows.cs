// Stands in for the phone's Silverlight runtime, namespace System.Windows (System.Windows.dll): the
// application object, the element bases, MessageBox and the small value types. There is no layout
// and no rendering: ActualWidth and ActualHeight are the Width and Height last set.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
            // A new application object is a new run of the app: its settings are read anew.
            IsolatedStorageSettings.applicationSettings = null;
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlReader.Load(ReadXaml(component.GetType().Assembly, resourceLocator), component);
        }

        /// <summary>
        /// The text of the .xaml file that the uri names, found by its file name among the
        /// assembly's resources; null when there is none.
        /// </summary>
        internal static string ReadXaml(Assembly assembly, Uri uri)
        {
            string file = Path.GetFileName(uri.OriginalString.Split('?')[0]);
            using (Stream stream = assembly.GetManifestResourceStream(file))
            {
                return stream == null ? null : new StreamReader(stream).ReadToEnd();
            }
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public static class MessageBox
    {
        /// <summary>
        /// Host side: the user's answers to the next message boxes, in order. With none left, a box
        /// with OK alone answers OK and one with OK and Cancel answers Cancel (the Back key).
        /// </summary>
        public static readonly Queue<MessageBoxResult> Answers = new Queue<MessageBoxResult>();

        /// <summary>Host side: the text and caption of each message box shown.</summary>
        public static readonly List<(string Text, string Caption)> Shown = new List<(string Text, string Caption)>();

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Shown.Add((messageBoxText, caption));
            if (Answers.Count > 0)
            {
                return Answers.Dequeue();
            }
            return button == MessageBoxButton.OK ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }

        public double Y { get; }

        public double Width { get; }

        public double Height { get; }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class UIElement
    {
        /// <summary>Canvas.Left and Canvas.Top: the element's only position, there being no layout.</summary>
        internal double left, top;

        public Visibility Visibility { get; set; }

        public Transform RenderTransform { get; set; }

        public double Opacity { get; set; } = 1;

        public Geometry Clip { get; set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;

        public event MouseEventHandler MouseMove;

        public event MouseButtonEventHandler MouseLeftButtonUp;

        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        public bool CaptureMouse()
        {
            return true;
        }

        public void ReleaseMouseCapture()
        {
        }

        /// <summary>Host side: a finger touches the element at a point of the screen.</summary>
        public void RaiseMouseLeftButtonDown(Point point)
        {
            MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs(point));
        }

        /// <summary>Host side: the finger moves on the element to a point of the screen.</summary>
        public void RaiseMouseMove(Point point)
        {
            MouseMove?.Invoke(this, new MouseEventArgs(point));
        }

        /// <summary>Host side: the finger leaves the element at a point of the screen.</summary>
        public void RaiseMouseLeftButtonUp(Point point)
        {
            MouseLeftButtonUp?.Invoke(this, new MouseButtonEventArgs(point));
        }

        /// <summary>A point of the screen relative to this element.</summary>
        internal Point ToLocal(Point point)
        {
            return new Point(point.X - left, point.Y - top);
        }
    }

    public class FrameworkElement : UIElement
    {
        /// <summary>The name scope of a XAML root: its elements by x:Name.</summary>
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public double Width { get; set; }

        public double Height { get; set; }

        public double ActualWidth => Width;

        public double ActualHeight => Height;

        public FrameworkElement Parent { get; internal set; }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            return names.TryGetValue(name, out object element) ? element : null;
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }
}
