/*
 * WPF binding converter that turns a byte array of encoded image data into a BitmapImage. Any
 * other value, including null, gives null, and converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.IO;
using Newtonsoft.Json;
using System.Globalization;
using System.Windows.Media.Animation;
using MaterialDesignThemes.Wpf;

namespace VelteVel.Converters
{
    public class ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || !(value is byte[]))
                return null;

            byte[] imageData = (byte[])value;
            using (MemoryStream stream = new MemoryStream(imageData))
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole stream during EndInit, which is why disposing the
                // stream on return does no harm.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                return image;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
