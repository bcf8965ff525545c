// STAND-IN for the native image engine (HDX4ImageProcessor): reading and writing image files
// with System.Drawing (GDI+). Reads what GDI+ reads (BMP, GIF, JPEG, PNG, TIFF, ICO; no camera
// raw) into BGR24 or, with transparency, BGRA32 frames. Writes BMP, GIF, JPEG (quality from
// "Encode.Quality"), PNG and TIFF, one frame a file (the program sends one; a second one gets a
// warning and is left out); GDI+ has no JPEG-XR encoder, so JPEG-XR is written as PNG. Metadata gives the resolution (Float64), the size (UInt32),
// and from EXIF the date taken, camera model and GPS position; only the resolution is written
// back. After a refused callback the engine stops and returns normally. Members that nothing in
// the program calls throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Encoding = System.Text.Encoding;
using LORRONIX.ImageProcessor2.Interop;
using PixelFormat = LORRONIX.ImageProcessor2.Interop.PixelFormat;
using GdiFormat = System.Drawing.Imaging.PixelFormat;

namespace ImageEngine
{
    public class Serializer : IImageSerializer
    {
        internal static COMException Failure(string message, Exception inner = null)
        {
            return new COMException(message + (inner != null ? " " + inner.Message : ""), unchecked((int)0x80004005));
        }

        static Image Decode(MemoryStream stream)
        {
            try { return Image.FromStream(stream); }
            catch (Exception e) when (e is ArgumentException || e is OutOfMemoryException || e is ExternalException)
            {
                throw Failure("The engine stand-in cannot read this image format.", e);
            }
        }

        static FrameDimension Dimension(Image image)
        {
            return image.FrameDimensionsList.Length > 0 ? new FrameDimension(image.FrameDimensionsList[0]) : FrameDimension.Page;
        }

        static bool HasAlpha(Image image)
        {
            return Image.IsAlphaPixelFormat(image.PixelFormat) || (image.Flags & (int)ImageFlags.HasAlpha) != 0;
        }

        static Frame ToFrame(Image image)
        {
            using (var bitmap = new Bitmap(image.Width, image.Height, GdiFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                }
                var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, GdiFormat.Format32bppArgb);
                try
                {
                    var frame = Frame.FromBuffer(data.Scan0, (ulong)data.Stride * (ulong)data.Height, (uint)data.Stride, (uint)data.Width, (uint)data.Height, PixelFormat.BGRA32);
                    return HasAlpha(image) ? frame : frame.ConvertedTo(PixelFormat.BGR24);
                }
                finally { bitmap.UnlockBits(data); }
            }
        }

