/*
 * Moves pixel data between image-processor frames and System.Drawing bitmaps. Going out,
 * CreateDBitmap picks a format a Bitmap can hold through GetNearestFormat and GetDBitmapFormat,
 * converts a clone of the frame when the format differs, and copies the pixels into the locked
 * bitmap memory. Coming in, CreateFrame builds a new frame from a bitmap's locked pixels.
 * CopyContentAndDisposeBitmap runs a "convert" job that writes a bitmap's pixels into an existing
 * frame in that frame's format, then disposes the bitmap. GetPixelFormat and GetFormatString
 * translate format values for these paths.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Interop;
using PixelFormat = LORRONIX.ImageProcessor2.Interop.PixelFormat;
namespace IP2ViewModel
{
    class HDX4Utils
    {
        /// <summary>
        /// Maps a frame format onto one of the two formats a Bitmap can take directly: opaque
        /// formats become BGR24, alpha formats become BGRA32. Anything else, such as BW1, is
        /// returned unchanged, and GetDBitmapFormat will then throw for it.
        /// </summary>
        public static PixelFormat GetNearestFormat(PixelFormat format)
        {
            switch (format)
            {
                case PixelFormat.BW8:
                case PixelFormat.BW16:
                case PixelFormat.BGR48:
                case PixelFormat.RGB24:
                case PixelFormat.RGB48:
                    return PixelFormat.BGR24;
                case PixelFormat.BGRA64:
                case PixelFormat.ARGB32:
                case PixelFormat.ARGB64:
                case PixelFormat.RGBA32:
                case PixelFormat.RGBA64:
                    return PixelFormat.BGRA32;
                default:
                    return format;
            }
        }
        /// <summary>
        /// Only BGR24 and BGRA32 have a Bitmap counterpart here, and every other format throws, so
        /// pass the result of GetNearestFormat. Format24bppRgb keeps its bytes in blue, green, red
        /// order in memory, which matches BGR24.
        /// </summary>
        public static System.Drawing.Imaging.PixelFormat GetDBitmapFormat(PixelFormat format)
        {
            switch (format)
            {
                case PixelFormat.BGR24:
                    return System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                case PixelFormat.BGRA32:
                    return System.Drawing.Imaging.PixelFormat.Format32bppArgb;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Maps in the other direction, for bitmaps being read. Any unlisted bitmap format gives
        /// Unknown instead of throwing, and callers pass that value on to the image processor.
        /// </summary>
        public static PixelFormat GetPixelFormat(System.Drawing.Imaging.PixelFormat bmp_format)
        {
            switch (bmp_format)
            {
                case System.Drawing.Imaging.PixelFormat.Format48bppRgb:
                    return PixelFormat.BGR48;
                case System.Drawing.Imaging.PixelFormat.Format64bppArgb:
                    return PixelFormat.BGRA64;
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    return PixelFormat.BGR24;
                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    return PixelFormat.BGRA32;
                default:
                    return PixelFormat.Unknown;
            }
        }
        /// <summary>
        /// Example: an RGB48 frame maps to BGR24 and Format24bppRgb. Because that differs from the
        /// frame's own format, a converted clone is copied out and TheFrame itself is left as it
        /// was.
        /// </summary>
        public static Bitmap CreateDBitmap(IImageFrame TheFrame)
        {
            uint OrigWidth, OrigHeight, Orig_DPI;
            PixelFormat OrigPixelFormat;
            TheFrame.GetMetrics(out OrigWidth, out OrigHeight, out Orig_DPI, out OrigPixelFormat);
            PixelFormat NearestPixelFormat = GetNearestFormat(OrigPixelFormat);
            System.Drawing.Imaging.PixelFormat BitmapPixelFormat = GetDBitmapFormat(NearestPixelFormat);
            IImageFrame PreparedFrame = TheFrame;
            if (NearestPixelFormat != OrigPixelFormat)
            {
                // The clone keeps the caller's frame in its original format, because
                // ConvertFormatTo changes the frame it is called on.
                PreparedFrame = TheFrame.Clone(null);
                ((IFrameInternals)PreparedFrame).ConvertFormatTo(NearestPixelFormat, null);
            }
            // Bitmap(width, height) creates a 32bpp ARGB bitmap. Calling LockBits with
            // BitmapPixelFormat gives a buffer in the requested layout, and GDI+ converts it into
            // the bitmap when it is unlocked.
            Bitmap TheBitmap = new Bitmap((int)OrigWidth, (int)OrigHeight);
            System.Drawing.Imaging.BitmapData LockedData = TheBitmap.LockBits(new Rectangle(0, 0, (int)OrigWidth, (int)OrigHeight), ImageLockMode.WriteOnly, BitmapPixelFormat);
            try
            {
                // The size covers the whole locked region, stride times height. The stride is
                // passed so each row lands at the bitmap's row pitch, which can include padding
                // bytes.
                PreparedFrame.CopyToBuffer(LockedData.Scan0, (UIntPtr)(ulong)(LockedData.Stride * LockedData.Height), (uint)LockedData.Stride, null);
            }
            finally
            {
                // Unlocking in finally keeps the bitmap usable even if the copy throws.
                TheBitmap.UnlockBits(LockedData);
            }
            // Only the clone made here is released, and the caller keeps ownership of TheFrame.
            // The IsComObject check skips the release when the frame is not a COM object.
            if (PreparedFrame != TheFrame && Marshal.IsComObject(PreparedFrame))
                Marshal.ReleaseComObject(PreparedFrame);
            return TheBitmap;
        }
        /// <summary>
        /// The frame is given the bitmap's own format, which is Unknown for formats GetPixelFormat
        /// does not map. The pixels stay locked until CreateImageFrameFromBuffer returns.
        /// </summary>
        public static IImageFrame CreateFrame(IHDX4ImageProcessor2 ImageProcessor, Bitmap TheBitmap)
        {
            var hd_format = GetPixelFormat(TheBitmap.PixelFormat);
            var data = TheBitmap.LockBits(new Rectangle(0, 0, TheBitmap.Width, TheBitmap.Height), ImageLockMode.ReadOnly, TheBitmap.PixelFormat);
            try
            {
                // Stride and height are multiplied as ulong so the buffer size cannot overflow int
                // for large images.
                return ImageProcessor.CreateImageFrameFromBuffer((UIntPtr) ((ulong) data.Stride * (ulong) data.Height), data.Scan0,
                    (uint) data.Stride, (uint) data.Width, (uint) data.Height, hd_format);
            }    
            finally
            {
                TheBitmap.UnlockBits(data);
            }
        }

        /// <summary>
        /// Gives the lowercase names used as the "To" attribute of the convert transform in
        /// CopyContentAndDisposeBitmap. Unknown and any unlisted format throw.
        /// </summary>
        public static string GetFormatString(PixelFormat lorronix_format)
        {
            switch (lorronix_format)
            {
                case PixelFormat.BW8: return "bw8";
                case PixelFormat.BW16: return "bw16";
                case PixelFormat.BGR24: return "bgr24";
                case PixelFormat.BGR48: return "bgr48";
                case PixelFormat.RGB24: return "rgb24";
                case PixelFormat.RGB48: return "rgb48";
                case PixelFormat.BGRA32: return "bgra32";
                case PixelFormat.BGRA64: return "bgra64";
                case PixelFormat.RGBA32: return "rgba32";
                case PixelFormat.RGBA64: return "rgba64";
                case PixelFormat.ARGB32: return "argb32";
                case PixelFormat.ARGB64: return "argb64";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Takes ownership of Src. Whether the copy succeeds or throws, the bitmap is disposed and
        /// the caller's variable is set to null through ref. Only Dst's pixel format is used, as
        /// the conversion target.
        /// </summary>
        public static void CopyContentAndDisposeBitmap(IHDX4ImageProcessor2 ImageProcessor, ref Bitmap Src,
            IImageFrame Dst)
        {
            try
            {
                Dst.GetMetrics(out uint DWidth, out uint DHeight, out uint DDPI, out PixelFormat DFormat);

                var sPixelFormat = GetPixelFormat(Src.PixelFormat);

                var data = Src.LockBits(new Rectangle(0, 0, Src.Width, Src.Height), ImageLockMode.ReadOnly, Src.PixelFormat);
                try
                {
                    // The input view reads straight from the locked bitmap memory, so the job must
                    // run before the inner finally unlocks it.
                    var views = ImageProcessor.CreateFrameInputView(data.Scan0, (uint) data.Width, (uint) data.Height, sPixelFormat, (uint) data.Stride);
                    IJobComposer job = ImageProcessor.CreateJobComposer();
                    IAttributeComposer convert = job.AddTransform("convert", null);
                    convert.SetAttribute("To", GetFormatString(DFormat));
                    convert.Commit();

                    IFrameJob prepared_job = job.Commit();
                    // The job writes its result into Dst. The inner finally unlocks the bitmap
                    // before the outer finally disposes it, which is the order GDI+ needs.
                    prepared_job.ExecuteClone(views, null, Dst, null, new sync_handler());
                }
                finally
                {
                    Src.UnlockBits(data);
                }
            }
            finally
            {
                Src.Dispose();
                Src = null;
            }
        }
        /// <summary>
        /// Callback handler for the convert job. It limits the job to one thread, asks for
        /// callbacks every 200 units and returns true for every progress and warning report.
        /// </summary>
        class sync_handler : ICallbackHandler
        {
            public bool HandleProgress(float estimate_percent)
            {
                return true;
            }

            public void GetTraits(out uint MaxThreadCount, out uint CallbackInterval)
            {
                MaxThreadCount = 1;
                CallbackInterval = 200;
            }

            public bool HandleWarning(string warning_message, ResultCode warning_code, IParamsContainer additional_info)
            {
                return true;
            }
        }
    }
}
