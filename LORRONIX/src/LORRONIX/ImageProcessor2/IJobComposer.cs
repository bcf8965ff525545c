/*
 * Declares a builder that adds named transforms, each returning an attribute composer, and then
 * commits them into an IFrameJob.
 */
using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        [ComImport, Guid("F4F58649-50C7-4A7B-92A7-9A2958472CCF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IJobComposer
        {
            IAttributeComposer AddTransform(string Name, IParamsContainer AdditionalParams = null);
            IFrameJob Commit();
        }
    }
}
