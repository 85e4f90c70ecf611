/*
 * Checks what App keeps of the sketch. After Closing, a later Start of MainPage gets back the
 * strokes, the redo buffer, the brush colour and size, and the background colour, angle and image.
 * Deactivated then Activated within one run keeps the redo history. A first launch gets the
 * defaults.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Xunit;

namespace SketchPad.Tests
{
    /// <summary>The sketch kept across closing and deactivation.</summary>
    public class KeepTheSketchTests : PhoneTest
    {
        [Fact]
        public void ANewRunRestoresTheSketchThatClosingSaved()
        {
            // Red is the picker's 200,0,0 with the opacity slider's 128 as its alpha, and it is
            // the colour the strokes carry after the round trip.
            var red = Color.FromArgb(128, 200, 0, 0);
            var blue = Color.FromArgb(255, 0, 0, 200);
            AppBar("Settings").PerformClick();
            Find<Slider>("brushSlider").Value = 7;
            Find<Slider>("opacitySlider").Value = 128;
            Find<ColorPicker>("picker").Color = Color.FromArgb(255, 200, 0, 0);
            App.RootFrame.GoBack();
            // The background page gets blue from the picker and a 200 by 100 white photo from the
            // gallery, handed back through the chooser's Complete.
            AppBar("Bg Color").PerformClick();
            Find<ColorPicker>("picker").Color = blue;
            Find<Button>("fromGalleryButton").PerformClick();
            PhotoChooserTask.Complete(new PhotoResult(TaskResult.OK, Photo(200, 100, Colors.White)));
            App.RootFrame.GoBack();
            // Four strokes with the last two undone: the canvas keeps those starting at X 1 and 5,
            // and the redo buffer those at 11 and 15.
            Draw(new Point(1, 2), new Point(3, 4));
            Draw(new Point(5, 6), new Point(7, 8), new Point(9, 10));
            Draw(new Point(11, 12), new Point(13, 14));
            Draw(new Point(15, 16), new Point(17, 18));
            AppBar("Undo").PerformClick();
            AppBar("Undo").PerformClick();
            // Closing is raised before the next Start, so each value asserted below has to come
            // through what was kept at Closing.
            PhoneApplicationService.Current.Raise(new ClosingEventArgs());

            Start("/MainPage.xaml");
            Assert.Equal(new[] { 1.0, 3, 5, 7, 9 }, App.strokes.SelectMany(s => s.StylusPoints.Select(p => p.X)));
            Assert.Equal(new[] { 6.0, 8, 10 }, App.strokes[1].StylusPoints.Select(p => p.Y));
            Assert.Equal(red, App.strokes[1].DrawingAttributes.Color);
            Assert.Equal(7, App.strokes[1].DrawingAttributes.Width);
            Assert.Equal(new[] { 11.0, 15 }, App.redoBuf.Select(s => s.StylusPoints[0].X));
            // The angle comes back as 90 after the 200 by 100 photo, while a first launch gives 0.
            Assert.Equal((red, 7, blue, 90), (App.color, App.brushSize, App.bgcolor, App.angle));
            Assert.Equal((200, 100), (App.bgImage.PixelWidth, App.bgImage.PixelHeight));
            Assert.Equal(2, DrawArea.Strokes.Count);
            Assert.True(AppBar("Redo").IsEnabled);
        }

        [Fact]
        public void DeactivatedAndActivatedInOneRunKeepTheRedoHistory()
        {
            Draw(new Point(1, 1), new Point(2, 2));
            Draw(new Point(3, 3), new Point(4, 4));
            AppBar("Undo").PerformClick();
            // Deactivation and activation within one run, with no Start between them, still leave
            // the undone stroke redoable.
            PhoneApplicationService.Current.Raise(new DeactivatedEventArgs());
            PhoneApplicationService.Current.Raise(new ActivatedEventArgs());

            Assert.Single(App.strokes);
            AppBar("Redo").PerformClick();
            Assert.Equal(new[] { 1.0, 3 }, DrawArea.Strokes.Select(s => s.StylusPoints[0].X));
        }

        [Fact]
        public void AFirstLaunchGetsTheDefaults()
        {
            // With nothing kept, the colour is black, the brush size 3, the background white and
            // the angle 0, with no strokes and no background image.
            Assert.Equal((Colors.Black, 3, Colors.White, 0), (App.color, App.brushSize, App.bgcolor, App.angle));
            Assert.Empty(App.strokes);
            Assert.Null(App.bgImage);
        }
    }
}
