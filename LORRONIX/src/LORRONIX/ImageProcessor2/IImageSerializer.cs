/*
 * Declares the serializer that loads images from const storage into a receiver and saves them to
 * mutable storage through a returned transmitter; it also lists known metadata keys and extracts
 * thumbnails from files.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        /// <summary>
        /// Note: Application code should (almost) never access the storage and stream interfaces directly.
        /// Instead, use the device APIs or invoke managed methods of this serializer class.
        /// </summary>
        [ComImport, Guid("DEB937DD-CE7F-43E5-89CF-F130413F94D0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IImageSerializer
        {
            void LoadFromStorage(IConstStorage Storage, ImageFileFormat Format, bool LoadMetadata, IImageReceiver Receiver, IParamsContainer AdditionalParams, ICallbackHandler Handler);

            IImageTransmitter SaveToStorage(IMutableStorage Storage, ImageFileFormat Format, IParamsContainer AdditionalParams, ICallbackHandler Handler);

            /// <summary>
            /// Both arrays are sized by SizeParamIndex 0, the Count value, so for a Count of 5 the
            /// marshaler builds two arrays of five elements each, with the keys converted from
            /// BSTRs.
            /// </summary>
            void ListKnownMetadataKeys(out uint Count,
                [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] out MetadataType[] TypeIds,
                [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.BStr, SizeParamIndex = 0)] out string[] KnownKeys);

            IImageFrame ExtractThumbnailFromFile(string FilePath, 
                IHDX4ImageProcessor2 ImageProcessor,
                IStorageManager StorageManager,
                IImageMetadata Metadata,
                ICallbackHandler Handler, uint MaxWidthHeight, bool FastOnly,
                IParamsContainer AdditionalParams = null);
        }
    }
}
