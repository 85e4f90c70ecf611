/*
 * Drawing page that turns touch input into ink strokes on a canvas, keeps undone strokes on a redo
 * stack, and offers a separate zoom/pan mode driven by pinch, drag and double-tap gestures. Sketch
 * state lives on the App object (strokes, redo stack, background color and image, rotation angle):
 * OnNavigatedTo reads it back and OnNavigatedFrom writes it out together with a bitmap snapshot of
 * the canvas. Zoom and pan are held in TotalImageScale and ImagePosition and pushed into the
 * canvas's CompositeTransform. A minimap shows a snapshot of the canvas with a thumb rectangle
 * sized and placed from that same scale and position. The app bar buttons are created in the
 * Loaded handler, and the undo, redo and mode handlers depend on them.
 */
using System;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Linq;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using System.Windows.Media.Imaging;

namespace SketchPad
{
    /// <summary>
    /// Implements the main drawing page for the application.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Upper bound for TotalImageScale enforced by IsScaleValid; at 5.0 the zoom readout shows
        /// 500.
        /// </summary>
        private const double MAX_IMAGE_ZOOM = 5.0;

        /// <summary>
        /// The current brush color.
        /// </summary>
        private Color currentColor = Colors.Black;

        /// <summary>
        /// The current brush size.
        /// </summary>
        private int brushSize = 3;

        /// <summary>
        /// When true, the user can zoom and pan, but not draw.
        /// </summary>
        private bool zoomMode = false;

        /// <summary>
        /// When true, the user is currently drawing.
        /// </summary>
        private bool drawing = false;

        /// <summary>
        /// Keeps track of the strokes the user executes.
        /// </summary>
        private Stroke inkStroke;

        /// <summary>
        /// A stack of strokes that have been undone.
        /// </summary>
        private Stack<Stroke> removedStrokes = new Stack<Stroke>();

        /// <summary>
        /// The screen width.
        /// </summary>
        private double screenWidth = 480;

        /// <summary>
        /// The screen height.
        /// </summary>
        private double screenHeight = 800;

        /// <summary>
        /// The minimap width.
        /// </summary>
        private double minimapWidth = 142;

        /// <summary>
        /// The minimap height.
        /// </summary>
        private double minimapHeight = 238;

        /// <summary>
        /// A button that (when clicked) performs a single undo.
        /// </summary>
        private ApplicationBarIconButton undoButton;

        /// <summary>
        /// A button that (when clicked) performs a single redo.
        /// </summary>
        private ApplicationBarIconButton redoButton;

        /// <summary>
        /// A button that (when clicked) toggles the interaction mode (draw/zoom-pan).
        /// </summary>
        private ApplicationBarIconButton modeButton;

        /// <summary>
        /// The total scale of the image with respect to the original image size.
        /// </summary>
        private double TotalImageScale = 1.0;

        /// <summary>
        /// Position of the image.
        /// </summary>
        private System.Windows.Point ImagePosition = new System.Windows.Point(0.0, 0.0);

        /// <summary>
        /// Finger positions from the previous accepted pinch event, in drawArea coordinates, which
        /// GetTranslationDelta compares with the new positions.
        /// </summary>
        private System.Windows.Point _oldFinger1;
        private System.Windows.Point _oldFinger2;
        /// <summary>
        /// DistanceRatio from the previous accepted pinch event, reset to 1 when a pinch starts, so
        /// that DistanceRatio divided by it gives the change since the last event; for ratios 1.2
        /// then 1.5 the deltas are 1.2 and 1.25.
        /// </summary>
        private double _oldScaleFactor;
        /// <summary>
        /// Set at the start of each drag when the touch lands inside the minimap thumb, which makes
        /// OnDragDelta convert the movement into an inverted, scaled canvas pan.
        /// </summary>
        private bool minimapMode = false;

        public MainPage()
        {
            InitializeComponent();

            // Wait until the page has been loaded to present an app bar.
            this.Loaded += new RoutedEventHandler(appLoaded);
        }

        /// <summary>
        /// Fires each time the page has been navigated to.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Get the current drawing color and size from the app object.
            currentColor = (Application.Current as App).color;
            brushSize = (Application.Current as App).brushSize;
            drawArea.Background = new SolidColorBrush((Application.Current as App).bgcolor);

