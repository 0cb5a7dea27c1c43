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

            Uri sourceUri = value as Uri;
            if (sourceUri == null)
            {
                if (value is string) sourceUri = new Uri(value as string, UriKind.Relative);
                else return null;
            }

            BitmapImage sourceBitmap = new BitmapImage { CreateOptions = BitmapCreateOptions.None, UriSource = sourceUri };

            int a, r, g, b;
            bool hasParameter = parameter != null;

            // Invert the colour channels, keeping the alpha channel; the pixels are premultiplied,
            // so each channel is inverted against alpha
            if (Utilities.IsDarkTheme == hasParameter)
            {
                WriteableBitmap bitmapWritable = new WriteableBitmap(sourceBitmap);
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

            return sourceBitmap;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
