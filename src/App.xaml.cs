using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Media;
using System.Globalization;
using System.Windows.Markup;
using System.Xml;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Input;

namespace SketchPad
{
    public partial class App : Application
    {

        ///<summary>The phone application's root frame</summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        ///<summary> The colour of the next stroke I draw </summary>
        public Color color = Colors.Black;

        ///<summary> The size of the next stroke I draw </summary>
        public int brushSize = 3;

        ///<summary> The background color related to this layer </summary>
        public Color bgcolor = Colors.White;

        ///<summary> The background image related to this layer </summary>
        public BitmapImage bgImage;

        /// <summary>
        /// Snapshot of the drawing area, replaced each time MainPage is navigated away from;
        /// saveSettings does not persist it.
        /// </summary>
        public WriteableBitmap wb;

        ///<summary>Image Effects</summary>
        public int angle = 0;

        ///<summary> The collection of strokes in the the canvas </summary>
        public StrokeCollection strokes =
            new System.Windows.Ink.StrokeCollection();

        ///<summary> The strokes that were undone and can be redone </summary>
        public Stack<Stroke> redoBuf =
            new Stack<Stroke>();

        /// <summary>
        /// Main Handler for the Application. Sets up the Launching, 
        /// Actiavted, Deactivated and closing handlers. 
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;
            
            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            if (System.Diagnostics.Debugger.IsAttached)
            {
                // Disable the application idle detection by setting the UserIdleDetectionMode property of the
                // application's PhoneApplicationService object to Disabled.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        /// <summary>
        /// Restore settings from previous run (or create them if 
        /// SketchPad is launched for the first time)
        /// </summary>
        /// <param name="sender">Launch Event</param>
        /// <param name="e">Command Line Args.</param>
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // A fresh launch restores the same persisted state as activation, so the sketch
            // survives a full restart.
            loadSettings();
        }

        /// <summary>
        /// Handle the deserialization of previous settings from IsoStorage
        /// </summary>
        /// <param name="sender">Device thats activating the app.</param>
        /// <param name="e">Event data for the corresponding action</param>
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            loadSettings();
        }

        /// <summary>
        /// The action that is invokved when the app is placed in 
        /// deactivated mode (is paused, task switching, etc)
        /// </summary>
        /// <param name="sender">Device thats doing the deactivation</param>
        /// <param name="e">Event data for the corresponding action</param>
        private void Application_Deactivated(object sender, 
                                             DeactivatedEventArgs e)
        {
            // Saving drains redoBuf, so after deactivation the in-memory redo stack stays empty
            // until loadSettings refills it on activation.
            saveSettings();
        }

        /// <summary>
        /// Save the current app state. Happens immediately prior to app closing.
        /// </summary>
        /// <param name="sender">Device that is closing the app</param>
        /// <param name="e">Event data for the corresponding action</param>
        private void Application_Closing(object sender, 
                                         ClosingEventArgs e)
        {
            // Closing and deactivation are separate exits, so both must save.
            saveSettings();
        }

