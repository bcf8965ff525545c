/*
 * Declares the factory that lists devices and creates one from a string ID, each call taking an
 * optional parameter container.
 */
using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        /// <summary>
        /// Methods must stay in this order, since a COM interface derived from IUnknown is called
        /// through vtable slots in declaration order.
        /// </summary>
        [ComImport, Guid("6C477FD4-7E01-490F-BDCE-FA90D064B844"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IImageDeviceManager
        {
            IImageSourceDevice[] ListImageSourceDevices(IParamsContainer AdditionalParams = null);
            IImageSourceDevice CreateImageSourceDevice(string DeviceID, IParamsContainer AdditionalParams = null);
            IImageSourceDevice[] ListImageSinkDevices(IParamsContainer AdditionalParams = null);
            IImageSourceDevice CreateImageSinkDevice(string DeviceID, IParamsContainer AdditionalParams = null);
        }
    }
}
