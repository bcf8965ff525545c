using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        /// <summary>
        /// Images are is typically compressed using codecs for storage and network transfer.
        /// When any processing shall be applied, images have to be decompressed, they will turn
        /// into uncompressed image frames according to the pixel format.
        /// Note that image frames live in RAM and are slow to transfer. In general, try to avoid
        /// transferring them via COM on per-pixel or per-line basis, instead transfer them in rather
        /// large bulks. You can use the internal mappings directly to get maximum processing speed.
        /// </summary>
        [ComImport, Guid("7823D895-EB1F-4E84-A2BC-86A6A46BDF1E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IImageFrame
        {
            /// <summary>
            /// Returns an independent copy.
            /// </summary>
            IImageFrame Clone(IParamsContainer AdditionalParams = null);
            
            /// <summary>
            /// BitDepth is reported separately from Format.
            /// </summary>
            void GetMetrics(out uint Width, out uint Height, out uint BitDepth, out PixelFormat Format);

            /// <summary>
            /// DstSize must cover DstStride times the frame height, for example 3200 bytes per row
            /// times 600 rows needs 1920000 bytes.
            /// </summary>
            void CopyToBuffer(nint DstBuffer, nuint DstSize, uint DstStride, IParamsContainer AdditionalParams = null);

            /// <summary>
            /// The rectangle must lie within the frame; DstSize covers DstStride times RectHeight.
            /// </summary>
            void CopyRectToBuffer(uint RectX, uint RectY, uint RectWidth, uint RectHeight, nint DstBuffer, nuint DstSize, uint DstStride, IParamsContainer AdditionalParams = null);
        }
    }
}
