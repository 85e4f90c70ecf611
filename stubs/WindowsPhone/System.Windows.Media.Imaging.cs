// Stands in for Silverlight's System.Windows.Media.Imaging and the phone's SaveJpeg extension:
// bitmaps as Silverlight's ARGB ints, decoded by StbImageSharp and encoded as JPEG by
// StbImageWriteSharp. A bitmap of an element stands in for the renderer: the element's size filled
// with its background colour; strokes are not drawn.
using System.IO;
using System.Windows.Controls;
using StbImageSharp;
using StbImageWriteSharp;

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        internal int[] pixels = new int[0];

        public int PixelWidth { get; private protected set; }

        public int PixelHeight { get; private protected set; }

        public void SetSource(Stream streamSource)
        {
            ImageResult image = ImageResult.FromStream(streamSource, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            PixelWidth = image.Width;
            PixelHeight = image.Height;
            pixels = new int[image.Width * image.Height];
            byte[] rgba = image.Data;
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = rgba[4 * i + 3] << 24 | rgba[4 * i] << 16 | rgba[4 * i + 1] << 8 | rgba[4 * i + 2];
            }
        }
    }

    public class BitmapImage : BitmapSource
    {
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            pixels = new int[pixelWidth * pixelHeight];
        }

        public WriteableBitmap(BitmapSource source) : this(source.PixelWidth, source.PixelHeight)
        {
            source.pixels.CopyTo(pixels, 0);
        }

        public WriteableBitmap(UIElement element, Transform transform)
            : this((int)((FrameworkElement)element).ActualWidth, (int)((FrameworkElement)element).ActualHeight)
        {
            Color background = ((element as Panel)?.Background as SolidColorBrush)?.Color ?? default(Color);
            Array.Fill(pixels, background.A << 24 | background.R << 16 | background.G << 8 | background.B);
        }

        public int[] Pixels => pixels;
    }

    public static class Extensions
    {
        /// <summary>Encodes the bitmap, scaled to the target size, as a JPEG of the given quality.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            var rgb = new byte[targetWidth * targetHeight * 3];
            for (int y = 0; y < targetHeight; y++)
            {
                for (int x = 0; x < targetWidth; x++)
                {
                    int pixel = bitmap.Pixels[y * bitmap.PixelHeight / targetHeight * bitmap.PixelWidth + x * bitmap.PixelWidth / targetWidth];
                    int i = 3 * (y * targetWidth + x);
                    rgb[i] = (byte)(pixel >> 16);
                    rgb[i + 1] = (byte)(pixel >> 8);
                    rgb[i + 2] = (byte)pixel;
                }
            }
            new ImageWriter().WriteJpg(rgb, targetWidth, targetHeight, StbImageWriteSharp.ColorComponents.RedGreenBlue, targetStream, quality);
        }
    }
}
