using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Media.Imaging;
using Ralbevel.ApplicationUtils;
using Ralbevel.Localization;
using LORRONIX.ImageProcessor2.Interop;
using IP2BaseViewModel = PhotoBoost.ObservableObject;

namespace IP2ViewModel
{
    /// <summary>
    /// One photo in the batch list; every setter raises change notification so WPF bindings follow
    /// it, and the Meta* values are filled from MetaData.
    /// </summary>
    internal class IP2ImageViewModel : IP2BaseViewModel
    {
        private bool _isChecked;
        private Uri _file;
        private string _fileName;
        /// <summary>
        /// A public field rather than a property, so changing it raises no change notification.
        /// </summary>
        public bool KeepOutputSubdirectorys = false;
        private string _relativeFolderPath;
        private string _fileNameWithoutExtension;
        private ImageFileFormat _fileFormat;
        private PixelFormat _pixelFormat;
        private IImageMetadata _previewMetaData;
        private IImageMetadata _globalMetaData;
        private IImageMetadata _metaData;
        private object _metaWidth;
        private object _metaHeight;
        private object _metaBitDepth;
        private object _metaSize;
        private object _metaCaptured;
        private object _metaCamera;
        private object _metaGeoLatitude;
        private object _metaGeoLongitude;
        private IImageFrame _frame;
        private IImageFrame _tmpPreviewFrame;
        private IImageFrame _previewFrame;
        private WriteableBitmap _bitmap;
        private WriteableBitmap _previewBitmap;
        private WriteableBitmap _thumbnail;
        /// <summary>
        /// A new photo starts selected for the batch, with format and pixel layout unknown until
        /// they are read.
        /// </summary>
        public IP2ImageViewModel()
        {
            IsChecked = true;
            FileFormat = ImageFileFormat.Unknown;
            PixelFormat = PixelFormat.Unknown;
        }
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
        public Uri File
        {
            get
            {
                return _file;
            }
            set
            {
                _file = value;
                OnPropertyChanged("File");
            }
        }
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }
        public string RelativeFolderPath
        {
            get
            {
                return _relativeFolderPath;
            }
            set
            {
                _relativeFolderPath = value;
                OnPropertyChanged("RelativeFolderPath");
            }
        }
        public string FileNameWithoutExtension
        {
            get
            {
                return _fileNameWithoutExtension;
            }
            set
            {
                _fileNameWithoutExtension = value;
                OnPropertyChanged("FileNameWithoutExtension");
            }
        }
        public ImageFileFormat FileFormat
        {
            get
            {
                return _fileFormat;
            }
            set
            {
                _fileFormat = value;
                OnPropertyChanged("FileFormat");
                // Both string forms are derived from FileFormat and have no setter, so bindings
                // only refresh when they are raised here.
                OnPropertyChanged("FileFormatString");
                OnPropertyChanged("FileFormatLowerCaseString");
            }
        }
        public string FileFormatString
        {
            get
            {
                return FileFormat.ToString();
            }
        }
        public string FileFormatLowerCaseString
        {
            get
            {
                // Enum names become display text, e.g. a member named Tiff_Raw would read "tiff
                // raw"; ToLower uses the current culture.
                return FileFormat.ToString().ToLower().Replace("_", " ");
            }
        }
        public PixelFormat PixelFormat
        {
            get
            {
                return _pixelFormat;
            }
            set
            {
                _pixelFormat = value;
                OnPropertyChanged("PixelFormat");
            }
        }
        public IImageMetadata PreviewMetaData
        {
            get
            {
                return _previewMetaData;
            }
            set
            {
                _previewMetaData = value;
                OnPropertyChanged("PreviewMetaData");
            }
        }
        public IImageMetadata GlobalMetaData
        {
            get
            {
                return _globalMetaData;
            }
            set
            {
                _globalMetaData = value;
                OnPropertyChanged("GlobalMetaData");
            }
        }
        public IImageMetadata MetaData
        {
            get
            {
                return _metaData;
            }
            set
            {
                _metaData = value;
                // Assigning null clears nothing: the Meta* values from an earlier assignment stay
                // as they were, and only the MetaData change is raised.
                if (_metaData != null)
                {
                    IP2MetaDataVisitor visitor = new IP2MetaDataVisitor();
                    _metaData.GetAllData(visitor);
                    // File must already be set before MetaData is assigned: its LocalPath gives
                    // the file size in bytes, so a null File or a non-file Uri throws here, and a
                    // missing file throws from Length.
                    FileInfo fi = new FileInfo(File.LocalPath);
                    this.MetaSize = fi.Length;
                    // Each key is copied only when present, so a photo lacking a date, camera, GPS
                    // or size entry keeps whatever value that property already held rather than
                    // going back to null.
                    if (visitor.metaData.ContainsKey("System.Photo.DateTaken"))
                    {
                        this.MetaCaptured = visitor.metaData["System.Photo.DateTaken"];
                    }
                    if (visitor.metaData.ContainsKey("System.Photo.CameraModel"))
                    {
                        this.MetaCamera = visitor.metaData["System.Photo.CameraModel"];
                    }
                    if (visitor.metaData.ContainsKey("System.GPS.Latitude"))
                    {
                        this.MetaGeoLatitude = visitor.metaData["System.GPS.Latitude"];
                    }
                    if (visitor.metaData.ContainsKey("System.GPS.Longitude"))
                    {
                        this.MetaGeoLongitude = visitor.metaData["System.GPS.Longitude"];
                    }
                    if (visitor.metaData.ContainsKey("System.Image.HorizontalSize"))
                    {
                        this.MetaWidth = visitor.metaData["System.Image.HorizontalSize"];
                    }
                    if (visitor.metaData.ContainsKey("System.Image.VerticalSize"))
                    {
                        this.MetaHeight = visitor.metaData["System.Image.VerticalSize"];
                    }
                }
                OnPropertyChanged("MetaData");
            }
        }
        public object MetaWidth
        {
            get
            {
                return _metaWidth;
            }
            set
            {
                _metaWidth = value;
                OnPropertyChanged("MetaWidth");
                // MetaResolutionString is computed from both dimensions, so it is raised again
                // whenever either one changes.
                OnPropertyChanged("MetaResolutionString"); 
            }
        }
        public object MetaHeight
        {
            get
            {
                return _metaHeight;
            }
            set
            {
                _metaHeight = value;
                OnPropertyChanged("MetaHeight");
                // Raised again here for the same reason as in MetaWidth.
                OnPropertyChanged("MetaResolutionString");
            }
        }
        public string MetaResolutionString
        {
            get
            {
                // Both sides are needed; with only one known the resolution shows as null rather
                // than a half string such as "4000 x ".
                if (MetaWidth != null && MetaHeight != null)
                {
                    try
                    {
                        // Uses each value's own ToString, so a width of 4000 and a height of 3000
                        // read as "4000 x 3000".
                        return MetaWidth.ToString() + " x " + MetaHeight.ToString();
                    }
                    catch { }
                }
                return null;
            }
        }

