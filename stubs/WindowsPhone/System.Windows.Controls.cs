// Stands in for the phone's Silverlight controls, namespace System.Windows.Controls: the panels, the
// page bases and the controls that SketchPad's pages hold, each keeping what it is given.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public Brush Background { get; set; }

        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Canvas : Panel
    {
        public static void SetLeft(UIElement element, double length)
        {
            element.left = length;
        }

        public static void SetTop(UIElement element, double length)
        {
            element.top = length;
        }
    }

    public class InkPresenter : Canvas
    {
        public StrokeCollection Strokes { get; set; } = new StrokeCollection();
    }

    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
    }

    public class UserControl : ContentControl
    {
    }

    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>Host side: the user taps the button.</summary>
        public void PerformClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Button : ButtonBase
    {
    }

    public class RadioButton : ButtonBase
    {
        private bool? isChecked = false;

        public string GroupName { get; set; }

        /// <summary>Checking one unchecks the others of its group in the same panel.</summary>
        public bool? IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                // Unlike Silverlight, where buttons with the same GroupName exclude each other
                // across the whole visual tree, this stub unchecks only siblings in the same
                // Panel, and it raises no Checked or Unchecked events.
                if (value == true && Parent is Panel panel)
                {
                    foreach (RadioButton other in panel.Children.OfType<RadioButton>().Where(r => r != this && r.GroupName == GroupName))
                    {
                        other.isChecked = false;
                    }
                }
            }
        }
    }

    public class ListBox : FrameworkElement
    {
        public List<object> Items { get; } = new List<object>();
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class TextBox : FrameworkElement
    {
        public string Text { get; set; } = "";

        public int SelectionStart { get; private set; }

        public int SelectionLength { get; private set; }

        /// <summary>
        /// No code in this stub raises GotFocus, which Silverlight raises when the box receives
        /// focus.
        /// </summary>
        public event RoutedEventHandler GotFocus;

        public void Select(int start, int length)
        {
            SelectionStart = start;
            SelectionLength = length;
        }

        public void SelectAll()
        {
            Select(0, Text.Length);
        }
    }

    public class Slider : FrameworkElement
    {
        private double value;

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        /// <summary>A new value raises ValueChanged.</summary>
        public double Value
        {
            get
            {
                return value;
            }
            set
            {
                // Unlike Silverlight's RangeBase, which coerces Value into the range from Minimum
                // to Maximum, this setter stores any number as given.
                if (value == this.value)
                {
                    return;
                }
                double old = this.value;
                this.value = value;
                ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(old, value));
            }
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
    }
}
