/*
 * Declares a native callback interface, passed as Handler to frame jobs, serializer and device
 * calls, that reports warnings and progress and supplies a thread count and callback interval.
 */
using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        [ComImport, Guid("021BC152-1539-41C3-AF77-CB8F9F4A407A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface ICallbackHandler
        {
            bool HandleWarning(string DebugString, ResultCode WarningCode,
                    IParamsContainer AdditionalInfo);
            bool HandleProgress(float PercentCompleted);
            void GetTraits(out uint MaxThreadCount, out uint CallbackInterval);
        }
    }
}
