// Stands in for Microsoft.Phone.Controls: the phone's page and frame (Microsoft.Phone.dll), and the
// Silverlight Toolkit's TransitionFrame and gesture service (Microsoft.Phone.Controls.Toolkit.dll).
// The frame finds a page's XAML by its file name, creates its x:Class and keeps a back stack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
        public ApplicationBar ApplicationBar { get; set; }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>Opens a new page of the app, "/Name.xaml?key=value&amp;...", on top of the current one.</summary>
        public bool Navigate(Uri source)
        {
            // Unlike the phone's frame, where Navigate only starts an asynchronous navigation and
            // the new page appears later, this stub reads, creates and shows the page before it
            // returns, so OnNavigatedTo and Loaded have already run by then.
            var assembly = Application.Current.GetType().Assembly;
            string xaml = Application.ReadXaml(assembly, source);
            if (xaml == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return false;
            }
            string pageClass = (string)XElement.Parse(xaml).Attribute((XNamespace)"http://schemas.microsoft.com/winfx/2006/xaml" + "Class");
            var page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(pageClass));
            string[] parts = source.OriginalString.Split('?');
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext((parts.Length > 1 ? parts[1].Split('&') : new string[0])
                .Select(pair => pair.Split('='))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => Uri.UnescapeDataString(pair[1])));
            if (Content is PhoneApplicationPage current)
            {
                backStack.Push(current);
            }
            Show(page);
            return true;
        }

        /// <summary>Returns to the page below, the same instance.</summary>
        public void GoBack()
        {
            Show(backStack.Pop());
        }

        private void Show(PhoneApplicationPage page)
        {
            var args = new NavigationEventArgs();
            (Content as PhoneApplicationPage)?.OnNavigatedFrom(args);
            Content = page;
            Navigated?.Invoke(this, args);
            page.OnNavigatedTo(args);
            page.RaiseLoaded();
        }
    }

    /// <summary>
    /// Unlike the toolkit's TransitionFrame, which plays the pages' in and out transitions when the
    /// page changes, this one adds nothing to PhoneApplicationFrame and shows each new page at
    /// once.
    /// </summary>
    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    public static class GestureService
    {
        private static readonly ConditionalWeakTable<UIElement, GestureListener> listeners = new ConditionalWeakTable<UIElement, GestureListener>();

        public static GestureListener GetGestureListener(UIElement obj)
        {
            return listeners.GetValue(obj, key => new GestureListener());
        }

        public static void SetGestureListener(UIElement obj, GestureListener value)
        {
            listeners.AddOrUpdate(obj, value);
        }
    }

    public class GestureListener
    {
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;

        public event EventHandler<PinchGestureEventArgs> PinchDelta;

        public event EventHandler<DragStartedGestureEventArgs> DragStarted;

        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;

        public event EventHandler<GestureEventArgs> DoubleTap;

        /// <summary>
        /// Host side: the user makes the gesture that the args name (a plain GestureEventArgs is a
        /// double tap).
        /// </summary>
        public void Raise(GestureEventArgs e)
        {
            switch (e)
            {
                case PinchStartedGestureEventArgs pinchStarted:
                    PinchStarted?.Invoke(this, pinchStarted);
                    break;
                case PinchGestureEventArgs pinch:
                    PinchDelta?.Invoke(this, pinch);
                    break;
                case DragStartedGestureEventArgs dragStarted:
                    DragStarted?.Invoke(this, dragStarted);
                    break;
                case DragDeltaGestureEventArgs drag:
                    DragDelta?.Invoke(this, drag);
                    break;
                default:
                    DoubleTap?.Invoke(this, e);
                    break;
            }
        }
    }

    /// <summary>A gesture at one or more points of the screen (the fingers).</summary>
    public class GestureEventArgs : EventArgs
    {
        private readonly Point[] points;

        public GestureEventArgs(params Point[] points)
        {
            this.points = points;
        }

        public Point GetPosition(UIElement relativeTo)
        {
            return GetPosition(relativeTo, 0);
        }

        public Point GetPosition(UIElement relativeTo, int index)
        {
            return relativeTo.ToLocal(points[index]);
        }
    }

    public class PinchStartedGestureEventArgs : GestureEventArgs
    {
        public PinchStartedGestureEventArgs(Point finger1, Point finger2) : base(finger1, finger2)
        {
        }
    }

    public class PinchGestureEventArgs : GestureEventArgs
    {
        public PinchGestureEventArgs(Point finger1, Point finger2, double distanceRatio) : base(finger1, finger2)
        {
            DistanceRatio = distanceRatio;
        }

        public double DistanceRatio { get; }
    }

    public class DragStartedGestureEventArgs : GestureEventArgs
    {
        public DragStartedGestureEventArgs(Point point) : base(point)
        {
        }
    }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public DragDeltaGestureEventArgs(Point point, double horizontalChange, double verticalChange) : base(point)
        {
            HorizontalChange = horizontalChange;
            VerticalChange = verticalChange;
        }

        public double HorizontalChange { get; }

        public double VerticalChange { get; }
    }
}
