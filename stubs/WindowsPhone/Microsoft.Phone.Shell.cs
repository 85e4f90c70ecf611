// Stands in for Microsoft.Phone.Shell (Microsoft.Phone.dll): the application bar, the system tray and
// the PhoneApplicationService with the lifecycle events that the phone raises.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public double Opacity { get; set; }

        public List<ApplicationBarIconButton> Buttons { get; } = new List<ApplicationBarIconButton>();

        public List<ApplicationBarMenuItem> MenuItems { get; } = new List<ApplicationBarMenuItem>();

        /// <summary>
        /// Nothing in this stub raises StateChanged, and IsMenuVisible stays false, while on the
        /// phone the event comes each time the user opens or closes the bar's menu.
        /// </summary>
        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;
    }

    public class ApplicationBarStateChangedEventArgs : EventArgs
    {
        public bool IsMenuVisible { get; }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public bool IsEnabled { get; set; } = true;

        public event EventHandler Click;

        /// <summary>Host side: the user taps the item; a disabled one does nothing.</summary>
        public void PerformClick()
        {
            if (IsEnabled)
            {
                Click?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton(Uri iconUri) : base(null)
        {
            IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
    }

    public static class SystemTray
    {
        public static bool IsVisible { get; set; }

        public static double Opacity { get; set; }
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>
        /// Host side: the phone raises the lifecycle event that the args name. As on the phone, the
        /// page on the screen is navigated from before Deactivated and Closing, and to after Activated.
        /// </summary>
        public void Raise(EventArgs e)
        {
            Page page = (Application.Current.RootVisual as ContentControl)?.Content as Page;
            switch (e)
            {
                case LaunchingEventArgs launching:
                    Launching?.Invoke(this, launching);
                    break;
                case ActivatedEventArgs activated:
                    Activated?.Invoke(this, activated);
                    page?.OnNavigatedTo(new NavigationEventArgs());
                    break;
                case DeactivatedEventArgs deactivated:
                    page?.OnNavigatedFrom(new NavigationEventArgs());
                    Deactivated?.Invoke(this, deactivated);
                    break;
                case ClosingEventArgs closing:
                    page?.OnNavigatedFrom(new NavigationEventArgs());
                    Closing?.Invoke(this, closing);
                    break;
            }
        }
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }
}
