using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        /// <summary>
        /// Collects frames for one save and writes them on Commit; the returned frame index from
        /// AddFrame identifies each added frame, and after Commit no more frames may be added, so
        /// add every frame first.
        /// </summary>
        [ComImport, Guid("63816355-DB32-49CC-82E0-2685E7237F43"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IImageTransmitter
        {
            /// <summary>
            /// Adds a frame and an optional known metadata to be sent as image to the current device.
            /// You can add multiple different frames. If known metadata is set, the metadata container
            /// shall not be modified afterwards.
            /// The serializer reserves the right to clone every metadata information.
            /// Do not rely on any reference behavior!
            /// </summary>
            /// <param name="KnownMetadata"></param>
            /// <param name="Frame"></param>
            /// <param name="AdditionalInfo"></param>
            uint AddFrame(IImageMetadata KnownMetadata, IImageFrame Frame, IParamsContainer AdditionalInfo = null);

            /// <summary>
            /// Commits all set data to the device. No further additions are allowed after this method.
            /// </summary>
            void Commit();
        }
    }
}