            // Check to see if a picture has been specified to open.
            IDictionary<string, string> queryString = NavigationContext.QueryString;
            // A picture token in the query string means a picture should become the background;
            // the user may first clear the sketch, and if they cancel, the strokes stay but the
            // picture still replaces the background image.
            if (queryString.ContainsKey("token"))
            {
                // Both the live canvas and the App's stored strokes are checked, because a new
                // page instance can have an empty canvas while App still holds an earlier sketch.
                if (drawArea.Strokes.Count > 0 || (Application.Current as App).strokes.Count > 0)
                {
                    if (MessageBox.Show(SketchPad.ClearCanvasFromPhotoPicker, SketchPad.ClearCanvasFromPhotoPickerTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // Resets the canvas, clearing any strokes and removed strokes.
                        resetSketch();
                    }
                }
                // Get the selected picture.
                MediaLibrary library = new MediaLibrary();
                Microsoft.Xna.Framework.Media.Picture picture = library.GetPictureFromToken(queryString["token"]);

                // Decode the JPEG into the BitmapImage.
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.SetSource(picture.GetImage());

                // Save the image to a private variable to be used later.
                (Application.Current as App).bgImage = bitmapImage;
                // Clearing the token means a later OnNavigatedTo on this page instance does not
                // find it and import the picture a second time.
                queryString.Clear();
            }

            // Pull the stroke information from the app's memory.
            if (drawArea.Strokes.Count == 0)
            {
                // The App's collection is adopted only when the canvas is empty, so the canvas and
                // App then refer to the same StrokeCollection object.
                drawArea.Strokes = (Application.Current as App).strokes;
            }
            if (removedStrokes.Count == 0)
            {
                // The redo stack is restored in the same way, so undone strokes survive a visit to
                // another page.
                removedStrokes = (Application.Current as App).redoBuf;
            }

            // The background picture is scaled to cover the canvas, and landscape pictures are
            // first turned 90 degrees to run down the portrait canvas.
            if ((Application.Current as App).bgImage != null)
            {
                
                Image bgimage = new Image {Source = (Application.Current as App).bgImage};
                int height = 0;
                int width = 0;
                double scale = 0;
                int angle = 0;
                double translateX = 0;
                // In both branches, width ends up holding the picture's long side and height its
                // short side, so the scaling below treats both orientations the same way.
                if ((Application.Current as App).bgImage.PixelWidth > (Application.Current as App).bgImage.PixelHeight)
                {
                    angle = 90;
                    width = (Application.Current as App).bgImage.PixelWidth;
                    height = (Application.Current as App).bgImage.PixelHeight;
                }
                else
                {
                    width = (Application.Current as App).bgImage.PixelHeight;
                    height = (Application.Current as App).bgImage.PixelWidth;
                }
                // The long side is fitted to the canvas height first; for a 1600x1200 picture on a
                // 480x800 canvas, scale is 800/1600 = 0.5, and the short side becomes 600, which
                // still covers the 480 width.
                scale = drawArea.ActualHeight / width;
                if (scale*height<drawArea.ActualWidth)
                {
                    // If the short side would fall short of the canvas width, the short side is
                    // fitted instead; for a 1000x3000 picture, 800/3000 gives 267 px across, which
                    // is under 480, so scale becomes 480/1000 = 0.48.
                    scale = drawArea.ActualWidth / height;
                }
                if (angle != 0)
                {
                     // Height becomes the scaled short side in whole pixels, which after a
                     // 90-degree turn is the picture's on-screen width.
                     height = (int)(scale*height);
                    // Rotating 90 degrees clockwise about the origin puts the picture at x from
                    // -height to 0, and this shift centres it across the canvas; with height 600
                    // and width 480, translateX = 60 + 480 = 540, so the picture spans -60 to 540.
                    translateX = (height - drawArea.ActualWidth) / 2 + drawArea.ActualWidth;
                }
                (Application.Current as App).angle = angle;
                // CompositeTransform applies scale, then rotation, then translation, all about the
                // given centre, which the offset above depends on.
                bgimage.RenderTransform = new CompositeTransform() { CenterX = 0, CenterY = 0, ScaleX = scale, ScaleY = scale, Rotation = angle, TranslateX = translateX};
                drawArea.Children.Add(bgimage);
            }
            else
            {
                // With no background image, any Image elements left from earlier are removed from
                // the canvas.
                drawArea.Children.Clear();
                (Application.Current as App).angle = 0;
            }
            // The minimap is re-rendered so that its snapshot includes the new background and the
            // restored strokes.
            renderMinimap();
            updateMinimap();
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Fires every time the page is navigated from.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            (Application.Current as App).wb = new WriteableBitmap(drawArea, null);
            (Application.Current as App).strokes = drawArea.Strokes;
            (Application.Current as App).redoBuf = removedStrokes;
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// When the page has loaded, additional actions can be performed, like enabling the draw
        /// controls.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void appLoaded(object sender, RoutedEventArgs e)
        {
            // The system tray is hidden while drawing; the app bar's StateChanged handler shows it
            // only while the menu is open.
            SystemTray.IsVisible = false;
            applicationBarL10N();

            // The canvas and minimap are sized from the host content size at load time, which
            // replaces the 480x800 field defaults.
            screenWidth = Application.Current.Host.Content.ActualWidth;
            screenHeight = Application.Current.Host.Content.ActualHeight;
            // The minimap takes a fixed fraction of the screen; on a 480x800 screen these give 142
            // and 238, the same as the field defaults.
            minimapWidth = 0.29583333333333334*screenWidth;
            minimapHeight = 0.29750000000000000*screenHeight;
            fscreenClip.Rect = new Rect(0, 0, screenWidth, screenHeight);
            drawArea.Width = screenWidth;
            drawArea.Height = screenHeight;
            panHelperContainer.Width = minimapWidth + 2;
            panHelperContainer.Height = minimapHeight + 2;
            minimap.Width = minimapWidth;
            minimap.Height = minimapHeight;
        }

        /// <summary>
        /// Proceses the ink according to the state of the mouse.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void drawArea_MouseMove(object sender, MouseEventArgs e)
        {
            // Points are appended only while a stroke started in draw mode is in progress.
            if (drawing && !zoomMode)
            {
                // GetStylusPoints returns every point collected since the last event, relative to
                // drawArea, so fast strokes keep their intermediate samples.
                inkStroke.StylusPoints.Add(e.StylusDevice.GetStylusPoints(drawArea));
            }
        }

        /// <summary>
        /// Clears previously undone strokes (to make the history linear), creates a new
        /// stroke with the current pen picker color/size, adds the stroke to the ink
        /// canvas and enables the appropriate app bar buttons (undo/redo).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void drawArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In zoom mode, touches are left to the gesture handlers and no stroke is started.
            if (zoomMode)
            {
                return;
            }
            drawing = true;
            // Capturing the mouse keeps move and up events arriving at the canvas even if the
            // finger slides outside it.
            drawArea.CaptureMouse();

            // Starting a new stroke discards the redo history, so the stroke history stays linear.
            removedStrokes.Clear();
            undoButton.IsEnabled = true;
            redoButton.IsEnabled = false;

            inkStroke = new Stroke(e.StylusDevice.GetStylusPoints(drawArea));
            inkStroke.DrawingAttributes.Color = currentColor;
            inkStroke.DrawingAttributes.Width = brushSize;
            inkStroke.DrawingAttributes.Height = brushSize;

            // The stroke is added straight away so it renders while MouseMove keeps appending
            // points to it.
            drawArea.Strokes.Add(inkStroke);
        }

