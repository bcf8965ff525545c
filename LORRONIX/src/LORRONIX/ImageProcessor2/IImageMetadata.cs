using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        /// <summary>
        /// Image metadata is a separate container attached to image frames in some cases.
        /// Separate point issue: it is a hard job to differentiate between bit depth and used bit count.
        /// Metadata entries typically represent either more specific information
        /// that cannot be represented in a frame, for instance camera serial number,
        /// or metadata entries that duplicate aspects that are already stored the image frame.
        /// There are some non-removable metadata entries irremovably stored in the frame for internal interop.
        /// What you shall be aware of are FormatTag, VisibleWidth, VisibleHeight, BitDepth, UsedBits and ContainerBits.
        /// </summary>
        [ComImport, Guid("D57F4C5B-9FEA-44DD-8BB5-DC4941B3F4B5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IImageMetadata
        {
            /// <summary>
            /// The value is delivered through the matching Visit method of the visitor rather than
            /// returned.
            /// </summary>
            void GetValue(string Key, IMetadataVisitor Visitor);

            /// <summary>
            /// Some entries stored in the frame cannot be removed.
            /// </summary>
            void RemoveValue(string Key);

            /// <summary>
            /// Check this first when a missing key must not reach the visitor.
            /// </summary>
            bool ContainsValue(string Key);

            /// <summary>
            /// Calls the visitor once for each entry.
            /// </summary>
            void GetAllData(IMetadataVisitor Visitor);

            /// <summary>
            /// The returned visitor writes: each Visit call stores its Key and value into this
            /// container.
            /// </summary>
            IMetadataVisitor SetData();

            /// <summary>
            /// Count of entries.
            /// </summary>
            uint CountData();

            /// <summary>
            /// Non-removable entries stored for internal interop remain.
            /// </summary>
            void RemoveAll();

            /// <summary>
            /// Independent copy, useful because serializers may clone metadata on their own.
            /// </summary>
            IImageMetadata Clone();
        }
    }
}
