/*
 * Gets COM class factories for a class ID, either through the ole32 CoGetClassObject import or by
 * loading a DLL directly and calling its exported DllGetClassObject through a delegate.
 * LibraryModule owns the native module handle: LoadModule must succeed before its GetProcAddress
 * is used, and the handle is freed by Dispose or, if Dispose is never called, by the finalizer.
 * GetClassFactory and GetClassFactory2 turn the export into a typed delegate and ask it for
 * IClassFactory or the licensing IClassFactory2. CreateInstance goes through GetClassFactory, and
 * a nonzero code from the export becomes a Win32Exception.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security;

namespace Ralbevel.ClassFactory2
{
    public class ComObject
    {
        /// <summary>
        /// With PreserveSig set to false, a failing HRESULT is thrown as an exception instead of
        /// returned, and the returned object is the factory interface named by riid.
        /// </summary>
        [DllImport("ole32.dll", EntryPoint = "CoGetClassObject", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public static extern object CoGetClassObject([In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid, CLSCTX dwClsContext, [In] IntPtr pServerInfo, 
                    [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);

        /// <summary>
        /// COM calls these methods by vtable slot, so they must stay in this order.
        /// </summary>
        [ComImport, Guid("00000001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(false)]
        internal interface IClassFactory
        {
            void CreateInstance(
                [MarshalAs(UnmanagedType.Interface)] object pUnkOuter,
                ref Guid refiid,
                [MarshalAs(UnmanagedType.Interface)] out object ppunk
                );

            void LockServer(bool fLock);
        }
 
        /// <summary>
        /// The first two methods repeat IClassFactory's slots so that GetLicInfo, RequestLicKey and
        /// CreateInstanceLic land at the vtable positions that follow them.
        /// </summary>
        [ComImport, Guid("B196B28F-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IClassFactory2
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstance(
                [In, MarshalAs(UnmanagedType.Interface)] object unused,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid);

            void LockServer(int fLock);

            IntPtr GetLicInfo();

            [return: MarshalAs(UnmanagedType.BStr)]
            string RequestLicKey([In, MarshalAs(UnmanagedType.U4)] int reserved);

            [return: MarshalAs(UnmanagedType.Interface)]
            object CreateInstanceLic(
                [In, MarshalAs(UnmanagedType.Interface)] object pUnkOuter,
                [In, MarshalAs(UnmanagedType.Interface)] object pUnkReserved,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid iid,
                [In, MarshalAs(UnmanagedType.BStr)] string bstrKey
                );
        }

        /// <summary>
        /// Wraps a handle from LoadLibrary, so exported functions can be found in a DLL without COM
        /// registration.
        /// </summary>
        internal class LibraryModule : IDisposable
        {
            private static class Win32
            {
                [DllImport("kernel32", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
                public static extern IntPtr GetProcAddress(
                   IntPtr hModule, 
                   string lpProcName);

                [DllImport("kernel32", ExactSpelling = true)]
                public static extern bool FreeLibrary(
                    IntPtr hModule);

                [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", SetLastError = true)]
                public static extern IntPtr LoadLibrary(
                    string lpFileName);
            }


            public static LibraryModule LoadModule(string filePath)
            {
                // The module is built before the handle is checked; on failure the handle is zero,
                // so the finalizer skips FreeLibrary.
                LibraryModule module = new LibraryModule(Win32.LoadLibrary(filePath), filePath);

                // The error code is valid here because the LoadLibrary import sets SetLastError.
                if (module._handle == IntPtr.Zero)
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "Cannot load library: " + filePath);

                return module;
            }
            private LibraryModule(IntPtr handle, string filePath)
            {
                _filePath = filePath;
                _handle = handle;
            }

            /// <summary>
            /// Runs only when Dispose was not called, since Dispose suppresses finalization.
            /// </summary>
            ~LibraryModule()
            {
                if (_handle != IntPtr.Zero)
                    Win32.FreeLibrary(_handle);
            }

            /// <summary>
            /// Function releases the unmanaged library
            /// </summary>
            public void Dispose()
            {
                if (_handle != IntPtr.Zero)
                    Win32.FreeLibrary(_handle);

                // Without this the finalizer would free the same handle a second time.
                GC.SuppressFinalize(this);
            }

            public IntPtr GetProcAddress(string name)
            {
                IntPtr ptr = Win32.GetProcAddress(_handle, "DllGetClassObject");

                if (ptr == IntPtr.Zero)
                {
                    // The error is read right after the failed call, before other calls can
                    // overwrite it.
                    int error = Marshal.GetLastWin32Error();

                    string message = string.Format("Cannot find proc {0} in {1}", name, _filePath);
                    throw new Win32Exception(error, message);
                }

                return ptr;
            }

            public string FilePath
            {
                get { return _filePath;}
            }
            private readonly IntPtr _handle;
            private readonly string _filePath;
        }

        /// <summary>
        /// The int return is the export's HRESULT, and callers treat only 0 as success.
        /// </summary>
        delegate int DllGetClassObject(ref Guid clsid, ref Guid iid,
             [MarshalAs(UnmanagedType.Interface)] out IClassFactory classFactory);

        delegate int DllGetClassObject2(ref Guid clsid, ref Guid iid,
             [MarshalAs(UnmanagedType.Interface)] out IClassFactory2 classFactory);

        internal static object CreateInstance(LibraryModule libraryModule, Guid clsid)
        {
            IClassFactory factory = GetClassFactory(libraryModule, clsid);
            // This is the IUnknown IID, so the object comes back through its base interface.
            Guid iid = new Guid("00000000-0000-0000-C000-000000000046");

            object result;
            // A null outer object means the instance is not aggregated.
            factory.CreateInstance(null, ref iid, out result);

            return result;
        }

        internal static IClassFactory GetClassFactory(LibraryModule libraryModule, Guid clsid)
        {
            // LibraryModule.GetProcAddress throws if the export is missing, so the pointer is not
            // checked here.
            DllGetClassObject dynDll = (DllGetClassObject)Marshal.GetDelegateForFunctionPointer(libraryModule.GetProcAddress("DllGetClassObject"), typeof(DllGetClassObject));

            // Matches the Guid attribute on IClassFactory, so the returned pointer fits the out
            // parameter's type.
            Guid iid = new Guid("00000001-0000-0000-c000-000000000046");
            IClassFactory factory;
            int rc = dynDll(ref clsid, ref iid, out factory);

            // Any nonzero code is a failure here, including positive success codes.
            if (rc != 0)
                throw new Win32Exception(rc, "Cannot create class factory");

            return factory;
        }

        internal static IClassFactory2 GetClassFactory2(LibraryModule libraryModule, Guid clsid)
        {
            IntPtr pFunction;
            pFunction = libraryModule.GetProcAddress("DllGetClassObject");
            if (pFunction == IntPtr.Zero)
            {
                throw new Exception(libraryModule.FilePath + " is not a COM object!");
            }

            DllGetClassObject2 dynDll = (DllGetClassObject2)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(DllGetClassObject2));

            // The IID is read from the interface's Guid attribute, so it stays in step with the
            // declaration.
            Guid iid = typeof(IClassFactory2).GUID;
            IClassFactory2 factory;
            int rc = dynDll(ref clsid, ref iid, out factory);

            if (rc != 0)
                throw new Win32Exception(rc, "Cannot create class factory!");

            return factory;
        }

        /// <summary>
        /// Values combine bitwise. For example, CLSCTX_SERVER is 0x1 | 0x4 | 0x10 = 0x15, and
        /// CLSCTX_ALL adds 0x2, giving 0x17.
        /// </summary>
        [Flags]
        public enum CLSCTX : uint
        {
            CLSCTX_INPROC_SERVER = 0x00000001,
            CLSCTX_INPROC_HANDLER = 0x00000002,
            CLSCTX_LOCAL_SERVER = 0x00000004,
            CLSCTX_INPROC_SERVER16 = 0x00000008,
            CLSCTX_REMOTE_SERVER = 0x00000010,
            CLSCTX_INPROC_HANDLER16 = 0x00000020,
            CLSCTX_RESERVED1 = 0x00000040,
            CLSCTX_RESERVED2 = 0x00000080,
            CLSCTX_RESERVED3 = 0x00000100,
            CLSCTX_RESERVED4 = 0x00000200,
            CLSCTX_NO_CODE_DOWNLOAD = 0x00000400,
            CLSCTX_RESERVED5 = 0x00000800,
            CLSCTX_NO_CUSTOM_MARSHAL = 0x00001000,
            CLSCTX_ENABLE_CODE_DOWNLOAD = 0x00002000,
            CLSCTX_NO_FAILURE_LOG = 0x00004000,
            CLSCTX_DISABLE_AAA = 0x00008000,
            CLSCTX_ENABLE_AAA = 0x00010000,
            CLSCTX_FROM_DEFAULT_CONTEXT = 0x00020000,
            CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER,
            CLSCTX_SERVER = (CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER),
            CLSCTX_ALL = (CLSCTX_SERVER | CLSCTX_INPROC_HANDLER)
        }
    }
}
