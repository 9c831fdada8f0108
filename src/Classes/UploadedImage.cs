using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace VelteVel.Classes
{
    public class UploadedImage
    {
        public string FilePath { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Builds a new bitmap on every read. Returns null for an empty path, a missing local
        /// file or when loading throws.
        /// </summary>
        public BitmapImage BitmapImage
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(FilePath)) return null;
                    var bitmap = new BitmapImage();

                    // ✅ Case 1: Remote URL (Web Server)
                    if (FilePath.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    {
                        bitmap.BeginInit();
                        bitmap.UriSource = new Uri(FilePath, UriKind.Absolute);
                        // OnLoad reads the image into memory at EndInit, so a local file is not
                        // kept open after loading.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                        if (!bitmap.IsDownloading) bitmap.Freeze(); // ensures image is usable across threads
                    }
                    // ✅ Case 2: Local file path
                    else if (File.Exists(FilePath))
                    {
                        bitmap.BeginInit();
                        // UriKind.Absolute needs a rooted path. A relative path throws here, and
                        // the getter returns null.
                        bitmap.UriSource = new Uri(FilePath, UriKind.Absolute);
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                        bitmap.Freeze();
                    }
                    else
                    {
                        return null;
                    }

                    return bitmap;
                }
                catch
                {
                    return null;
                }
            }
        }
    }


}
