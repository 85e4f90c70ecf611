/*
 * Lets the user choose the canvas background as either a solid color from a picker or a photo from
 * the phone's chooser, and hands the result back through the App object. OnNavigatedTo loads the
 * current color and image from App and OnNavigatedFrom writes both back. Picking a color clears
 * the image, while choosing a photo replaces the image and leaves the color as it was.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;
using Coding4Fun.Phone.Controls;
using Microsoft.Xna.Framework.Input.Touch;

namespace SketchPad
{
    public partial class SetBgColorPage : PhoneApplicationPage
    {

        private Color bgcolor;
        private PhotoChooserTask photoChooserTask;
        BitmapImage bmp;
  
        public SetBgColorPage()
        {
            InitializeComponent();

            photoChooserTask = new PhotoChooserTask();
            // Subscribed once per page instance, so the chooser result arrives at
            // captureTask_Completed.
            photoChooserTask.Completed += new EventHandler<PhotoResult>(captureTask_Completed);
        }
        
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            bgcolor = (System.Windows.Application.Current as App).bgcolor;
            bmp = (System.Windows.Application.Current as App).bgImage;
            base.OnNavigatedTo(e);
        }

         protected override void OnNavigatedFrom(NavigationEventArgs e)
         {
             (System.Windows.Application.Current as App).bgcolor = bgcolor;
             (System.Windows.Application.Current as App).bgImage = bmp;
             base.OnNavigatedFrom(e);
         }
        
        private void picker_ColorChanged(object sender, Color newColor)
        {
            // Dropping the image makes the solid color the background that App receives on
            // leaving.
            previewImage.Source = null;
            bmp = null;
            bgcolor = newColor;
        }
        
        private void fromGalleryButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Kept in the application state so the start time survives while the chooser has
                // the screen.
                PhoneApplicationService.Current.State["captureStartTime"] = DateTime.Now;
                photoChooserTask.ShowCamera = true;
                photoChooserTask.Show();
            }
            catch (InvalidOperationException)
            {
            }
        }

        void captureTask_Completed(object sender, PhotoResult e)
        {
            if (e.TaskResult == TaskResult.OK)
            {
                bmp = new BitmapImage();
                // The chosen photo stream is decoded into bmp, which OnNavigatedFrom passes to
                // App.
                bmp.SetSource(e.ChosenPhoto);
                previewImage.Source = bmp;
            }

            if (e.TaskResult == TaskResult.Cancel)
            {
                if (PhoneApplicationService.Current.State.ContainsKey("captureStartTime"))
                {
                    DateTime captureStart = (DateTime)PhoneApplicationService.Current.State["captureStartTime"];
                    TimeSpan captureDuration = DateTime.Now - captureStart;

                    // A cancel under one second after Show, e.g. 0.4 s, is treated as the chooser
                    // failing to open and shows the resource message instead of being ignored.
                    if (captureDuration < TimeSpan.FromSeconds(1))
                    {
                        System.Windows.MessageBox.Show(SketchPad.ZuneRunningText, SketchPad.ZuneRunningTitle, MessageBoxButton.OK);
                    }
                }
            }
        }

    }
}
