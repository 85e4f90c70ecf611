/*
 * Encodes the drawing bitmap handed over through the App object as a JPEG and adds it to the
 * phone's media library, either as a saved picture or to the camera roll. OnNavigatedTo copies the
 * bitmap and rotation angle from App. The save button then checks the name, rotates the pixels
 * when the angle is non-zero, and appends ".jpg" if it is missing. It writes the JPEG to a
 * temporary isolated-storage file and reopens that file as the read stream MediaLibrary takes,
 * then navigates back. The quality slider suspends XNA touch gestures while dragged and mirrors
 * its value in a label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;


namespace SketchPad
{
    public partial class SavePage : PhoneApplicationPage
    {

        WriteableBitmap wb;
        int angle;
        /// <summary>
        /// Gesture set saved when a slider drag starts, so the same set can be restored when the
        /// drag ends.
        /// </summary>
        GestureType enabledgestures;
        
        public SavePage()
        {
            InitializeComponent();

            // Gesture event is not allowed here
            Loaded += (sender, e) =>
            {
                imageQualitySlider.ManipulationStarted += (s, e2) =>
                {
                    // Turning all TouchPanel gestures off for the drag keeps the slider movement
                    // from also being read as a gesture elsewhere.
                    enabledgestures = Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures;
                    Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = GestureType.None;
                };

                imageQualitySlider.ManipulationCompleted += (s, e2) =>
                {
                    Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = enabledgestures;
                };
    
                imageQualitySlider.ValueChanged += imageQualitySlider_ValueChanged;

                // Selecting the whole name lets the first keystroke replace the default text.
                saveImageFileName.SelectAll();
            };            
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Read on every arrival, so a save always uses the bitmap and angle most recently
            // stored in App.
            wb = (System.Windows.Application.Current as App).wb;
            angle = (System.Windows.Application.Current as App).angle;
            base.OnNavigatedTo(e);
        }

        private void saveImageButton_Click(object sender, RoutedEventArgs e)
        {
            // Rejects an empty name and a name that is only the extension, e.g. ".jpg" (length 4
            // and ending in ".jpg").
            if (saveImageFileName.Text.Length == 0 || ((fileNameExtensionOK() == true) && (saveImageFileName.Text.Length == 4)))
            {
                MessageBox.Show(SketchPad.SaveImageFilenameMissing);
                return;
            }

            // Rotation replaces wb with a new bitmap before encoding, so the saved JPEG carries
            // the rotation in its pixels.
            if (angle != 0) rotateBitmap();

            if (!fileNameExtensionOK()) saveImageFileName.Text += ".jpg";

            string TempJpeg = "TempImage.jpg";                          // temporary file used to turn the bitmap into a stream

            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();

            // Removes any temporary file left by an earlier save before a new one is created.
            if (userStore.FileExists(TempJpeg)) { userStore.DeleteFile(TempJpeg); }

            IsolatedStorageFileStream myFileStream = userStore.CreateFile(TempJpeg);
            
            // Orientation 0 is passed because rotation was already applied; the quality is the
            // slider value cut to an int.
            wb.SaveJpeg(myFileStream, wb.PixelWidth, wb.PixelHeight, 0, (int)imageQualitySlider.Value);
            myFileStream.Close();

            // The file is closed after writing and reopened read-only so MediaLibrary reads the
            // JPEG from its first byte.
            myFileStream = userStore.OpenFile(TempJpeg, FileMode.Open, FileAccess.Read);
            MediaLibrary library = new MediaLibrary();
            if (radioButtonAlbum.IsChecked == true)
            {
                library.SavePicture(saveImageFileName.Text, myFileStream);
            }
            else
            {
                library.SavePictureToCameraRoll(saveImageFileName.Text, myFileStream);
            }
            myFileStream.Close();

            NavigationService.GoBack();
        }

        private void imageQualitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            numericQuality.Text = String.Format("{0:0}", (int)imageQualitySlider.Value);
        }

        /// <summary>
        /// Builds a rotated copy of wb, swapping width and height for 90 and 270. Each source pixel
        /// (x, y) is written once; for 90, a 4x2 source sends (0, 1) to index 1 + 3 * 2 = 7, column
        /// 1 row 3 of the 2x4 result.
        /// </summary>
        private void rotateBitmap()
        {
            WriteableBitmap newbm = null;

            if (angle % 180 == 0)
            {
                newbm = new WriteableBitmap(wb.PixelWidth, wb.PixelHeight);
            }
            else
            {
                newbm = new WriteableBitmap(wb.PixelHeight, wb.PixelWidth);
            }

            for (int x = 0; x < wb.PixelWidth; x++)
            {
                for (int y = 0; y < wb.PixelHeight; y++)
                {
                    int modangle = angle % 360;
                    if (modangle == 90) newbm.Pixels[y + (wb.PixelWidth - x - 1) * newbm.PixelWidth] = wb.Pixels[x + y * wb.PixelWidth];
                    if (modangle == 180) newbm.Pixels[(wb.PixelWidth - x - 1) + (wb.PixelHeight - y - 1) * newbm.PixelWidth] = wb.Pixels[x + y * wb.PixelWidth];
                    if (modangle == 270) newbm.Pixels[(wb.PixelHeight - y - 1) + x * newbm.PixelWidth] = wb.Pixels[x + y * wb.PixelWidth];
                    
                }
            }

            wb = newbm;
        }

        private void saveImageFileName_GotFocus(object sender, RoutedEventArgs e)
        {
            if (fileNameExtensionOK())
            {
                // Selects only the name part, e.g. "sketch.jpg" (length 10) selects the first 6
                // characters, "sketch".
                saveImageFileName.Select(0, saveImageFileName.Text.Length - 4);
            }
            else
            {
                saveImageFileName.SelectAll();
            }
        }

        /// <summary>
        /// True only when ".jpg" is the exact, case-sensitive ending: "a.jpg" gives index 1 = 5 -
        /// 4, while "a.JPG" and the empty string (index -1) give false.
        /// </summary>
        private bool fileNameExtensionOK()
        {
            int index = saveImageFileName.Text.LastIndexOf(".jpg");
            return index >= 0 && index == saveImageFileName.Text.Length - 4;
        }
    }
}