        /// <summary>
        /// Stops the drawing operation on MouseUp.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void drawArea_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release in zoom mode is ignored, and so is the stroke object; only a release in
            // draw mode ends a stroke.
            if (zoomMode)
            {
                return;
            }
            // The release point is appended before the stroke is finished, so the stroke ends
            // exactly where the finger lifted.
            inkStroke.StylusPoints.Add(e.StylusDevice.GetStylusPoints(drawArea));
            drawArea.ReleaseMouseCapture();
            // Nulling the stroke and clearing the drawing flag stop MouseMove from adding points
            // until the next press.
            inkStroke = null;
            drawing = false;
        }

        /// <summary>
        /// When the delete button is pressed, a confirmation box lets the user decide whether to
        /// clear the canvas of all ink strokes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            // The sketch is reset only after the user confirms; Cancel leaves everything as it
            // was.
            if (MessageBox.Show(SketchPad.ClearCanvasConfirmText, SketchPad.ClearCanvasConfirmTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                resetSketch();
            }
        }

        /// <summary>
        /// Removes the last ink stroke and keeps it for redo.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void undoButton_Click(object sender, EventArgs e)
        {
            int count = drawArea.Strokes.Count;
            if (count > 0)
            {
                // The newest stroke is pushed onto the redo stack before it is removed, so redo
                // can bring back the exact same object.
                removedStrokes.Push(drawArea.Strokes.Last());
                drawArea.Strokes.RemoveAt(count - 1);
                redoButton.IsEnabled = true;
                // Undo stays enabled only if strokes remain; undoing the last of 1 stroke disables
                // it.
                undoButton.IsEnabled = count > 1;
            }
        }

        private void redoButton_Click(object sender, EventArgs e)
        {
            if (removedStrokes.Count > 0)
            {
                // Because the stack is last-in first-out, strokes come back in the reverse of the
                // order they were undone.
                drawArea.Strokes.Add(removedStrokes.Pop());
                undoButton.IsEnabled = true;
                // Redo stays enabled while undone strokes remain on the stack.
                redoButton.IsEnabled = removedStrokes.Count > 0;
            }
        }

        private void modeButton_Click(object sender, EventArgs e)
        {
            // Toggling the mode switches touch handling between drawing and gestures, and shows or
            // hides the zoom readout and the minimap.
            zoomMode = !zoomMode;
            zoomValueContainer.Visibility = zoomMode ? Visibility.Visible : Visibility.Collapsed;
            // The readout shows the scale as a whole-number percentage; a scale of 1.5 shows
            // "150".
            zoomValue.Text = String.Format("{0:0}", TotalImageScale * 100);
            if (zoomMode)
            {
                // The minimap snapshot is refreshed on entering zoom mode so that it includes
                // strokes drawn since the last refresh.
                renderMinimap();
                updateMinimap();
            }
            panHelperContainer.Visibility = zoomMode ? Visibility.Visible : Visibility.Collapsed;
            // The button shows the mode it will switch to: the draw icon while zoomed, and the
            // zoom icon while drawing.
            modeButton.IconUri = zoomMode ? new Uri("Images/draw.png", UriKind.Relative) : new Uri("Images/zoom.png", UriKind.Relative);
            modeButton.Text = zoomMode ? SketchPad.AppBarButtonDraw : SketchPad.AppBarButtonZoomPan;

        }

        /// <summary>
        /// Resets the sketch, removing all drawings and background images.
        /// </summary>
        private void resetSketch()
        {
            // The canvas and the App's stored state are both reset, so navigating away and back
            // does not restore the old sketch.
            drawArea.Strokes.Clear();
            // Clearing the canvas children removes the background Image element added in
            // OnNavigatedTo.
            drawArea.Children.Clear();
            removedStrokes.Clear();
            drawArea.Background = new SolidColorBrush(Colors.White);
            (Application.Current as App).bgcolor = Colors.White;
            (Application.Current as App).bgImage = null;
            (Application.Current as App).strokes = new StrokeCollection();
            (Application.Current as App).redoBuf = new Stack<Stroke>();
            (Application.Current as App).angle = 0;
            // The buttons exist only once the app bar has been built, so button updates and the
            // minimap refresh run only after that point.
            if (undoButton != null)
            {
                undoButton.IsEnabled = false;
                redoButton.IsEnabled = false;
                renderMinimap();
                updateMinimap();
            }
        }

        /// <summary>
        /// Localizes the Application Bar items.
        /// </summary>
        private void applicationBarL10N()
        {
            // The bar is built only when the page has none, so a repeat call leaves the existing
            // buttons and their handlers untouched.
            if (ApplicationBar != null)
            {
                return;
            }

            // Begin by setting up a transparent application bar.
            ApplicationBar = new Microsoft.Phone.Shell.ApplicationBar();
            ApplicationBar.Opacity = 0.6;
            // While the menu is expanded, the bar becomes more opaque and the system tray is
            // shown; both revert when the menu closes.
            ApplicationBar.StateChanged += (sender, e) =>
            {
                ApplicationBar.Opacity = e.IsMenuVisible ? 0.9 : 0.6;
                SystemTray.IsVisible = e.IsMenuVisible;
                SystemTray.Opacity = 0.9;
            };

            // Settings
            ApplicationBarIconButton settingsButton = new ApplicationBarIconButton(new Uri("Images/appbar.feature.settings.rest.png", UriKind.Relative));
            settingsButton.Text = SketchPad.AppBarButtonSettings;
            settingsButton.Click += (sender, e) =>
            {
                NavigationService.Navigate(new Uri("/ToolboxPage.xaml", UriKind.Relative));
            };
            ApplicationBar.Buttons.Add(settingsButton);

            // Undo
            undoButton = new ApplicationBarIconButton(new Uri("Images/Undo.png", UriKind.Relative));
            undoButton.Text = SketchPad.AppBarButtonUndo;
            // The initial enabled states come from the strokes and redo stack restored in
            // OnNavigatedTo, so undo and redo availability survives a trip to another page.
            undoButton.IsEnabled = (drawArea.Strokes.Count > 0);
            undoButton.Click += undoButton_Click;
            ApplicationBar.Buttons.Add(undoButton);

            // Redo
            redoButton = new ApplicationBarIconButton(new Uri("Images/Redo.png", UriKind.Relative));
            redoButton.Text = SketchPad.AppBarButtonRedo;
            // Redo starts enabled only if undone strokes were carried over.
            redoButton.IsEnabled = (removedStrokes.Count > 0);
            redoButton.Click += redoButton_Click;
            ApplicationBar.Buttons.Add(redoButton);

            // Zoom/Pan
            modeButton = new ApplicationBarIconButton(new Uri("Images/zoom.png", UriKind.Relative));
            modeButton.Text = SketchPad.AppBarButtonZoomPan;
            modeButton.IsEnabled = true;
            modeButton.Click += modeButton_Click;
            ApplicationBar.Buttons.Add(modeButton);

            // Menu items

            /* Change Background: choose a stock color or open an image from library */
            ApplicationBarMenuItem changeBackground = new ApplicationBarMenuItem(SketchPad.MenuItemChangeBg);
            changeBackground.Click += (sender, e) =>
            {
                NavigationService.Navigate(new Uri("/SetBgColorPage.xaml", UriKind.Relative));
            };
            ApplicationBar.MenuItems.Add(changeBackground);

            /* Save: save image to the media library */
            ApplicationBarMenuItem saveImage = new ApplicationBarMenuItem(SketchPad.MenuItemSave);
            saveImage.Click += (sender, e) =>
            {
                NavigationService.Navigate(new Uri("/SavePage.xaml", UriKind.Relative));
            };
            ApplicationBar.MenuItems.Add(saveImage);

            /* Delete: clear the sketch pad of all clear strokes, background images, etc. */
            ApplicationBarMenuItem deleteItem = new ApplicationBarMenuItem(SketchPad.MenuItemDelete);
            deleteItem.Click += deleteButton_Click;
            ApplicationBar.MenuItems.Add(deleteItem);

            /* About */
            ApplicationBarMenuItem aboutItem = new ApplicationBarMenuItem(SketchPad.MenuItemAbout);
            aboutItem.Click += (sender, e) =>
            {
                NavigationService.Navigate(new Uri("/AboutPage.xaml", UriKind.Relative));
            };
            ApplicationBar.MenuItems.Add(aboutItem);
        }

        /// <summary>
        /// Update the minimap on gesture event
        /// </summary>
        void updateMinimap()
        {
            // ActualWidth and ActualHeight are 0 before layout, so the configured sizes are used
            // as a fallback; Min keeps the values within the minimap and screen sizes.
            double imageWidth = Math.Min(panImage.ActualWidth == 0 ? minimapWidth : panImage.ActualWidth, minimapWidth);
            double imageHeight = Math.Min(panImage.ActualHeight == 0 ? minimapHeight : panImage.ActualHeight, minimapHeight);
            double actualWidth = Math.Min(drawArea.ActualWidth == 0 ? screenWidth : drawArea.ActualWidth, screenWidth);
            double actualHeight = Math.Min(drawArea.ActualHeight == 0 ? screenHeight : drawArea.ActualHeight, screenHeight);
 
            // The thumb shrinks in proportion to the zoom; at scale 2 on a 142x238 minimap it
            // becomes 71x119.
            double width = imageWidth / TotalImageScale;
            double height = imageHeight / TotalImageScale;
            // ImagePosition is kept at or below zero, so Abs turns it into the visible area's
            // offset, which is divided by the scale and mapped onto the minimap; at scale 2 with X
            // = -480 on a 480-wide canvas, left = 240/480 * 142 = 71.
            double left = Math.Abs((ImagePosition.X / TotalImageScale) / actualWidth * imageWidth);
            double top = Math.Abs((ImagePosition.Y / TotalImageScale) / actualHeight * imageHeight);
 
            thumbDim.Width = width;
            thumbDim.Height = height;
            Canvas.SetLeft(thumbDim, left);
            Canvas.SetTop(thumbDim, top);
        }

        /// <summary>
        /// Update the minimap on startup
        /// </summary>
        void renderMinimap()
        {
            // The snapshot is taken only when this method is called, so the minimap does not
            // follow new strokes until it is rendered again.
            WriteableBitmap bitmap = new WriteableBitmap(drawArea, null);
            panImage.Source = bitmap;
        }

        #region Event Handlers
 
        void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // Pinch gestures are ignored outside zoom mode.
            if (zoomMode == false)
                return;

            _oldFinger1 = e.GetPosition(drawArea, 0);
 
            _oldFinger2 = e.GetPosition(drawArea, 1);
            // DistanceRatio is measured from the start of the pinch, so the previous ratio starts
            // at 1.
            _oldScaleFactor = 1;
        }
 
        void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {
            if (zoomMode == false)
                return;

            // Dividing by the previous ratio gives the change since the last accepted event, not
            // since the start of the pinch.
            double scaleDelta = e.DistanceRatio / _oldScaleFactor;
 
            //if scale is not valid, then return;
            if (IsScaleValid(scaleDelta) == false)
                return;
 
            System.Windows.Point newFinger1 = e.GetPosition(drawArea, 0);
            System.Windows.Point newFinger2 = e.GetPosition(drawArea, 1);

            // The translation keeps the canvas content under the two fingers in place while the
            // scale changes.
            System.Windows.Point translateDelta = GetTranslationDelta(
                   newFinger1, newFinger2, _oldFinger1, _oldFinger2, ImagePosition, scaleDelta);

            _oldFinger1 = newFinger1;
            _oldFinger2 = newFinger2;
            _oldScaleFactor = e.DistanceRatio;
 
            // The scale is applied before the position, because UpdateImagePosition clamps against
            // the new TotalImageScale.
            UpdateImageScale(scaleDelta);
            zoomValue.Text = String.Format("{0:0}",TotalImageScale*100);
            updateMinimap();
            UpdateImagePosition(translateDelta);
        }

        void OnDragStarted(object sender, DragStartedGestureEventArgs e)
        {
            minimapMode = false;
            // The touch counts as a minimap drag only if it starts strictly inside the thumb
            // rectangle; otherwise the drag pans the canvas directly.
            System.Windows.Point startPoint = e.GetPosition(thumbDim);
            if (startPoint.X > 0 && startPoint.X < thumbDim.ActualWidth && startPoint.Y > 0 && startPoint.Y < thumbDim.ActualHeight)
            {
                minimapMode = true;
            }
        }

        void OnDragDelta(object sender, DragDeltaGestureEventArgs e)
        {
 
            if (zoomMode == false)
                return;

            System.Windows.Point delta = new System.Windows.Point(e.HorizontalChange, e.VerticalChange);

            if (minimapMode)
            {
                // Moving the thumb right must move the canvas left, so the sign is flipped and the
                // movement is scaled by the canvas-to-minimap ratio and the zoom; at 480/142 and
                // scale 2, a 10 px thumb move pans by about -67.6 px.
                delta.X *= -1*drawArea.ActualWidth/minimap.ActualWidth*TotalImageScale;
                delta.Y *= -1*drawArea.ActualHeight/minimap.ActualHeight*TotalImageScale;
            }

            // A drag that would pass any edge is dropped whole rather than clamped, so a diagonal
            // drag that hits one edge moves on neither axis.
            if (IsDragValid(1, delta))
            {
                UpdateImagePosition(delta);
 
            }
        }
        void OnDoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            if (zoomMode == false)
                return;

            // A double-tap returns the canvas to scale 1 and no offset.
            ResetImagePosition();
            zoomValue.Text = String.Format("{0:0}", TotalImageScale * 100);
        }
        #endregion
 
        #region Calculation
 
        System.Windows.Point GetTranslationDelta(System.Windows.Point currentFinger1,
            System.Windows.Point currentFinger2, System.Windows.Point oldFinger1,
            System.Windows.Point oldFinger2, System.Windows.Point currentPosition, double scaleFactor)
        {
            // For each finger, the origin's offset from the old finger is scaled and added to the
            // new finger position, which gives where the origin must go to keep that finger's
            // content in place.
            System.Windows.Point newPos1 = new System.Windows.Point(currentFinger1.X + (currentPosition.X - oldFinger1.X) * scaleFactor,
                                                     currentFinger1.Y + (currentPosition.Y - oldFinger1.Y) * scaleFactor);
 
            System.Windows.Point newPos2 = new System.Windows.Point(currentFinger2.X + (currentPosition.X - oldFinger2.X) * scaleFactor,
                                                     currentFinger2.Y + (currentPosition.Y - oldFinger2.Y) * scaleFactor);
 
            // The two results are averaged and the current position subtracted; at origin (0,0)
            // and scale 2 with fingers still at (100,100) and (200,100), the delta is (-150,-100),
            // which keeps the midpoint (150,100) fixed.
            System.Windows.Point newPos12 = new System.Windows.Point((newPos1.X + newPos2.X) / 2,
                                                      (newPos1.Y + newPos2.Y) / 2);
 
            return new System.Windows.Point(newPos12.X - currentPosition.X, newPos12.Y - currentPosition.Y);
        }
 
        void UpdateImageScale(double scaleFactor)
        {
            // The scale is multiplicative, so successive deltas of 1.2 and 1.25 give a total of
            // 1.5.
            TotalImageScale *= scaleFactor;
            ApplyScale();
        }
 
        /// <summary>
        /// The cast requires drawArea's RenderTransform to be a CompositeTransform.
        /// </summary>
        void ApplyScale()
        {
            ((CompositeTransform)drawArea.RenderTransform).ScaleX = TotalImageScale;
            ((CompositeTransform)drawArea.RenderTransform).ScaleY = TotalImageScale;
        }
 
        void UpdateImagePosition(System.Windows.Point delta)
        {
            System.Windows.Point newPosition = new System.Windows.Point(ImagePosition.X + delta.X,
                                               ImagePosition.Y + delta.Y);
            // The offset is kept at or below zero, so the canvas's top-left corner never moves
            // into view.
            if (newPosition.X > 0)
                newPosition.X = 0;
            if (newPosition.Y > 0)
                newPosition.Y = 0;
            // The scaled right and bottom edges must reach the canvas size; at width 480 and scale
            // 2, X is held between -480 and 0, and at scale 1 it is forced to 0.
            if (drawArea.ActualWidth*TotalImageScale + newPosition.X < drawArea.ActualWidth)
            {
                newPosition.X = drawArea.ActualWidth - drawArea.ActualWidth*TotalImageScale;
            }
            if (drawArea.ActualHeight * TotalImageScale + newPosition.Y < drawArea.ActualHeight)
            {
                newPosition.Y = drawArea.ActualHeight - drawArea.ActualHeight * TotalImageScale;
            }
            ImagePosition = newPosition;
            ApplyPosition();
        }
 
        void ApplyPosition()
        {
            ((CompositeTransform)drawArea.RenderTransform).TranslateX = ImagePosition.X;
            ((CompositeTransform)drawArea.RenderTransform).TranslateY = ImagePosition.Y;
            // Every position change also moves the minimap thumb.
            updateMinimap();
        }
 
        void ResetImagePosition()
        {
            // Scale and position are set before both are applied, so ApplyPosition's minimap
            // update sees the reset values.
            TotalImageScale = 1.0;
            ImagePosition = new Point(0.0, 0.0);
            ApplyScale();
            ApplyPosition();
        }
        /// <summary>
        /// Uses the same bounds as UpdateImagePosition but rejects instead of clamping; scaleDelta
        /// lets it test a prospective scale, and callers here pass 1.
        /// </summary>
        bool IsDragValid(double scaleDelta, System.Windows.Point translateDelta)
        {
            if ((ImagePosition.X + translateDelta.X) > 0 || (ImagePosition.Y + translateDelta.Y) > 0)
            {
                return false;
            }
            if ((drawArea.ActualWidth * TotalImageScale * scaleDelta + (ImagePosition.X + translateDelta.X)) < drawArea.ActualWidth)
            {
                return false;
            }
            if ((drawArea.ActualHeight * TotalImageScale * scaleDelta + (ImagePosition.Y + translateDelta.Y)) < drawArea.ActualHeight)
            {
                return false;
            }
            return true;
        }
 
        bool IsScaleValid(double scaleDelta)
        {
            // Rejects any step that would take the total outside 1 to MAX_IMAGE_ZOOM; at 4.5 a
            // delta of 1.2 gives 5.4 and is refused.
            return (TotalImageScale * scaleDelta >= 1.0 &&
                TotalImageScale * scaleDelta <= MAX_IMAGE_ZOOM);
        }
        #endregion
    }
}
