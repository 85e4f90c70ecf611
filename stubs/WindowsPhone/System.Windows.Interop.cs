// Stands in for Silverlight's System.Windows.Interop: the host of the app, a 480 x 800 phone screen.
namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Content Content { get; } = new Content();
    }

    public class Content
    {
        public double ActualWidth => 480;

        public double ActualHeight => 800;
    }
}
