/*
 * Declares a device that reports its name and description, exposes acquisition options, and yields
 * a frame with metadata either from a given setup or from a dialog owned by a parent window.
 */
using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        [ComImport, Guid("133FB83F-5617-45A7-9DDA-720DD62A165E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IImageSourceDevice
        {
            string GetName();
            string GetDescription();
            IParamsContainer GetAcquisitionOptions();
            void AcquireImage(IParamsContainer AcquisitionSetup, out IImageFrame FrameResult, out IImageMetadata MetadataResult, ICallbackHandler Handler);
            bool ShowAcquisitionDialog(IntPtr ParentWindow, out IImageFrame FrameResult, out IImageMetadata MetadataResult, IParamsContainer AdditionalParams = null);
        }
    }
}
