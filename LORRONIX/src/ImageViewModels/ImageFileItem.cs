/*
 * Holds the state of one image file for a bound view: its location and names, format and pixel
 * format, metadata objects, decoded frames and WPF bitmaps. Every setter stores its value and
 * raises a change notification through the base class, using a name taken from the PropertyName
 * enum; setters whose value feeds a derived string property also raise that string's notification.
 * Assigning MetaData is the one setter that does real work: it collects all metadata entries,
 * reads the file size from disk and copies capture time, camera, coordinates and dimensions into
 * the Meta* properties. The read-only *String properties turn those loosely typed values into
 * display text and return null instead of throwing. File must be set before MetaData, because the
 * size lookup reads File.LocalPath.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Media.Imaging;
using Ralbevel.ApplicationUtils;
using Ralbevel.Localization;
using LORRONIX.ImageProcessor2.Interop;

namespace ImageViewModels
{
    
	/// <summary>
	/// Backing fields are declared as object and cast back in each getter, so every getter returns
	/// whatever its typed setter last stored, or null or the type's default before the first
	/// assignment.
	/// </summary>
	class ImageFileItem : BaseViewModel
    {    	
        private bool isChecked;
        private object file;
        private object fileName;
        /// <summary>
        /// Unlike IsChecked, this is a plain field with no change notification, so a bound view is
        /// not told when it changes.
        /// </summary>
        public bool IsMarked;

        private object relativeFolderPath;
        private object fileNameWithoutExtension;
        private ImageFileFormat fileFormat;
        private PixelFormat pixelFormat;
        private object previewMetaData;
        private object globalMetaData;
        private object metaData;
        private object metaWidth;
        private object metaHeight;
        private object metaBitDepth;
        private object metaSize;
        private object metaCaptured;
        private object metaCamera;
        private object metaGeoLatitude;
        private object metaGeoLongitude;
        private object frame;
        private object tmpPreviewFrame;
        private object previewFrame;
        private object bitmap;
        private object previewBitmap;
        private object thumbnail;
        
        public bool IsChecked
        {
            // NoInlining keeps each accessor a separate call for the JIT; the same attribute
            // appears on every accessor in this class and changes no behaviour beyond that.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return isChecked;
            }

            // The notification is raised even when the new value equals the old one, as in every
            // setter here, so listeners may see repeated events for an unchanged value.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                isChecked = value;
                OnPropertyChanged(PropertyName.IsChecked.ToString());
            }
        }
        public Uri File
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	// The cast cannot fail for values that came through the setter, since it only
            	// accepts a Uri; an unset item returns null.
            	return (Uri)file;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                file = value;
                OnPropertyChanged(PropertyName.File.ToString());
            }
        }

        public string FileName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return (string)fileName;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                fileName = value;
                OnPropertyChanged(PropertyName.FileName.ToString());
            }
        }

        public string RelativeFolderPath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return (string)relativeFolderPath;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                relativeFolderPath = value;
                OnPropertyChanged(PropertyName.RelativeFolderPath.ToString());
            }
        }

        public string FileNameWithoutExtension
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return (string)fileNameWithoutExtension;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                fileNameWithoutExtension = value;
                OnPropertyChanged(PropertyName.FileNameWithoutExtension.ToString());
            }
        }

        public ImageFileFormat FileFormat
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return fileFormat;
            }

            // Three notifications are raised because FileFormatString and
            // FileFormatLowerCaseString are computed from FileFormat and have no setters of their
            // own.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                fileFormat = value;
                OnPropertyChanged(PropertyName.FileFormat.ToString());
                OnPropertyChanged(PropertyName.FileFormatString.ToString());
                OnPropertyChanged(PropertyName.FileFormatLowerCaseString.ToString());
            }
        }

        public string FileFormatString
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return FileFormat.ToString();
            }
        }
        
        public string FileFormatLowerCaseString
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	// Lowercases the enum value's text with the current culture and strips any hyphen,
            	// so a member named Png would yield png.
            	return FileFormat.ToString().ToLower().Replace("-", "");
            }
        }

        public PixelFormat PixelFormat
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return pixelFormat;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                pixelFormat = value;
                OnPropertyChanged(PropertyName.PixelFormat.ToString());
            }
        }
        
        /// <summary>
        /// Preview, global and main metadata are held separately; only MetaData is unpacked into
        /// the Meta* properties.
        /// </summary>
        public IImageMetadata PreviewMetaData
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return (IImageMetadata)previewMetaData;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                previewMetaData = value;
                OnPropertyChanged(PropertyName.PreviewMetaData.ToString());
            }
        }
        
        public IImageMetadata GlobalMetaData
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return (IImageMetadata)globalMetaData;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                globalMetaData = value;
                OnPropertyChanged(PropertyName.GlobalMetaData.ToString());
            }
        }

        public IImageMetadata MetaData
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return (IImageMetadata)metaData;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                // The raw value is stored before anything is extracted, so MetaData returns the
                // new object even if a later step in this setter throws.
                metaData = value;

                // Assigning null skips extraction entirely, so the Meta* values from the previous
                // metadata stay in place rather than being cleared.
                if (metaData != null)
                {
                    // GetAllData fills the collector, whose Metadata map is then searched by key
                    // names taken from PropertyName.
                    var metadata = new MetadataCollector();
                    value.GetAllData(metadata);

                    // Needs File to be set to a URI with a local path; FileInfo.Length throws if
                    // the file no longer exists, which aborts the setter before any Meta* value or
                    // the MetaData notification is updated.
                    var fileInfo = new FileInfo(File.LocalPath);
                    // The size in bytes is stored as a boxed long, and its setter raises the
                    // MetaSize notification.
                    MetaSize = fileInfo.Length;

                    // Each key is copied only when present; a missing key leaves that Meta*
                    // property holding its earlier value, so an item reassigned with sparser
                    // metadata can show stale details.
                    if (metadata.Metadata.ContainsKey(PropertyName.Captured.ToString()))
                    {
                        // The value is stored as the collector returned it, so MetaCapturedString
                        // must check later that it is really a DateTime.
                        MetaCaptured = metadata.Metadata[PropertyName.Captured.ToString()];
                    }
                    if (metadata.Metadata.ContainsKey(PropertyName.Camera.ToString()))
                    {
                        MetaCamera = metadata.Metadata[PropertyName.Camera.ToString()];
                    }
                    if (metadata.Metadata.ContainsKey(PropertyName.Latitude.ToString()))
                    {
                        MetaGeoLatitude = metadata.Metadata[PropertyName.Latitude.ToString()];
                    }
                    if (metadata.Metadata.ContainsKey(PropertyName.Longitude.ToString()))
                    {
                        MetaGeoLongitude = metadata.Metadata[PropertyName.Longitude.ToString()];
                    }
                    // Width and Height each raise MetaResolutionString as well, so setting both
                    // here sends that notification twice.
                    if (metadata.Metadata.ContainsKey(PropertyName.Width.ToString()))
                    {
                        MetaWidth = metadata.Metadata[PropertyName.Width.ToString()];
                    }
                    if (metadata.Metadata.ContainsKey(PropertyName.Height.ToString()))
                    {
                        MetaHeight = metadata.Metadata[PropertyName.Height.ToString()];
                    }
                }

                // Raised last, after every Meta* setter above has sent its own notifications.
                OnPropertyChanged(PropertyName.MetaData.ToString());
            }
        }

        
        /// <summary>
        /// Typed as object because the value comes straight from the metadata map;
        /// MetaResolutionString only concatenates it and never converts it to a number.
        /// </summary>
        public object MetaWidth
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return metaWidth;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                // MetaResolutionString depends on both dimensions, so either dimension's setter
                // must announce it.
                metaWidth = value;
                OnPropertyChanged(PropertyName.MetaWidth.ToString());
                OnPropertyChanged(PropertyName.MetaResolutionString.ToString());
            }
        }
        
        public object MetaHeight
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return metaHeight;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                metaHeight = value;
                OnPropertyChanged(PropertyName.MetaHeight.ToString());
                OnPropertyChanged(PropertyName.MetaResolutionString.ToString());
            }
        }
        
        public string MetaResolutionString
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
                // Returns null until both dimensions are known, so a half-filled resolution is
                // never shown.
                if (MetaWidth == null || MetaHeight == null)
                {
                	return null;
                }

                try
                {
                    // Each value is converted with its own ToString, so a width of 6000 and a
                    // height of 4000 give "6000 x 4000".
                    return MetaWidth + @" x " + MetaHeight;
                }
                catch
                {
                    // A ToString that throws results in null instead of an exception escaping the
                    // binding.
                    return null;
                }
            }
        }
        
        /// <summary>
        /// Nothing in this class assigns this property; it only changes when set from outside.
        /// </summary>
        public object MetaBitDepth
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return metaBitDepth;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                metaBitDepth = value;
                OnPropertyChanged(PropertyName.MetaBitDepth.ToString());
            }
        }
        
        /// <summary>
        /// Filled by the MetaData setter from FileInfo.Length rather than from the metadata itself.
        /// </summary>
        public object MetaSize
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return metaSize;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                metaSize = value;
                OnPropertyChanged(PropertyName.MetaSize.ToString());
            }
        }

        public object MetaCaptured
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return metaCaptured;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                // Raises MetaCapturedString too, since that text is derived from this value.
                metaCaptured = value;
                OnPropertyChanged(PropertyName.MetaCaptured.ToString());
                OnPropertyChanged(PropertyName.MetaCapturedString.ToString());
            }
        }

        public string MetaCapturedString
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
                if (MetaCaptured != null)
                {
                    try
                    {
                        // If the stored value is not a DateTime, this unboxing cast throws and the
                        // empty outer catch turns the result into null.
                        var metaCaptured = (DateTime)MetaCaptured;
                        try
                        {
                            // Formats with the culture named by the current UI language's IETF
                            // tag, so the date and time follow the language chosen in the app.
                            return metaCaptured.ToString(new CultureInfo(TranslationManager.Instance.CurrentLanguage.IetfLanguageTag));
                        }
                        catch (Exception ex)
                        {
                            // Reached when the culture cannot be built from the tag or formatting
                            // with it fails; the problem is traced as a warning and the value
                            // falls back to a fixed year-month-day, 24-hour-time pattern.
                            AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Warning, 0, ex.Message);
                            // Any exception thrown in this fallback is caught by the outer empty
                            // catch, which results in null.
                            return metaCaptured.ToString(@"yyyy-MM-dd HH:mm:ss");
                        }
                    }
                    catch
                    {
                    }
                }
                // Reached when nothing was captured or every conversion above failed; the view
                // then shows nothing.
                return null;
            }
        }

        public object MetaCamera
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return metaCamera;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                // Raises MetaCameraString as well, because that string is computed from this
                // value.
                metaCamera = value;
                OnPropertyChanged(PropertyName.MetaCamera.ToString());
                OnPropertyChanged(PropertyName.MetaCameraString.ToString());
            }
        }
        
        public string MetaCameraString
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
                // A null camera value returns null directly; a non-null one is converted with
                // ToString, and a throwing ToString also results in null.
                if (MetaCamera != null)
                {
                    try
                    {
                        return MetaCamera.ToString();
                    }
                    catch
                    {
                    }
                }
                return null;
            }
        }

        public object MetaGeoLatitude
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return metaGeoLatitude;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                // The coordinates are stored exactly as the metadata map returned them, with no
                // conversion and no derived string property.
                metaGeoLatitude = value;
                OnPropertyChanged(PropertyName.MetaGeoLatitude.ToString());
            }
        }

        public object MetaGeoLongitude
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return metaGeoLongitude;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                metaGeoLongitude = value;
                OnPropertyChanged(PropertyName.MetaGeoLongitude.ToString());
            }
        }
        
        /// <summary>
        /// Frame, TmpPreviewFrame and PreviewFrame are independent slots; setting one neither
        /// clears nor changes another.
        /// </summary>
        public IImageFrame Frame
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return (IImageFrame)frame;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                frame = value;
                OnPropertyChanged(PropertyName.Frame.ToString());
            }
        }

        public IImageFrame TmpPreviewFrame
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return (IImageFrame)tmpPreviewFrame;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                tmpPreviewFrame = value;
                OnPropertyChanged(PropertyName.TmpPreviewFrame.ToString());
            }
        }
        
        public IImageFrame PreviewFrame
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return (IImageFrame)previewFrame;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                previewFrame = value;
                OnPropertyChanged(PropertyName.PreviewFrame.ToString());
            }
        }
        
        /// <summary>
        /// Bitmap, PreviewBitmap and Thumbnail are stored as assigned and only announced; this
        /// class does not create, copy or release them.
        /// </summary>
        public WriteableBitmap Bitmap
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return (WriteableBitmap)bitmap;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                bitmap = value;
                OnPropertyChanged(PropertyName.Bitmap.ToString());
            }
        }

        public WriteableBitmap PreviewBitmap
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return (WriteableBitmap)previewBitmap;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                previewBitmap = value;
                OnPropertyChanged(PropertyName.PreviewBitmap.ToString());
            }
        }

        public WriteableBitmap Thumbnail
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
            {
            	return (WriteableBitmap)thumbnail;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
            {
                // Like every other setter here, it does not compare with the old value, so
                // assigning the same bitmap again still raises the notification.
                thumbnail = value;
                OnPropertyChanged(PropertyName.Thumbnail.ToString());
            }
        }
    }
}