        static Metadata ReadMetadata(Image image)
        {
            var metadata = new Metadata();
            metadata[Metadata.HorizontalResolution] = (double)image.HorizontalResolution;
            metadata[Metadata.VerticalResolution] = (double)image.VerticalResolution;
            metadata[Metadata.HorizontalSize] = (uint)image.Width;
            metadata[Metadata.VerticalSize] = (uint)image.Height;
            var items = image.PropertyItems.GroupBy(p => p.Id).ToDictionary(g => g.Key, g => g.First());
            PropertyItem item;
            DateTime taken;
            if (items.TryGetValue(0x9003, out item) && DateTime.TryParseExact(Ascii(item), "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out taken))
                metadata["System.Photo.DateTaken"] = taken;
            if (items.TryGetValue(0x0110, out item)) metadata["System.Photo.CameraModel"] = Ascii(item);
            metadata["System.GPS.Latitude"] = Degrees(items, 0x0001, 0x0002, "S");
            metadata["System.GPS.Longitude"] = Degrees(items, 0x0003, 0x0004, "W");
            return metadata;
        }

        static string Ascii(PropertyItem item)
        {
            return Encoding.ASCII.GetString(item.Value).TrimEnd('\0', ' ');
        }

        // degrees, minutes and seconds as three EXIF rationals; negative to the south or west
        static object Degrees(Dictionary<int, PropertyItem> items, int refId, int valueId, string negative)
        {
            PropertyItem value, reference;
            if (!items.TryGetValue(valueId, out value) || value.Value.Length < 24) return null;
            double result = 0;
            for (int i = 0; i < 3; ++i)
            {
                uint denominator = BitConverter.ToUInt32(value.Value, i * 8 + 4);
                if (denominator != 0) result += BitConverter.ToUInt32(value.Value, i * 8) / (double)denominator / Math.Pow(60, i);
            }
            if (items.TryGetValue(refId, out reference) && Ascii(reference) == negative) result = -result;
            return result;
        }

        static bool Progress(ICallbackHandler handler, float percent)
        {
            return handler == null || handler.HandleProgress(percent);
        }

        public void LoadFromStorage(IConstStorage Storage, ImageFileFormat Format, bool LoadMetadata, IImageReceiver Receiver, IParamsContainer AdditionalParams, ICallbackHandler Handler)
        {
            if (Handler != null) Handler.GetTraits(out _, out _);
            if (!Progress(Handler, 0)) return;
            using (var stream = new MemoryStream(ConstStorage.Of(Storage)))
            using (var image = Decode(stream))
            {
                var dimension = Dimension(image);
                uint count = (uint)image.GetFrameCount(dimension);
                Receiver.ReceiveGlobalInfo(count, LoadMetadata ? ReadMetadata(image) : new Metadata());
                for (uint i = 0; i < count; ++i)
                {
                    image.SelectActiveFrame(dimension, (int)i);
                    var metadata = LoadMetadata ? ReadMetadata(image) : new Metadata();
                    if (Receiver.ApproveFrame(i, (uint)image.Width, (uint)image.Height, HasAlpha(image) ? PixelFormat.BGRA32 : PixelFormat.BGR24, metadata, null))
                        Receiver.ReceiveFrame(i, ToFrame(image));
                    if (!Progress(Handler, 100f * (i + 1) / count)) return;
                }
            }
        }

        public IImageTransmitter SaveToStorage(IMutableStorage Storage, ImageFileFormat Format, IParamsContainer AdditionalParams, ICallbackHandler Handler)
        {
            return new Transmitter(MutableStorage.Of(Storage), Format, AdditionalParams == null ? null : AdditionalParams.GetValue("Encode.Quality"), Handler);
        }

        /// <summary>
        /// Fills Metadata (when given) and returns a thumbnail of the first frame that fits in
        /// MaxWidthHeight. With FastOnly a file that cannot be read gives null instead of an error.
        /// </summary>
        public IImageFrame ExtractThumbnailFromFile(string FilePath, IHDX4ImageProcessor2 ImageProcessor, IStorageManager StorageManager, IImageMetadata Metadata, ICallbackHandler Handler, uint MaxWidthHeight, bool FastOnly, IParamsContainer AdditionalParams = null)
        {
            if (Handler != null) Handler.GetTraits(out _, out _);
            if (!Progress(Handler, 0)) return null;
            var storage = StorageManager.OpenFileForReading(FilePath, uint.MaxValue, uint.MaxValue, null);
            try
            {
                using (var stream = new MemoryStream(ConstStorage.Of(storage)))
                {
                    Image image;
                    try { image = Decode(stream); }
                    catch (COMException) { if (FastOnly) return null; throw; }
                    using (image)
                    {
                        if (Metadata != null) ImageEngine.Metadata.Of(Metadata).CopyFrom(ReadMetadata(image));
                        if (!Progress(Handler, 50)) return null;
                        var thumbnail = Thumbnail(ToFrame(image), MaxWidthHeight, true);
                        Progress(Handler, 100);
                        return thumbnail;
                    }
                }
            }
            finally { storage.Close(); }
        }

        internal static Frame Thumbnail(Frame source, uint maxWidthHeight, bool highQuality)
        {
            double scale = Math.Min(1.0, (double)maxWidthHeight / Math.Max(source.Width, source.Height));
            uint width = (uint)Math.Max(1, Math.Round(source.Width * scale)), height = (uint)Math.Max(1, Math.Round(source.Height * scale));
            return width == source.Width && height == source.Height ? source.Copy() : Transform.Resample(source, width, height, !highQuality);
        }

        public void ListKnownMetadataKeys(out uint Count, out MetadataType[] TypeIds, out string[] KnownKeys)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>Keeps the frame and writes the file into the storage on Commit.</summary>
    public class Transmitter : IImageTransmitter
    {
        readonly MutableStorage storage;
        readonly ImageFileFormat format;
        readonly string quality;
        readonly ICallbackHandler handler;
        Frame frame;
        Metadata metadata;
        bool stopped;

        internal Transmitter(MutableStorage storage, ImageFileFormat format, string quality, ICallbackHandler handler)
        {
            if (format == ImageFileFormat.Unknown || format == ImageFileFormat.Icon || format == ImageFileFormat.Raw)
                throw Serializer.Failure("The engine stand-in cannot write " + format + " files.");
            this.storage = storage;
            this.format = format;
            this.quality = quality;
            this.handler = handler;
            if (handler != null) handler.GetTraits(out _, out _);
        }

        /// <summary>A refused warning stops the transmitter: Commit then writes nothing.</summary>
        public uint AddFrame(IImageMetadata KnownMetadata, IImageFrame Frame, IParamsContainer AdditionalInfo = null)
        {
            if (stopped) return 0;
            var added = ImageEngine.Frame.Of(Frame);
            if (frame != null)
            {
                if (handler != null && !handler.HandleWarning("warning: the engine stand-in writes the first frame only", ResultCode.ErrorUnclassified, null))
                    stopped = true;
                return 1;
            }
            if (format == ImageFileFormat.Jpeg && Pixels.HasAlpha(added.Format) && handler != null
                && !handler.HandleWarning("warning: alpha channel loss", ResultCode.WarningAlphaLoss, null))
            {
                stopped = true;
                return 0;
            }
            frame = added.Copy();
            metadata = ImageEngine.Metadata.Of(KnownMetadata);
            return 0;
        }

        static ImageCodecInfo Codec(ImageFormat format)
        {
            return ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == format.Guid);
        }

        static Bitmap ToBitmap(Frame frame, Metadata metadata, bool keepAlpha)
        {
            bool alpha = keepAlpha && Pixels.HasAlpha(frame.Format);
            var converted = frame.ConvertedTo(alpha ? PixelFormat.BGRA32 : PixelFormat.BGR24);
            var bitmap = new Bitmap((int)frame.Width, (int)frame.Height, alpha ? GdiFormat.Format32bppArgb : GdiFormat.Format24bppRgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            try { converted.CopyToBuffer(data.Scan0, (UIntPtr)((ulong)data.Stride * (ulong)data.Height), (uint)data.Stride); }
            finally { bitmap.UnlockBits(data); }
            if (metadata != null && metadata.Resolution(Metadata.HorizontalResolution) > 0 && metadata.Resolution(Metadata.VerticalResolution) > 0)
                bitmap.SetResolution((float)metadata.Resolution(Metadata.HorizontalResolution), (float)metadata.Resolution(Metadata.VerticalResolution));
            return bitmap;
        }

        public void Commit()
        {
            if (stopped) return;
            if (frame == null) throw Serializer.Failure("No frame was added to the image file.");
            ImageFormat gdi;
            switch (format)
            {
                case ImageFileFormat.Bmp: gdi = ImageFormat.Bmp; break;
                case ImageFileFormat.Gif: gdi = ImageFormat.Gif; break;
                case ImageFileFormat.Jpeg: gdi = ImageFormat.Jpeg; break;
                case ImageFileFormat.Tiff: gdi = ImageFormat.Tiff; break;
                default: gdi = ImageFormat.Png; break; // PNG, and JPEG-XR, which GDI+ cannot write
            }
            var output = new MemoryStream();
            using (var bitmap = ToBitmap(frame, metadata, format != ImageFileFormat.Jpeg && format != ImageFileFormat.Bmp))
            {
                if (format == ImageFileFormat.Jpeg)
                {
                    long percent = 90;
                    double q;
                    if (quality != null && double.TryParse(quality, NumberStyles.Float, CultureInfo.InvariantCulture, out q)) percent = (long)Math.Round(q * 100);
                    var parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(Encoder.Quality, percent);
                    bitmap.Save(output, Codec(gdi), parameters);
                }
                else bitmap.Save(output, gdi);
            }
            if (!Progress(100)) return;
            storage.Content.SetLength(0);
            output.WriteTo(storage.Content);
        }

        bool Progress(float percent)
        {
            return handler == null || handler.HandleProgress(percent);
        }
    }
}
