/*
 * Declares the callback the serializer drives while loading: it is asked to approve a frame from
 * its size, format and known metadata, receives frames by index, and gets the total count with
 * global metadata.
 */
using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        [ComImport, Guid("3196771C-F2BA-4716-BE7A-53DB565CA7A2"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IImageReceiver
        {
            bool ApproveFrame(uint Index, uint Width, uint Height, PixelFormat Format,
                     IImageMetadata KnownMetadata,
                     IParamsContainer AdditionalInfo);

            void ReceiveFrame(uint Index, IImageFrame Frame);

            void ReceiveGlobalInfo(uint TotalFrameCount, IImageMetadata GlobalMetadata);
        }
    }
}
