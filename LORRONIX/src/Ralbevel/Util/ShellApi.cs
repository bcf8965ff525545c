using System.Runtime.InteropServices;

namespace Ralbevel.Util
{
    /// <summary>
    /// Win32 shell structures used by IShellFolder.
    /// </summary>
    public static class ShellApi
    {
        /// <summary>
        /// A display name returned by the shell: uType tells which member of the union holds it
        /// (a wide-string pointer, an offset into the item id, or an ANSI buffer of MAX_PATH bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct STRRET
        {
            public uint uType;
            public STRRETUnion data;
        }

        [StructLayout(LayoutKind.Explicit, Size = 260)]
        public struct STRRETUnion
        {
            [FieldOffset(0)] public nint pOleStr;
            [FieldOffset(0)] public uint uOffset;
        }
    }
}
