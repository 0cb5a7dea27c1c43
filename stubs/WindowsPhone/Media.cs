// Stand-in for the Windows Phone 7 platform (Silverlight): brushes, colours, storyboards and
// bitmaps. BitmapImage decodes its image file, with the StbImageSharp package, into ARGB Pixels.
using System.IO;
using System.Net;
using StbImageSharp;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public abstract class Brush : DependencyObject
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public abstract class ImageSource : DependencyObject
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions { None, DelayCreation, IgnoreImageCache, BackgroundCreation }

    public abstract class BitmapSource : ImageSource
    {
        internal int[] pixels;
        internal int width, height;

        /// <summary>
        /// Reading the size here decodes the image at once in this stub; in Silverlight PixelWidth
        /// and PixelHeight stay 0 until the image has been opened.
        /// </summary>
        public int PixelWidth { get { Decode(); return width; } }
        public int PixelHeight { get { Decode(); return height; } }

        internal virtual Stream OpenImage()
        {
            return null;
        }

        private void Decode()
        {
            if (pixels != null) return;
            using (var stream = OpenImage())
            {
                var image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
                var argb = new int[image.Width * image.Height];
                for (int i = 0; i < argb.Length; i++)
                {
                    var d = image.Data;
                    // The phone keeps premultiplied ARGB: each colour channel is scaled by alpha.
                    int a = d[4 * i + 3];
                    argb[i] = (a << 24) | (d[4 * i] * a / 255 << 16) | (d[4 * i + 1] * a / 255 << 8) | d[4 * i + 2] * a / 255;
                }
                width = image.Width;
                height = image.Height;
                pixels = argb;
            }
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage() { }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
        public BitmapCreateOptions CreateOptions { get; set; }

        /// <summary>A relative Uri is a file of the app's folder; an absolute one is downloaded.</summary>
        internal override Stream OpenImage()
        {
            if (!UriSource.IsAbsoluteUri)
                return Application.GetResourceStream(UriSource).Stream;
            if (UriSource.IsFile)
                return File.OpenRead(UriSource.LocalPath);
            var memory = new MemoryStream();
            using (var response = WebRequest.Create(UriSource).GetResponse())
                response.GetResponseStream().CopyTo(memory);
            memory.Position = 0;
            return memory;
        }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(BitmapSource source)
        {
            width = source.PixelWidth;
            height = source.PixelHeight;
            pixels = (int[])source.pixels.Clone();
        }

        public int[] Pixels { get { return pixels; } }
    }
}

namespace System.Windows.Media.Animation
{
    public enum ClockState { Active, Filling, Stopped }

    /// <summary>Begin runs it and raises Completed on the UI thread; Stop stops it.</summary>
    public sealed class Storyboard : DependencyObject
    {
        private ClockState state = ClockState.Stopped;

        public event EventHandler Completed;

        public void Begin()
        {
            state = ClockState.Active;
            // Completed is raised on the next dispatcher turn, whatever durations or animations
            // the storyboard holds, and nothing is animated in this stub, unlike Silverlight,
            // which runs the storyboard for its full duration first.
            Dispatcher.BeginInvoke(() =>
            {
                if (state != ClockState.Active) return;
                state = ClockState.Filling;
                if (Completed != null) Completed(this, EventArgs.Empty);
            });
        }

        public void Stop()
        {
            state = ClockState.Stopped;
        }

        public ClockState GetCurrentState()
        {
            return state;
        }
    }
}
