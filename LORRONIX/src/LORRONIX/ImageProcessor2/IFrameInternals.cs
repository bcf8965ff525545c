/*
 * Declares low-level frame access that exposes the pixel buffer address, size, stride, format and
 * width, along with exclusive and shared locks and in-place pixel-format conversion.
 */
using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        [ComImport, Guid("2BC2AB28-D7E4-48C5-975B-F45BB525894A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IFrameInternals
        {
            /// <summary>
            /// Failure HRESULTs surface as exceptions, since PreserveSig is not set.
            /// </summary>
            void GetInternals(out nint Buffer, out nuint Size, out uint Stride, out PixelFormat Format, out uint Width);
            void LockExclusive();
            void UnlockExclusive();
            void LockShared();
            void UnlockShared();
            void ConvertFormatTo(PixelFormat NewFormat, IParamsContainer AdditionalParams = null);
        }
    }
}
