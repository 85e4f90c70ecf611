/*
 * Page code-behind that builds its XAML-defined content in the constructor and attaches a handler
 * to the page's Loaded event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using Microsoft.Phone.Controls;

namespace SketchPad
{
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(AboutPage_Loaded);
        }

        private void AboutPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

    }
}
