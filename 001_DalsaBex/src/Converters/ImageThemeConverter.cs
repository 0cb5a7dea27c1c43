using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace DalsaBex.Converters
{
    /// <summary>
    /// Loads an image from a Uri or relative path string and inverts its colours where required
    /// for the current theme. The image is inverted when the dark theme setting equals whether
    /// a converter parameter was supplied (any non-null parameter counts as supplied).
    /// </summary>
    public class ImageThemeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;

            Uri SourceUri = value as Uri;
            if (SourceUri == null)
            {
                if (value is string) SourceUri = new Uri(value as string, UriKind.Relative);
                else return null;
            }

            BitmapImage SourceBitmap = new BitmapImage { CreateOptions = BitmapCreateOptions.None, UriSource = SourceUri };

            int a, r, g, b;
            bool keep = parameter != null;

            // Invert the colour channels, keeping the alpha channel; the pixels are premultiplied,
            // so each channel is inverted against alpha
            if (Utilities.IsDarkTheme == keep)
            {
                WriteableBitmap bitmapWritable = new WriteableBitmap(SourceBitmap);
                int index = 0;
                for (int y = 0; y < bitmapWritable.PixelHeight; y++)
                {
                    for (int x = 0; x < bitmapWritable.PixelWidth; x++)
                    {
                        int pixel = bitmapWritable.Pixels[index];
                        a = (pixel >> 24) & 0xFF; pixel -= a << 24;
                        r = pixel >> 16; pixel -= r << 16;
                        g = pixel >> 8; pixel -= g << 8;
                        b = pixel;
                        bitmapWritable.Pixels[index] = (a << 24) | ((a - r) << 16) | ((a - g) << 8) | (a - b);
                        index++;
                    }
                }
                return bitmapWritable;
            }

            return SourceBitmap;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
