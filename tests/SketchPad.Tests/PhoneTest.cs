using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SketchPad.Tests
{
    /// <summary>
    /// The phone's part in the tests: each test begins a first run of SketchPad, with no saved
    /// settings and a media library of its own, on the start page.
    /// </summary>
    public abstract class PhoneTest
    {
        /// <summary>
        /// Tests share statics (the service, MessageBox queues, MediaLibrary.Folder), which is why
        /// parallel runs are turned off for the assembly.
        /// </summary>
        protected PhoneTest()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // IsolatedStorageSettings keeps its values in this file; deleting it makes every
                // test a first run.
                if (store.FileExists("__ApplicationSettings"))
                {
                    store.DeleteFile("__ApplicationSettings");
                }
            }
            // A fresh folder per test lets Save tests find their output by path, with nothing left
            // from earlier tests.
            MediaLibrary.Folder = Path.Combine(AppContext.BaseDirectory, "MediaLibrary");
            if (Directory.Exists(MediaLibrary.Folder))
            {
                Directory.Delete(MediaLibrary.Folder, true);
            }
            Directory.CreateDirectory(MediaLibrary.Folder);
            // Tests check Shown with Single and Last, and queued Answers would answer the wrong
            // prompt, so both start empty.
            MessageBox.Shown.Clear();
            MessageBox.Answers.Clear();
            Start("/MainPage.xaml");
        }

        protected App App { get; private set; }

        protected PhoneApplicationPage Page => (PhoneApplicationPage)App.RootFrame.Content;

        protected InkPresenter DrawArea => Find<InkPresenter>("drawArea");

        /// <summary>A new run of the app: Launching, then the page the uri names.</summary>
        protected void Start(string uri)
        {
            // A new App for each run drops the previous instance's in-memory state; only what was
            // stored survives.
            App = new App();
            PhoneApplicationService.Current.Raise(new LaunchingEventArgs());
            App.RootFrame.Navigate(new Uri(uri, UriKind.Relative));
        }

        protected T Find<T>(string name)
        {
            return (T)Page.FindName(name);
        }

        protected ApplicationBarMenuItem AppBar(string text)
        {
            // Single throws if no item, or more than one, carries the text, across buttons and
            // menu together.
            return Page.ApplicationBar.Buttons.Concat(Page.ApplicationBar.MenuItems).Single(item => item.Text == text);
        }

        /// <summary>A finger stroke on the canvas through the points.</summary>
        protected void Draw(params Point[] points)
        {
            // The first point is the down event, the inner points are moves, and the last is the
            // up event. One point gives down and up at the same spot; no points throws.
            DrawArea.RaiseMouseLeftButtonDown(points[0]);
            foreach (Point point in points.Skip(1).SkipLast(1))
            {
                DrawArea.RaiseMouseMove(point);
            }
            DrawArea.RaiseMouseLeftButtonUp(points[points.Length - 1]);
        }

        /// <summary>Save from the app bar under the name, in the default album and quality.</summary>
        protected void Save(string name)
        {
            AppBar("Save").PerformClick();
            Find<TextBox>("saveImageFileName").Text = name;
            Find<Button>("saveImageButton").PerformClick();
        }

        /// <summary>Bg Color, then a white photo of that size from the gallery; SetBgColorPage stays on screen.</summary>
        protected void ChoosePhoto(int width, int height)
        {
            AppBar("Bg Color").PerformClick();
            Find<Button>("fromGalleryButton").PerformClick();
            PhotoChooserTask.Complete(new PhotoResult(TaskResult.OK, Photo(width, height, Colors.White)));
        }

        /// <summary>A JPEG photo of one colour.</summary>
        protected static MemoryStream Photo(int width, int height, Color color)
        {
            var bitmap = new WriteableBitmap(width, height);
            // Packs A, R, G, B into one int, the layout WriteableBitmap.Pixels holds.
            Array.Fill(bitmap.Pixels, color.A << 24 | color.R << 16 | color.G << 8 | color.B);
            var stream = new MemoryStream();
            bitmap.SaveJpeg(stream, width, height, 0, 90);
            // Rewind, so the reader of the returned stream starts at the JPEG header.
            stream.Position = 0;
            return stream;
        }

        protected static BitmapImage Decode(Stream stream)
        {
            var image = new BitmapImage();
            image.SetSource(stream);
            return image;
        }
    }
}