        public object MetaBitDepth
        {
            get
            {
                return _metaBitDepth;
            }
            set
            {
                _metaBitDepth = value;
                OnPropertyChanged("MetaBitDepth");
            }
        }

        public object MetaSize
        {
            get
            {
                return _metaSize;
            }
            set
            {
                _metaSize = value;
                OnPropertyChanged("MetaSize");
            }
        }
        public object MetaCaptured
        {
            get
            {
                return _metaCaptured;
            }
            set
            {
                _metaCaptured = value;
                OnPropertyChanged("MetaCaptured");
                // MetaCapturedString has no field of its own and is rebuilt from MetaCaptured on
                // each read.
                OnPropertyChanged("MetaCapturedString");
            }
        }
        /// <summary>
        /// Returns null when no date is known or the value is not a date, so the binding shows
        /// nothing.
        /// </summary>
        public string MetaCapturedString
        {
            get
            {
                if (MetaCaptured != null)
                {
                    try
                    {
                        // The cast throws for any value that is not a boxed DateTime (for example
                        // a string date), and the outer catch then turns that into null instead of
                        // text.
                        DateTime dt = (DateTime)MetaCaptured;
                        try
                        {
                            // The date is shown in the culture of the language the user chose in
                            // the app, not the Windows culture; if that tag cannot build a
                            // CultureInfo, a warning is traced and a fixed day.month.year form is
                            // used.
                            return dt.ToString(new CultureInfo(TranslationManager.Instance.CurrentLanguage.IetfLanguageTag));
                        }
                        catch (Exception ex)
                        {
                            AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Warning, 0, ex.Message);
                            return dt.ToString("dd.MM.yyyy");
                        }
                    }
                    catch { }
                }
                return null;
            }
        }
        public object MetaCamera
        {
            get
            {
                return _metaCamera;
            }
            set
            {
                _metaCamera = value;
                OnPropertyChanged("MetaCamera");
                // MetaCameraString is derived from MetaCamera, so it is raised alongside it.
                OnPropertyChanged("MetaCameraString");
            }
        }
        /// <summary>
        /// Null when no camera model was read.
        /// </summary>
        public string MetaCameraString
        {
            get
            {
                if (MetaCamera != null)
                {
                    try
                    {
                        return MetaCamera.ToString();
                    }
                    catch { }
                }
                return null;
            }
        }
        public object MetaGeoLatitude
        {
            get
            {
                return _metaGeoLatitude;
            }
            set
            {
                _metaGeoLatitude = value;
                OnPropertyChanged("MetaGeoLatitude");
            }
        }
        public object MetaGeoLongitude
        {
            get
            {
                return _metaGeoLongitude;
            }
            set
            {
                _metaGeoLongitude = value;
                OnPropertyChanged("MetaGeoLongitude");
            }
        }
        public IImageFrame Frame
        {
            get
            {
                return _frame;
            }
            set
            {
                _frame = value;
                OnPropertyChanged("Frame");
            }
        }
        public IImageFrame TmpPreviewFrame
        {
            get
            {
                return _tmpPreviewFrame;
            }
            set
            {
                _tmpPreviewFrame = value;
                OnPropertyChanged("TmpPreviewFrame");
            }
        }
        public IImageFrame PreviewFrame
        {
            get
            {
                return _previewFrame;
            }
            set
            {
                _previewFrame = value;
                OnPropertyChanged("PreviewFrame");
            }
        }
        public WriteableBitmap Bitmap
        {
            get
            {
                return _bitmap;
            }
            set
            {
                _bitmap = value;
                OnPropertyChanged("Bitmap");
            }
        }
        public WriteableBitmap PreviewBitmap
        {
            get
            {
                return _previewBitmap;
            }
            set
            {
                _previewBitmap = value;
                OnPropertyChanged("PreviewBitmap");
            }
        }
        public WriteableBitmap Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }
    }
}
