/*
 * Drives the toolbox and background pages through their controls and checks what reaches the
 * canvas and the App's shared fields. Brush size, opacity and colour set in the toolbox must show
 * on the next stroke. A picked colour or a gallery photo becomes the canvas background, and
 * landscape photos are turned 90 degrees. Photos come from the base class's ChoosePhoto, which
 * leaves SetBgColorPage open, so each case calls GoBack to apply the choice.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace SketchPad.Tests
{
    /// <summary>The toolbox's brush, opacity and colour; the background colour or photo.</summary>
    public class ToolboxAndBackgroundTests : PhoneTest
    {
        [Fact]
        public void ToolboxSetsTheBrushOpacityAndColourOfTheNextStroke()
        {
            AppBar("Settings").PerformClick();
            Find<Slider>("brushSlider").Value = 25;
            Assert.Equal("25 px", Find<TextBlock>("brushSizeLabel").Text);
            ((Button)Find<ListBox>("brushSelectorList").Items[4]).PerformClick();
            Assert.Equal("40 px", Find<TextBlock>("brushSizeLabel").Text);
            Assert.Equal(40, Find<Slider>("brushSlider").Value);
            Assert.Equal(Visibility.Collapsed, Find<Grid>("brushSelector").Visibility);

            // Opacity is held as an alpha from 0 to 255, so 51 shows as 20 % (51 / 255 = 0.2) and
            // later becomes the colour's alpha.
            Find<Slider>("opacitySlider").Value = 51;
            Assert.Equal("20 %", Find<TextBlock>("opacityValueLabel").Text);

            var colorCode = ((StackPanel)Find<ScrollViewer>("toolMenu").Content).Children.OfType<Button>()
                .Single(b => (string)b.Content == "color code");
            var green = Color.FromArgb(255, 0, 255, 0);
            colorCode.PerformClick();
            // A valid hex code sets the picker. The next two prompts, one invalid because G is not
            // hex and one cancelled, must both leave it green.
            InputPrompt.Complete("00FF00", PopUpResult.Ok);
            Assert.Equal(green, Find<ColorPicker>("picker").Color);
            colorCode.PerformClick();
            InputPrompt.Complete("12345G", PopUpResult.Ok);
            colorCode.PerformClick();
            InputPrompt.Complete("FF0000", PopUpResult.Cancelled);
            Assert.Equal(green, Find<ColorPicker>("picker").Color);

            App.RootFrame.GoBack();
            // Leaving the toolbox copies its state into App.color and App.brushSize, so the stroke
            // drawn next has alpha 51 and width 40.
            Assert.Equal(Color.FromArgb(51, 0, 255, 0), App.color);
            Assert.Equal(40, App.brushSize);
            Draw(new Point(1, 1), new Point(2, 2));
            Assert.Equal(Color.FromArgb(51, 0, 255, 0), DrawArea.Strokes[0].DrawingAttributes.Color);
            Assert.Equal(40, DrawArea.Strokes[0].DrawingAttributes.Width);
        }

        [Fact]
        public void PickedColourBecomesTheBackground()
        {
            var red = Color.FromArgb(255, 200, 0, 0);
            AppBar("Bg Color").PerformClick();
            Find<ColorPicker>("picker").Color = red;
            App.RootFrame.GoBack();
            Assert.Equal(red, ((SolidColorBrush)DrawArea.Background).Color);
            // A plain colour clears any photo, leaving no bgImage and no Image child on the
            // canvas.
            Assert.Null(App.bgImage);
            Assert.Empty(DrawArea.Children);
        }

        [Fact]
        public void LandscapePhotoIsPreviewedThenAddedTurned()
        {
            ChoosePhoto(200, 100);
            var preview = (BitmapImage)Find<Image>("previewImage").Source;
            Assert.Equal((200, 100), (preview.PixelWidth, preview.PixelHeight));

            App.RootFrame.GoBack();
            var background = Assert.IsType<Image>(Assert.Single(DrawArea.Children));
            Assert.Same(preview, background.Source);
            // A 200 by 100 photo is wider than tall, so it is rotated 90 degrees, and the same
            // angle is kept in App.angle.
            Assert.Equal(90, ((CompositeTransform)background.RenderTransform).Rotation);
            Assert.Equal(90, App.angle);
        }

        [Fact]
        public void PortraitPhotoAfterALandscapeOneIsNotTurnedAndSavesUpright()
        {
            foreach (var (width, height) in new[] { (200, 100), (100, 200) })
            {
                ChoosePhoto(width, height);
                App.RootFrame.GoBack();
            }
            // Children.Last is the newest photo. It must show unrotated, and App.angle must go
            // back to 0 rather than keep the earlier 90.
            var background = Assert.IsType<Image>(DrawArea.Children.Last());
            Assert.Equal(0, ((CompositeTransform)background.RenderTransform).Rotation);
            Assert.Equal(0, App.angle);

            Save("tall");
            var saved = Decode(File.OpenRead(Path.Combine(MediaLibrary.Folder, "SavedPictures", "tall.jpg")));
            // The saved JPEG is 480 by 800, portrait like the photo, not the photo's own 100 by
            // 200 size.
            Assert.Equal((480, 800), (saved.PixelWidth, saved.PixelHeight));
        }

        [Fact]
        public void LeavingTheBackgroundPageWithoutAChoiceKeepsThePhoto()
        {
            ChoosePhoto(100, 200);
            App.RootFrame.GoBack();
            var photo = App.bgImage;

            AppBar("Bg Color").PerformClick();
            // Opening and leaving the background page without a choice must keep the same image
            // object in App.bgImage and on the canvas.
            App.RootFrame.GoBack();
            Assert.Same(photo, App.bgImage);
            Assert.Same(photo, ((Image)DrawArea.Children.Last()).Source);
        }

        [Fact]
        public void ChooserCancelledAtOnceShowsTheZuneMessage()
        {
            AppBar("Bg Color").PerformClick();
            Find<Button>("fromGalleryButton").PerformClick();
            // A cancel straight after the chooser opens must show exactly one message box with
            // this text and caption.
            PhotoChooserTask.Complete(new PhotoResult(TaskResult.Cancel));
            Assert.Equal(("If the zune software is running, please close it first.", "Zune is running"), MessageBox.Shown.Single());
        }
    }
}
