/*
 * Converts images between the imaging library's frames and System.Drawing bitmaps, and maps pixel
 * formats between the two. Going to a bitmap, the frame's format is narrowed to one of the two
 * layouts GDI+ can lock here. If that changes the format, a converted clone is copied into a
 * locked bitmap instead of the original frame. Going the other way, a bitmap is locked in its own
 * format and its buffer is handed to the processor. CopyBitmapToFrame instead runs a "convert" job
 * into an existing frame, named by that frame's format. It always disposes the caller's bitmap.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using LORRONIX.ImageProcessor2.Interop;
using MethodImplOptions = System.Runtime.CompilerServices.MethodImplOptions;
using MethodImplAttribute = System.Runtime.CompilerServices.MethodImplAttribute;

namespace PhotoBoost.Imaging
{
    class FrameBitmapConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PixelFormat ToSupportedFormat(PixelFormat e)
        {
            // Formats without alpha collapse to BGR24 and formats with alpha to BGRA32, so 16-bit
            // channels lose their extra bits. BGR24, BGRA32 and Unknown pass through unchanged.
            switch (e)
            {
                case PixelFormat.BW8:
                case PixelFormat.BW16:
                case PixelFormat.RGB24:
                case PixelFormat.BGR48:
                case PixelFormat.RGB48:
                    return PixelFormat.BGR24;
                case PixelFormat.BGRA64:
                case PixelFormat.ARGB32:
                case PixelFormat.ARGB64:
                case PixelFormat.RGBA32:
                case PixelFormat.RGBA64:
                    return PixelFormat.BGRA32;
                default:
                    return e;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Imaging.PixelFormat ToDrawingFormat(PixelFormat e)
        {
            // Only BGR24 and BGRA32 are accepted and anything else throws, so callers run
            // ToSupportedFormat first.
            switch (e)
            {
                case PixelFormat.BGR24:
                    return System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                case PixelFormat.BGRA32:
                    return System.Drawing.Imaging.PixelFormat.Format32bppArgb;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PixelFormat FromDrawingFormat(System.Drawing.Imaging.PixelFormat e)
        {
            // Unmapped bitmap formats give Unknown instead of throwing, and callers pass that
            // value on unchanged.
            switch (e)
            {
                case System.Drawing.Imaging.PixelFormat.Format48bppRgb:
                    return PixelFormat.BGR48;
                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    return PixelFormat.BGRA32;
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    return PixelFormat.BGR24;
                case System.Drawing.Imaging.PixelFormat.Format64bppArgb:
                    return PixelFormat.BGRA64;
                default:
                    return PixelFormat.Unknown;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Bitmap ToBitmap(object/*IImageFrame*/ e)
        {
            uint width;
            uint height;
            uint bits;
            PixelFormat fmt;
            PixelFormat lockFmt;
            IImageFrame frame;
            System.Drawing.Imaging.PixelFormat pixFmt;
            Bitmap bm;
            System.Drawing.Imaging.BitmapData bmd;

            ((IImageFrame)e).GetMetrics(out width, out height, out bits, out fmt);

            // Example: an RGB48 frame gives lockFmt BGR24 and pixFmt Format24bppRgb. Because
            // lockFmt differs from fmt, a converted clone is used.
            lockFmt = ToSupportedFormat(fmt);
            pixFmt = ToDrawingFormat(lockFmt);

            frame = (IImageFrame)e;
            // The conversion is done on a clone so the caller's frame keeps its own format.
            if (lockFmt != fmt)
            {
                /* We can't major-convert bit depth so we discard the extra bits. */
                frame = ((IImageFrame)e).Clone(null);
                ((IFrameInternals)frame).ConvertFormatTo(lockFmt, null);
            }

            bm = new System.Drawing.Bitmap(unchecked((int)width), unchecked((int)height));
            // The bitmap is locked write-only in pixFmt, so the copy below writes rows in that
            // layout.
            bmd = bm.LockBits(new System.Drawing.Rectangle(0, 0, unchecked((int)width), unchecked((int)height)), System.Drawing.Imaging.ImageLockMode.WriteOnly, pixFmt);

            try
            {
                // The buffer size is stride times height. Example: a 100×50 BGR24 frame has a
                // stride of 300, giving 15000 bytes, with each row pitched by the stride.
                frame.CopyToBuffer(bmd.Scan0, (UIntPtr)(ulong)(bmd.Stride * bmd.Height), (uint)bmd.Stride, null);
            }
            finally
            {
                // Unlocking in finally keeps the bitmap usable even when the copy throws.
                bm.UnlockBits(bmd);
            }

            // Only the clone made above is released; the caller's frame is left untouched.
            if (frame != e)
            {
                Marshal.ReleaseComObject(frame);
            }

            return bm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IImageFrame ToImageFrame(object/*IHDX4ImageProcessor2*/ e, object/*Bitmap*/ i)
        {
            PixelFormat fmt;
            Bitmap bmp = (Bitmap)i;

            fmt = FromDrawingFormat(bmp.PixelFormat);

            // The bitmap is locked in its own format, so its bytes are passed on without
            // conversion and described by fmt.
            System.Drawing.Imaging.BitmapData bmd = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);

            try
            {
                // Size is computed in ulong here. The finally unlocks the bitmap after this call
                // returns or throws.
                return ((IHDX4ImageProcessor2)e).CreateImageFrameFromBuffer(
                    (UIntPtr)((ulong)bmd.Stride * (ulong)bmd.Height),
                    bmd.Scan0,
                    (uint)bmd.Stride,
                    (uint)bmd.Width,
                    (uint)bmd.Height,
                    fmt
                );
            }
            finally
            {
                bmp.UnlockBits(bmd);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatName(PixelFormat e)
        {
            // Every named format maps to its own name, and Unknown throws. CopyBitmapToFrame
            // lowercases the result, e.g. "bgra32", for the job's "To" attribute.
            switch (e)
            {
                case PixelFormat.BW8:
                    return "BW8";
                case PixelFormat.BW16:
                    return "BW16";
                case PixelFormat.BGR24:
                    return "BGR24";
                case PixelFormat.BGR48:
                    return "BGR48";
                case PixelFormat.RGB24:
                    return "RGB24";
                case PixelFormat.RGB48:
                    return "RGB48";
                case PixelFormat.BGRA32:
                    return "BGRA32";
                case PixelFormat.BGRA64:
                    return "BGRA64";
                case PixelFormat.RGBA32:
                    return "RGBA32";
                case PixelFormat.RGBA64:
                    return "RGBA64";
                case PixelFormat.ARGB32:
                    return "ARGB32";
                case PixelFormat.ARGB64:
                    return "ARGB64";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopyBitmapToFrame(object/*IHDX4ImageProcessor2*/ f, ref System.Drawing.Bitmap i, object/*IImageFrame*/ j)
        {
            try
            {
                uint width, height, bits;
                PixelFormat jobFmt;
                ((IImageFrame)j).GetMetrics(out width, out height, out bits, out jobFmt);

                // The source format comes from the bitmap, while the target format jobFmt comes
                // from the destination frame j.
                PixelFormat f1 = FromDrawingFormat(i.PixelFormat);

                System.Drawing.Imaging.BitmapData bmd = i.LockBits(
                    new System.Drawing.Rectangle(
                        0,
                        0,
                        i.Width,
                        i.Height
                    ),
                    System.Drawing.Imaging.ImageLockMode.ReadOnly,
                    i.PixelFormat
                );

                try
                {
                    IHDX4ImageProcessor2 processor = (IHDX4ImageProcessor2)f;

                    // The input frame is built over the locked Scan0 buffer. The job runs before
                    // the UnlockBits below, so the buffer stays locked for the whole conversion.
                    IImageFrame frame = processor.CreateFrameInputView(
                        bmd.Scan0,
                        (uint)bmd.Width,
                        (uint)bmd.Height,
                        f1,
                        (uint)bmd.Stride
                    );

                    IJobComposer chain = processor.CreateJobComposer();

                    // One "convert" transform whose "To" names the destination frame's format. The
                    // transform is committed before the chain itself is committed and run.
                    IAttributeComposer transformH = chain.AddTransform("convert", null);
                    transformH.SetAttribute("To", FormatName(jobFmt).ToLowerInvariant());

                    transformH.Commit();

                    ((IFrameJob)chain.Commit()).ExecuteClone(frame, null, (IImageFrame)j, null, new AcceptAllCallbackHandler());
                }
                finally
                {
                    i.UnlockBits(bmd);
                }
            }
            finally
            {
                // The caller's bitmap is disposed and its reference is set to null even if locking
                // or the job fails, so the caller must not use it afterward.
                i.Dispose();
                i = null;
            }
        }

        /// <summary>
        /// Returns true for every progress report and warning, and reports fixed traits of 1 and
        /// 200 to the job.
        /// </summary>
        private class AcceptAllCallbackHandler : ICallbackHandler
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HandleProgress(float e)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void GetTraits(out uint e, out uint i)
            {
                e = 1;
                i = 200;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HandleWarning(string e, ResultCode i, IParamsContainer o)
            {
                return true;
            }
        }
    }
}
