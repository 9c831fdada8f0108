/*
 * Holds one inspection picture record in a form a view can bind to. Each property setter stores
 * its value in a backing field and raises PropertyChanged only when the value actually changes.
 * Newtonsoft.Json skips Id, IsUpdated, IsDeleted and BitmapImage in both directions, so only the
 * other properties are serialized. BitmapImage is built lazily from PicturePath, which may be a
 * web address or a local file, and the result is cached. Setting a new PicturePath clears that
 * cache and raises a change for BitmapImage, so bound views read the image again.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Media.Imaging;

namespace VelteVel.APIResponses
{
    public class UTG_InspectionItems_Pictures : INotifyPropertyChanged
    {
        private int _Id;
        private int? _IsUpdated;
        private int? _IsDeleted;
        private string _SyncId;
        private string _PicturePath;
        private string _Picture;
        private int _UTGInspectionId;
        private int _UTGItemMasterId;
        private DateTime _CreatedOn;
        private DateTime _ModifiedOn;
        private string _CreatedById;
        private string _ModifiedById;
        private string _ThumbnailPath;
        private byte[] _ItemImageBinary;
        private string _ImageBase64;
        private int _PictureId;
        private string _Comments;
        private bool _IsSketch;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers the null-conditional call does nothing, so setters can run before
        /// any view is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonIgnore]
        public int Id
        {
            get => _Id;
            set
            {
                // For strings, == compares text, so assigning an equal string raises no
                // notification; every setter below uses this same early-return guard.
                if (_Id == value) return;
                _Id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        [JsonIgnore]
        public int? IsUpdated
        {
            get => _IsUpdated;
            set
            {
                if (_IsUpdated == value) return;
                _IsUpdated = value;
                OnPropertyChanged(nameof(IsUpdated));
            }
        }

        [JsonIgnore]
        public int? IsDeleted
        {
            get => _IsDeleted;
            set
            {
                if (_IsDeleted == value) return;
                _IsDeleted = value;
                OnPropertyChanged(nameof(IsDeleted));
            }
        }

        public string SyncId
        {
            get => _SyncId;
            set
            {
                if (_SyncId == value) return;
                _SyncId = value;
                OnPropertyChanged(nameof(SyncId));
            }
        }

        public string PicturePath
        {
            get => _PicturePath;
            set
            {
                if (_PicturePath == value) return;
                _PicturePath = value;
                // The cache must be cleared before the notifications are raised, because a handler
                // that reads BitmapImage at once would otherwise get the image for the old path.
                _bitmapImage = null;
                OnPropertyChanged(nameof(BitmapImage));
                OnPropertyChanged(nameof(PicturePath));
            }
        }

        public string Picture
        {
            get => _Picture;
            set
            {
                if (_Picture == value) return;
                _Picture = value;
                OnPropertyChanged(nameof(Picture));
            }
        }
        public int UTGInspectionId
        {
            get => _UTGInspectionId;
            set
            {
                if (_UTGInspectionId == value) return;
                _UTGInspectionId = value;
                OnPropertyChanged(nameof(UTGInspectionId));
            }
        }
        public int UTGItemMasterId
        {
            get => _UTGItemMasterId;
            set
            {
                if (_UTGItemMasterId == value) return;
                _UTGItemMasterId = value;
                OnPropertyChanged(nameof(UTGItemMasterId));
            }
        }
        public DateTime CreatedOn
        {
            get => _CreatedOn;
            set
            {
                if (_CreatedOn == value) return;
                _CreatedOn = value;
                OnPropertyChanged(nameof(CreatedOn));
            }
        }
        public DateTime ModifiedOn
        {
            get => _ModifiedOn;
            set
            {
                if (_ModifiedOn == value) return;
                _ModifiedOn = value;
                OnPropertyChanged(nameof(ModifiedOn));
            }
        }

        public string CreatedById
        {
            get => _CreatedById;
            set
            {
                if (_CreatedById == value) return;
                _CreatedById = value;
                OnPropertyChanged(nameof(CreatedById));
            }
        }
        public string ModifiedById
        {
            get => _ModifiedById;
            set
            {
                if (_ModifiedById == value) return;
                _ModifiedById = value;
                OnPropertyChanged(nameof(ModifiedById));
            }
        }
        public string ThumbnailPath
        {
            get => _ThumbnailPath;
            set
            {
                if (_ThumbnailPath == value) return;
                _ThumbnailPath = value;
                OnPropertyChanged(nameof(ThumbnailPath));
            }
        }
        public byte[] ItemImageBinary
        {
            get => _ItemImageBinary;
            set
            {
                // For arrays, == compares references, so a new array with identical bytes still
                // raises a notification, while changing bytes inside the current array raises
                // none.
                if (_ItemImageBinary == value) return;
                _ItemImageBinary = value;
                OnPropertyChanged(nameof(ItemImageBinary));
            }
        }
        public string ImageBase64
        {
            get => _ImageBase64;
            set
            {
                if (_ImageBase64 == value) return;
                _ImageBase64 = value;
                OnPropertyChanged(nameof(ImageBase64));
            }
        }
        public int PictureId
        {
            get => _PictureId;
            set
            {
                if (_PictureId == value) return;
                _PictureId = value;
                OnPropertyChanged(nameof(PictureId));
            }
        }
        public string Comments
        {
            get => _Comments;
            set
            {
                if (_Comments == value) return;
                _Comments = value;
                OnPropertyChanged(nameof(Comments));
            }
        }

        public bool IsSketch
        {
            get => _IsSketch;
            set
            {
                if (_IsSketch == value) return;
                _IsSketch = value;
                OnPropertyChanged(nameof(IsSketch));
            }
        }

        /// <summary>
        /// A null value means no image has been loaded yet, or the last attempt returned null; in
        /// both cases the getter tries again on the next read.
        /// </summary>
        private BitmapImage _bitmapImage;
        [JsonIgnore]
        public BitmapImage BitmapImage
        {
            get
            {
                try
                {
                    if (_bitmapImage != null) return _bitmapImage;
                    // A null or empty path returns null without caching anything, so the image
                    // loads once a path is set.
                    if (string.IsNullOrEmpty(PicturePath)) return null;

                    BitmapImage bitmap = new BitmapImage();
                    if (PicturePath.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    {
                        bitmap.BeginInit();
                        bitmap.UriSource = new Uri(PicturePath, UriKind.Absolute);
                        // OnLoad makes the decoder read all of the image data when loading ends
                        // instead of reading it later on demand.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                        // A bitmap that is still downloading cannot be frozen yet, so it is cached
                        // unfrozen; a frozen bitmap is read-only and can be used from other
                        // threads.
                        if (!bitmap.IsDownloading) bitmap.Freeze();
                    }
                    else if (File.Exists(PicturePath))
                    {
                        bitmap.BeginInit();
                        // An absolute URI needs a rooted path, so a relative path that File.Exists
                        // finds under the current directory makes this throw, and the catch
                        // returns null.
                        bitmap.UriSource = new Uri(PicturePath, UriKind.Absolute);
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                        bitmap.Freeze();
                    }
                    else
                    {
                        // Nothing is cached for a missing file, so a file created later is picked
                        // up on the next read.
                        return null;
                    }

                    _bitmapImage = bitmap;
                    return _bitmapImage;
                }
                catch
                {
                    // Any failure while building the image returns null instead of throwing, so a
                    // bad path shows no image and the load is retried on each read.
                    return null;
                }
            }
            set
            {
                // An image assigned here is returned by the getter regardless of PicturePath,
                // until PicturePath changes and clears it.
                if (_bitmapImage == value) return;
                _bitmapImage = value;
                OnPropertyChanged(nameof(BitmapImage));
            }
        }
    }
}
