/*
 * Declares a container mapping keys to string values or object references, with clearing and
 * cloning; it passes optional settings to many processor calls.
 */
using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        [ComImport, Guid("573C0319-943F-4239-84B1-B4B97ED59891"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IParamsContainer
        {
            void SetValue(string Key, string ValueStr);
            string GetValue(string Key);

            /// <summary>
            /// Object is marshaled as a raw IUnknown pointer, so any COM-visible object can be
            /// stored under a key.
            /// </summary>
            void SetReference(string Key, [MarshalAs(UnmanagedType.IUnknown)] object Object);
            [return: MarshalAs(UnmanagedType.IUnknown)]
            object GetReference(string Key);

            void RemoveAll();
            IParamsContainer Clone();
        }
    }
}