        /// <summary>
        /// Code to execute if a navigation fails
        /// </summary>
        /// <param name="sender"> The device that raised the nav failed event</param>
        /// <param name="e">The event data for the corresponding nav failure</param>
        private void RootFrame_NavigationFailed(object sender, 
                                                NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, 
                                                     ApplicationUnhandledExceptionEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // An unhandled exception has occurred; 
                // break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        #region Phone application initialization

        /// <summary>
        /// Avoid double-initialization
        /// </summary>
        private bool phoneApplicationInitialized = false;

        /// <summary>
        /// Creates the root frame of the application. The frame becomes
        /// the RootVisual once the first navigation has completed.
        /// </summary>
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
                    
            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, 
                                                        NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
        # endregion

        #region Serialization
        /// <summary>
        /// Save all state variables to Isolated Storage (angle
        /// color, brush and bg values)
        /// </summary>
        private void saveSettings()
        {
            // Get the current applications settings
            IsolatedStorageSettings currentSettings = IsolatedStorageSettings.ApplicationSettings;

            // These keys must match the ones read in loadSettings.
            currentSettings["color"] = this.color;
            currentSettings["brush_size"] = this.brushSize;
            currentSettings["bg_color"] = this.bgcolor;
            currentSettings["angle"] = this.angle;

            // The key is removed when there is no image, so a cleared background is not restored
            // on the next load.
            if (this.bgImage != null)
            {
                currentSettings["bg_image"] = this.serializeBitmap(this.bgImage);
            }
            else
            {
                currentSettings.Remove("bg_image");
            }

            // Serialize the strokes we currently have
            currentSettings["strokes"] = this.serializeStrokes(this.strokes);

            // Dump the redobuf into a collection so it can be serialized too.
            var dump = new StrokeCollection();
            // Popping drains redoBuf, which is the same object MainPage uses for redo, and puts
            // the top first: C on B on A dumps as [C, B, A].
            while (this.redoBuf.Count > 0)
            {
                dump.Add(redoBuf.Pop());
            }

            currentSettings["redobuf"] = this.serializeStrokes(dump);

            // Finally , save any settings we have queued up
            currentSettings.Save();
        }

        /// <summary>
        /// Invoke the nested method for deserializing the settings 
        /// object (if it exists), or creating it for the first time 
        /// (if it doesn't). Settings object contains the variables for
        /// ink color, number of pixels per pen stroke size, and bg color
        /// </summary>
        private void loadSettings()
        {
            IsolatedStorageSettings currentSettings = IsolatedStorageSettings.ApplicationSettings;

            // Find the black value from the Colors struct
            if (!currentSettings.TryGetValue<Color>("color", out color))
            {
                // A failed TryGetValue overwrites the field with the type's default value, so the
                // intended default is restored here.
                color = Colors.Black; 
            }

            // Set the brush size to a default of 3 if there 
            // isnt a previous value.
            if (!currentSettings.TryGetValue<int>("brush_size", out brushSize))
            {
                // Same reason as the colour: a miss would otherwise leave a brush size of 0.
                brushSize = 3; 
            }

            // Find the white value from the Colors struct
            if (!currentSettings.TryGetValue<Color>("bg_color", out bgcolor))
            {
                // A miss would otherwise leave the type's default colour rather than white.
                bgcolor = Colors.White; 
            }

            // Default the angle to 0 if there isnt a previous value.
            if (!currentSettings.TryGetValue<int>("angle", out angle))
            {
                angle = 0;
            }

            // When the key is absent bgImage keeps its current value rather than being reset to
            // null.
            if(currentSettings.Contains("bg_image"))
            {
                // The as cast yields null for a non-string entry, which deserializeImage turns
                // into a null image.
                bgImage = this.deserializeImage(currentSettings["bg_image"] as string);
            }

            // Deserialize the strokes
            if (currentSettings.Contains("strokes"))
            {
                // Assigns a new collection object; MainPage only takes it while its own canvas
                // holds no strokes.
                this.strokes = this.deserializeStrokes(currentSettings["strokes"] as string);
            }

            if (currentSettings.Contains("redobuf"))
            {
                StrokeCollection reDo;
                reDo = this.deserializeStrokes(currentSettings["redobuf"] as string);
                // Pushing from the end back to the start restores the saved order: [C, B, A]
                // pushes A, B, then C, leaving C on top again.
                for (int i = reDo.Count-1; i >= 0; i--)
                {
                    this.redoBuf.Push(reDo[i]);
                }
            }
        }

        /// <summary>
        /// Serialize a collection of strokes to an XML file / serialized
        /// string. Thanks to XamlPad (decompiled using .NET reflector) as 
        /// I would have had no clue how to implement this without it.
        /// </summary>
        /// <param name="strokeColl"> 
        /// The collections of stroke(s) to be serialized 
        /// </param>
        /// <returns>
        /// The serialized stroke collection as an XML string
        /// </returns>
        private string serializeStrokes(StrokeCollection strokeColl)
        {
            var buf = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(buf);
            // An empty culture name gives the invariant culture, so numbers always use a period as
            // decimal separator and read back regardless of the phone's locale.
            CultureInfo invariantCulture = new CultureInfo("");

            // Write the start element and namespace of the root node
            writer.WriteStartElement("StrokeCollection", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");

            foreach (var stroke in strokeColl)
            {
                // Write the remaining serialized strokes in the collection
                writer.WriteStartElement("Stroke");
                // Property element syntax: DrawingAttributes is set as a child element of Stroke,
                // as XAML requires for complex values.
                writer.WriteStartElement("Stroke.DrawingAttributes");
                writer.WriteStartElement("DrawingAttributes");
                writer.WriteAttributeString("Width", stroke.DrawingAttributes.Width.ToString(invariantCulture));
                writer.WriteAttributeString("Height", stroke.DrawingAttributes.Height.ToString(invariantCulture));
                // Colours are written as #AARRGGBB hex, e.g. opaque red (A 255, R 255, G 0, B 0)
                // becomes "#FFFF0000".
                writer.WriteAttributeString("Color", string.Format(invariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", new object[]{stroke.DrawingAttributes.Color.A, stroke.DrawingAttributes.Color.R, 
                    stroke.DrawingAttributes.Color.G, stroke.DrawingAttributes.Color.B}));
                writer.WriteAttributeString("OutlineColor", string.Format(invariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", new object[]{stroke.DrawingAttributes.OutlineColor.A, stroke.DrawingAttributes.OutlineColor.R, 
                    stroke.DrawingAttributes.OutlineColor.G, stroke.DrawingAttributes.OutlineColor.B}));
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("Stroke.StylusPoints");
                writer.WriteStartElement("StylusPointCollection");
                // Only X and Y are written, so any other per-point data is lost after a round
                // trip.
                foreach (StylusPoint point in stroke.StylusPoints)
                {
                    writer.WriteStartElement("StylusPoint");
                    writer.WriteAttributeString("X", point.X.ToString(invariantCulture));
                    writer.WriteAttributeString("Y", point.Y.ToString(invariantCulture));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            // Write the end element of the root node
            writer.WriteEndElement();
            // Without Flush, buffered output may be missing from buf when it is read.
            writer.Flush();

            return buf.ToString();
        }

        /// <summary>
        /// Deserializes an XML collection of strokes using XamlReader.Load 
        /// and returns a stroke collection.
        /// </summary>
        /// <param name="value"> 
        /// The collections of stroke(s) to be deserialized in XML format 
        /// </param>
        /// <returns>
        /// A Silverlight stroke collection.
        /// </returns>
        private StrokeCollection deserializeStrokes(string value)
        {
            // Returns null when the markup's root is not a StrokeCollection; malformed markup
            // throws instead.
            return XamlReader.Load(value) as StrokeCollection;
        }

        /// <summary>
        /// Convert BitmapImage to serialized Base64 String
        /// Anwser un socFlow: http://stackoverflow.com/a/4120158
        /// Anwser un Windows Phone Develpers Blog (more robust)
        /// </summary>
        /// <param name="image">
        /// The bitmap image to serialize
        /// </param>
        /// <returns>
        /// A Base64 encoded string
        /// </returns>
        private string serializeBitmap(BitmapImage image)
        {
            byte[] imageSerialized;
            using (MemoryStream stream = new MemoryStream())
            {
                // The image is re-encoded on every save, so a background saved repeatedly is
                // recompressed each time.
                WriteableBitmap wb = new WriteableBitmap(image);
                // Quality 100 is the highest JPEG setting, but encoding is still lossy and drops
                // any transparency.
                wb.SaveJpeg(stream, wb.PixelWidth, wb.PixelHeight, 0, 100);
                imageSerialized = stream.ToArray();
            }
            // Base64 turns the bytes into a string that IsolatedStorageSettings can store
            // alongside the other values.
            return System.Convert.ToBase64String(imageSerialized);
        }

        /// <summary>
        /// Deserializes a Base64 encoded bitmap image
        /// </summary>
        private BitmapImage deserializeImage(string value)
        {
            // Null arrives when the stored entry was not a string.
            if (value == null)
            {
                return null;
            }
            // Throws FormatException if the stored text is not valid Base64.
            byte[] imageSerialized = System.Convert.FromBase64String(value);
            var image = new BitmapImage();
            image.SetSource(new MemoryStream(imageSerialized));

            return image;
        }
        #endregion
    }
}
