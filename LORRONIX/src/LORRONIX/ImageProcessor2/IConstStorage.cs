/*
 * Declares read-only storage that the serializer loads from; it offers either an IInputStream or a
 * memory mapping returned as an address and a size.
 */
using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        [ComImport, Guid("08FB0C6D-ACE8-40FA-9216-39F613780BFF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IConstStorage
        {
            IInputStream UseStream();

            void MapInMemory(out nuint Memory, out nuint Size);
            void UnmapMemory();
            void DiscardMapping();
            void Close();
        }
    }
}
