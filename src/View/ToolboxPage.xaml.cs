/*
 * Edits brush size, opacity and color for drawing and stores them in the App object when the page
 * is left. App keeps opacity inside the color's alpha, while this page holds the two apart.
 * OnNavigatedTo splits the alpha into opacity and makes the color opaque for the picker, and
 * OnNavigatedFrom joins them again. Sliders, size presets, the color picker and a hex prompt each
 * update the fields and then refresh the preview and labels through updateBrush and updateOpacity.
 * Both sliders suspend XNA touch gestures while dragged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Coding4Fun.Phone.Controls;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Input.Touch;

namespace SketchPad
{
    public partial class ToolboxPage : PhoneApplicationPage
    {

        private int brushSize;
        private int opacity;
        private Color color;
        /// <summary>
        /// Gesture set saved at the start of a slider drag and restored at its end; both sliders
        /// share it.
        /// </summary>
        GestureType enabledgestures;

        public ToolboxPage()
        {            
            InitializeComponent();


            Loaded += ToolboxPage_Loaded;
        }

        void ToolboxPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Disabling all TouchPanel gestures during the drag keeps slider movement from being
            // read as a gesture.
            brushSlider.ManipulationStarted += (s, e2) =>
            {
                enabledgestures = Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures;
                Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = GestureType.None;
            };

            brushSlider.ManipulationCompleted += (s, e2) =>
            {
                Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = enabledgestures;
            };

            opacitySlider.ManipulationStarted += (s, e2) =>
            {
                enabledgestures = Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures;
                Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = GestureType.None;
            };

            opacitySlider.ManipulationCompleted += (s, e2) =>
            {
                Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = enabledgestures;
            };
            
            brushSlider.ValueChanged += brushSlider_ValueChanged;
            opacitySlider.ValueChanged += opacitySlider_ValueChanged;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            color = (System.Windows.Application.Current as App).color;
            // The alpha becomes the opacity, e.g. A = 128 gives opacity 128.
            opacity = color.A;

            // Forcing full alpha keeps the picker showing the pure hue; opacity is shown
            // separately on SelectedColor.
            color.A = 255;

            brushSize = (System.Windows.Application.Current as App).brushSize;

            updateBrush(true);
            updateOpacity(true);
            picker.Color = color;

            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Writes the opaque color and then sets its alpha from opacity, so App gets both in one
        /// value; any alpha the picker reported is replaced here.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            (System.Windows.Application.Current as App).color = color;
            (System.Windows.Application.Current as App).color.A = (byte)opacity;
            (System.Windows.Application.Current as App).brushSize = brushSize;

            base.OnNavigatedFrom(e);
        }

        private void brushSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            brushSize = (int)brushSlider.Value;
            updateBrush();
        }

        private void opacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            opacity = (int)opacitySlider.Value;
            updateOpacity();
        }

        private void picker_ColorChanged(object sender, Color newColor)
        {
            // updateOpacity reapplies the current opacity to the preview after the color changes.
            color = newColor;
            updateOpacity();
        }

        private void brushPresetSelected_Click(object sender, RoutedEventArgs e)
        {          
            Button pressed = sender as Button;
            // Each preset button's content is a Grid whose last child is a TextBlock holding the
            // size, which must be a plain integer for int.Parse.
            string sizestr = (((pressed.Content as Grid).Children[(pressed.Content as Grid).Children.Count - 1]) as TextBlock).Text;
            brushSize = int.Parse(sizestr);

            updateBrush(true);
            brushSelector.Visibility = System.Windows.Visibility.Collapsed;
        }
        
        private void brushPresetButton_Click(object sender, RoutedEventArgs e)
        {
            brushSelector.Visibility = System.Windows.Visibility.Visible;
        }
            
        /// <summary>
        /// Passing true pushes the field into the slider first, for values that did not come from
        /// the slider.
        /// </summary>
        private void updateOpacity(bool updateSlider = false)
        {
            if (updateSlider)
            {
                opacitySlider.Value = opacity;
            }

            // The percentage is opacity over the slider maximum; with a maximum of 255, opacity
            // 128 shows as "50 %".
            opacityValueLabel.Text = String.Format("{0:0} %", (opacity/opacitySlider.Maximum)*100);
            SelectedColor.Opacity = opacity / opacitySlider.Maximum;
        }

        private void updateBrush(bool updateSlider = false)
        {
            if (updateSlider)
            {
                brushSlider.Value = brushSize;
            }

            EllipseGeometry eg = brushPreview.Clip as EllipseGeometry;
            // Integer division sets the radius, so size 15 gives radius 7.
            eg.RadiusX = brushSize / 2;
            eg.RadiusY = brushSize / 2;

            brushSizeLabel.Text = String.Format("{0:0} px", brushSize);
        }
                
        private void colorPrompt_Click(object sender, RoutedEventArgs e)
        {
            InputPrompt input = new InputPrompt();
            input.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>(input_Completed);
            input.Title = SketchPad.ColorHexTitle;
            input.Message = SketchPad.ColorHex;
            input.IsCancelVisible = true;
            // Prefills the prompt with the current color as six hex digits, e.g. R 255, G 128, B 0
            // gives "FF8000".
            input.Value = color.R.ToString("X2")  + color.G.ToString("X2") + color.B.ToString("X2");
            input.Show();
        }

        void input_Completed(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            if (e.PopUpResult == PopUpResult.Ok)
            {
                // Only exactly six hex digits are accepted; any other input leaves the color
                // unchanged with no message.
                if (Regex.Match(e.Result, "^[a-fA-F0-9]{6}$").Success)
                {
                    String upperHex = e.Result.ToUpper();

                    // Each pair of digits is parsed base 16, e.g. "FF8000" gives R 255, G 128, B
                    // 0; the alpha is kept.
                    color.R = System.Convert.ToByte(upperHex.Substring(0,2), 16);
                    color.G = System.Convert.ToByte(upperHex.Substring(2,2), 16);
                    color.B = System.Convert.ToByte(upperHex.Substring(4,2), 16);
                    picker.Color = color;
                }

            }
        }

    }
}
