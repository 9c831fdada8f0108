/*
 * Lets Newtonsoft.Json store WPF BitmapImage values as Base64 text. Writing PNG-encodes the image
 * and emits the bytes as a string, and reading decodes that string back into a fully loaded,
 * frozen image. Values that are not a BitmapImage are written as JSON null, and a null or empty
 * string reads back as null.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows;

namespace VelteVel.Converters
{
    public class BitmapImageConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is BitmapImage bitmapImage)
            {
                // Convert BitmapImage to a byte array
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                // BitmapFrame.Create gives the encoder a single frame, so the output is PNG
                // whatever format the image was loaded from.
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    encoder.Save(memoryStream);
                    string base64String = Convert.ToBase64String(memoryStream.ToArray());
                    writer.WriteValue(base64String);
                }
            }
            else
            {
                writer.WriteNull();
            }
        }


        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value is string base64String && !string.IsNullOrEmpty(base64String))
            {
                BitmapImage bitmapImage = new BitmapImage();
                // Text that is not valid Base64 throws FormatException here, and nothing in this
                // method catches it.
                byte[] byteArray = Convert.FromBase64String(base64String);
                using (MemoryStream stream = new MemoryStream(byteArray))
                {
                    stream.Position = 0;
                    bitmapImage.BeginInit();
                    // OnLoad decodes every pixel during EndInit, so the image stays usable after
                    // the using block disposes the stream. Freezing also lets the result be used
                    // from other threads.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = stream;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze(); // Optional: Freeze the image to prevent modification
                }
                return bitmapImage;
            }

            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(BitmapImage);
        }


    }
}
