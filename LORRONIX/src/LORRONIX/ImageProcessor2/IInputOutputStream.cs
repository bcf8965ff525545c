using System;
using System.IO;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        /// <summary>
        /// Byte-level stream with a cursor. Read may return fewer bytes than requested, so loop
        /// until BytesRead is zero or the total is reached. PutSize is meant for shrinking. Write
        /// takes a raw pointer of BytesToWrite bytes that must stay valid for the call.
        /// AsInputStream and AsIStream expose the same data to code that needs those interfaces.
        /// </summary>
        [ComImport, Guid("BDD6A66F-CCA0-49B8-ACCA-3C343DC761CC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IInputOutputStream
        {
            /// <summary>
            /// Retrieves the data size.
            /// </summary>
            ulong GetSize();

            /// <summary>
            /// Modifies the data size. Should usually work only for smaller values (shrink operation).
            /// </summary>
            /// <param name="NewSize"></param>
            void PutSize(ulong NewSize);

            /// <summary>
            /// Moves the cursor around.
            /// </summary>
            /// <param name="ToMove"></param>
            /// <param name="Origin"></param>
            /// <param name="NewPosition"></param>
            void Seek(long ToMove, SeekOrigin Origin, out ulong NewPosition);

            /// <summary>
            /// Reads (may partly succeed).
            /// </summary>
            /// <param name="Data"></param>
            /// <param name="BytesToRead"></param>
            /// <param name="BytesRead"></param>
            void Read(nint Data, uint BytesToRead, out uint BytesRead);

            /// <summary>
            /// Writes.
            /// </summary>
            /// <param name="Data"></param>
            /// <param name="BytesToWrite"></param>
            void Write(nint Data, uint BytesToWrite);

            /// <summary>
            /// For interop with picky .NET versions.
            /// </summary>
            IInputStream AsInputStream();

            /// <summary>
            /// For interop with picky .NET versions.
            /// </summary>
            System.Runtime.InteropServices.ComTypes.IStream AsIStream();
            
        }
    }
}
