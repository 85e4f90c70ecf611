/*
 * Drives MainPage through the PhoneTest helpers. Draw lays strokes, app bar buttons are clicked
 * with PerformClick, confirm boxes are answered by queuing on MessageBox.Answers, and pinch, drag
 * and tap gestures are raised on LayoutRoot's gesture listener. Each fact then checks the canvas
 * strokes, the enabled state of Undo and Redo, the draw area's CompositeTransform and App's fields
 * such as redoBuf and bgcolor.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Xunit;

namespace SketchPad.Tests
{
    /// <summary>MainPage: draw, undo and redo, clear, zoom and pan.</summary>
    public class DrawingTests : PhoneTest
    {
        [Fact]
        public void StrokesCarryTheirPointsColourAndSize()
        {
            // Each Draw call gives one stroke through its points in order, so these two calls give
            // the two strokes counted below.
            Draw(new Point(10, 20), new Point(30, 40), new Point(50, 60));
            Draw(new Point(100, 200), new Point(110, 220));

            Assert.Equal(2, DrawArea.Strokes.Count);
            // Stroke 0's X values followed by its Y values, 10, 30, 50 then 20, 40, 60, in the
            // order the points were drawn.
            Assert.Equal(new[] { 10.0, 30, 50, 20, 40, 60 }, DrawArea.Strokes[0].StylusPoints.Select(p => p.X)
                .Concat(DrawArea.Strokes[0].StylusPoints.Select(p => p.Y)));
            Assert.Equal(new[] { 100.0, 110 }, DrawArea.Strokes[1].StylusPoints.Select(p => p.X));
            // Black and a width and height of 3 match the first-launch colour and brush size that
            // AFirstLaunchGetsTheDefaults checks, since nothing was changed here.
            Assert.Equal(Colors.Black, DrawArea.Strokes[1].DrawingAttributes.Color);
            Assert.Equal(3, DrawArea.Strokes[1].DrawingAttributes.Width);
            Assert.Equal(3, DrawArea.Strokes[1].DrawingAttributes.Height);
            Assert.True(AppBar("Undo").IsEnabled);
        }

        [Fact]
        public void UndoAndRedoWalkTheHistoryAndANewStrokeEmptiesTheRedo()
        {
            Draw(new Point(1, 1), new Point(2, 2));
            Draw(new Point(3, 3), new Point(4, 4));
            Draw(new Point(5, 5), new Point(6, 6));

            // Undoing strokes 5 and 3 leaves only the stroke starting at X 1, and both undone
            // strokes wait in the redo buffer.
            AppBar("Undo").PerformClick();
            AppBar("Undo").PerformClick();
            Assert.Equal(new[] { 1.0 }, DrawArea.Strokes.Select(s => s.StylusPoints[0].X));
            Assert.True(AppBar("Redo").IsEnabled);

            // Redo brings back stroke 3, the last one undone. Redo stays enabled because stroke 5
            // is still in the buffer.
            AppBar("Redo").PerformClick();
            Assert.Equal(new[] { 1.0, 3 }, DrawArea.Strokes.Select(s => s.StylusPoints[0].X));
            Assert.True(AppBar("Redo").IsEnabled);

            // A new stroke drops stroke 5 from the redo buffer, which shows both on the button and
            // in App.redoBuf.
            Draw(new Point(7, 7), new Point(8, 8));
            Assert.False(AppBar("Redo").IsEnabled);
            Assert.Empty(App.redoBuf);

            // The canvas now holds strokes 1, 3 and 7, so three undos empty it and disable Undo.
            AppBar("Undo").PerformClick();
            AppBar("Undo").PerformClick();
            AppBar("Undo").PerformClick();
            Assert.Empty(DrawArea.Strokes);
            Assert.False(AppBar("Undo").IsEnabled);
        }

        [Fact]
        public void ClearAsksFirstAndOnOkEmptiesCanvasRedoAndBackground()
        {
            // A non-white background is set and the Bg Color page opened and left, so the Clear
            // below has a colour to reset to white.
            App.bgcolor = Color.FromArgb(255, 0, 0, 200);
            AppBar("Bg Color").PerformClick();
            App.RootFrame.GoBack();
            Draw(new Point(1, 1), new Point(2, 2));
            Draw(new Point(3, 3), new Point(4, 4));
            // One stroke stays on the canvas and one goes to the redo buffer, so the accepted
            // Clear has to empty both.
            AppBar("Undo").PerformClick();

            // A queued Cancel answers the confirm box. The box is still shown with its text and
            // caption, but the stroke stays.
            MessageBox.Answers.Enqueue(MessageBoxResult.Cancel);
            AppBar("Clear").PerformClick();
            Assert.Equal(("Clear the drawing area?", "Confirm"), MessageBox.Shown.Last());
            Assert.Single(DrawArea.Strokes);

            // With OK, strokes, Undo, Redo and the background all reset, both on the canvas brush
            // and in App.bgcolor.
            MessageBox.Answers.Enqueue(MessageBoxResult.OK);
            AppBar("Clear").PerformClick();
            Assert.Empty(DrawArea.Strokes);
            Assert.False(AppBar("Undo").IsEnabled);
            Assert.False(AppBar("Redo").IsEnabled);
            Assert.Equal(Colors.White, ((SolidColorBrush)DrawArea.Background).Color);
            Assert.Equal(Colors.White, App.bgcolor);
        }

        [Fact]
        public void ZoomModePinchesPansAndResets()
        {
            // Gestures are raised on LayoutRoot's listener, while their effect shows in the draw
            // area's CompositeTransform.
            var gestures = GestureService.GetGestureListener(Find<Grid>("LayoutRoot"));
            var transform = (CompositeTransform)DrawArea.RenderTransform;
            // Zoom mode starts at 100 percent, shows the pan helper and renames the button to
            // Draw. Strokes drawn in this mode are not added.
            AppBar("Zoom").PerformClick();
            Assert.Equal("100", Find<TextBlock>("zoomValue").Text);
            Assert.Equal(Visibility.Visible, Find<Grid>("panHelperContainer").Visibility);
            Assert.Equal("Draw", AppBar("Draw").Text);

            Draw(new Point(1, 1), new Point(2, 2));
            Assert.Empty(DrawArea.Strokes);

            // Pinching from 100,100 and 200,200 out to 50,50 and 250,250 with a ratio of 2 doubles
            // the scale about the centre 150,150: TranslateX = 150 - 2 x 150 = -150.
            gestures.Raise(new PinchStartedGestureEventArgs(new Point(100, 100), new Point(200, 200)));
            gestures.Raise(new PinchGestureEventArgs(new Point(50, 50), new Point(250, 250), 2));
            Assert.Equal("200", Find<TextBlock>("zoomValue").Text);
            Assert.Equal(2, transform.ScaleX);
            Assert.Equal(-150, transform.TranslateX);

            // A ratio of 6 leaves the zoom at 200, so this pinch does not push the scale past 200
            // percent.
            gestures.Raise(new PinchGestureEventArgs(new Point(0, 0), new Point(300, 300), 6));
            Assert.Equal("200", Find<TextBlock>("zoomValue").Text);

            // A drag of -100 on each axis moves the translation from -150 to -250 on both.
            gestures.Raise(new DragStartedGestureEventArgs(new Point(300, 500)));
            gestures.Raise(new DragDeltaGestureEventArgs(new Point(200, 400), -100, -100));
            Assert.Equal((-250, -250), (transform.TranslateX, transform.TranslateY));
            // Dragging 300 left and then 300 right brings TranslateX back to -250.
            gestures.Raise(new DragDeltaGestureEventArgs(new Point(-100, 400), -300, 0));
            gestures.Raise(new DragDeltaGestureEventArgs(new Point(200, 400), 300, 0));
            Assert.Equal(-250, transform.TranslateX);

            // The expected pan below takes 142 as the pan helper's width, so the 71-wide thumb is
            // half of it at 200 percent. A drag of 10 on the helper moves the sketch by 10 x 480 /
            // 142 x 2, about 67.6, the other way.
            var thumb = Find<Rectangle>("thumbDim");
            Assert.Equal(71, thumb.ActualWidth);
            gestures.Raise(new DragStartedGestureEventArgs(new Point(40, 40)));
            gestures.Raise(new DragDeltaGestureEventArgs(new Point(50, 50), 10, 0));
            Assert.Equal(-250 - 10 * 480.0 / 142 * 2, transform.TranslateX, 6);

            // A tap resets the zoom, the scale and the translation.
            gestures.Raise(new GestureEventArgs(new Point(10, 10)));
            Assert.Equal("100", Find<TextBlock>("zoomValue").Text);
            Assert.Equal((1, 0, 0), (transform.ScaleX, transform.TranslateX, transform.TranslateY));
        }
    }
}
