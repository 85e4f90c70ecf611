// Stands in for the phone starting SketchPad: creates the App, raises Launching, opens the start page
// that WMAppManifest.xml names (with ?token=T for "--token T", as the Photos extras menu does),
// prints the page with its app bar and menu, and raises Closing at the end.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SketchPad;

var app = new App();
PhoneApplicationService.Current.Raise(new LaunchingEventArgs());

string manifest = Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml");
string startPage = (string)XDocument.Load(manifest).Descendants("DefaultTask").Single().Attribute("NavigationPage");
int token = Array.IndexOf(args, "--token");
string query = token >= 0 ? "?token=" + Uri.EscapeDataString(args[token + 1]) : "";
app.RootFrame.Navigate(new Uri("/" + startPage + query, UriKind.Relative));

foreach (var (text, caption) in MessageBox.Shown)
{
    Console.WriteLine("message box: " + caption + ": " + text);
}
var page = (PhoneApplicationPage)app.RootFrame.Content;
Console.WriteLine(page.GetType().Name);
Console.WriteLine("buttons: " + string.Join(", ", page.ApplicationBar.Buttons.Select(b => b.Text)));
Console.WriteLine("menu: " + string.Join(", ", page.ApplicationBar.MenuItems.Select(m => m.Text)));

PhoneApplicationService.Current.Raise(new ClosingEventArgs());
