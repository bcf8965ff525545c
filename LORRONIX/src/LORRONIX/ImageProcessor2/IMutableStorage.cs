/*
 * Declares writable storage that offers a read-write stream or a memory mapping, can be closed
 * with or without committing, and can be viewed as const storage for loading.
 */
using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        [ComImport, Guid("466479B4-3FDF-4310-B66E-FA6361F528A9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IMutableStorage
        {
            IInputOutputStream UseStream();

            void MapInMemory(out nuint Memory, out nuint Size);
            void UnmapMemory();
            void DiscardMapping();
            void Close();
            
            void CommitAndClose();
            IConstStorage AsConstStorage();
        }
    }
}
