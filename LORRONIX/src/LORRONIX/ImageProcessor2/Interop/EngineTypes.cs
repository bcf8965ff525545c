using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2.Interop
{
    /// <summary>
    /// Pixel layouts of engine frames. The names are also the values of the "to" attribute of the
    /// "convert" transform.
    /// </summary>
    public enum PixelFormat : int
    {
        Unknown = 0,
        Storage,
        BW1,
        BW8,
        BW16,
        BGR24,
        BGR48,
        RGB24,
        RGB48,
        BGRA32,
        BGRA64,
        RGBA32,
        RGBA64,
        ARGB32,
        ARGB64,
    }

    /// <summary>
    /// File formats the serializer reads and writes; Unknown lets the engine detect the format.
    /// </summary>
    public enum ImageFileFormat : int
    {
        Unknown = 0,
        Bmp,
        Icon,
        Jpeg,
        Gif,
        Png,
        Tiff,
        Jpeg_xr,
        Raw,
    }

    /// <summary>
    /// Result codes passed to ICallbackHandler.HandleWarning; 0 means no error.
    /// </summary>
    public enum ResultCode : int
    {
        Success = 0,
        ErrorUnclassified = 1,
        WarningAlphaLoss,
        WarningIpp,
        WarningLibRaw,
        WarningMetadata,
    }

    /// <summary>
    /// Value types of metadata entries, one per IMetadataVisitor method.
    /// </summary>
    public enum MetadataType : int
    {
        Unknown = 0,
        Byte, SByte, UInt16, Int16, UInt32, Int32, UInt64, Int64, Float32, Float64,
        URational, SRational, DateTime, String, Blob,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct URational
    {
        public uint Numerator;
        public uint Denominator;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SRational
    {
        public int Numerator;
        public int Denominator;
    }

    /// <summary>
    /// Opens files and URLs as engine storage. The size hints take uint.MaxValue
    /// (Constants.AutomaticSize) to let the engine choose.
    /// </summary>
    [ComImport, Guid("5E2B8D41-7C0A-4B9E-9F4B-2C6A1D3E8F10"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
    public interface IStorageManager
    {
        IConstStorage OpenFileForReading(string FilePath, uint ReadBufferSize, uint MappingSize, IParamsContainer AdditionalParams);
        IMutableStorage OpenFileForWriting(string FilePath, uint WriteBufferSize, uint MappingSize, IParamsContainer AdditionalParams);
        IConstStorage OpenURLForReading(string Url, ICallbackHandler Handler, uint ReadBufferSize, uint MappingSize, IParamsContainer AdditionalParams);
    }

    /// <summary>
    /// Read-only byte stream of an IConstStorage.
    /// </summary>
    [ComImport, Guid("5E2B8D41-7C0A-4B9E-9F4B-2C6A1D3E8F11"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
    public interface IInputStream
    {
        ulong GetSize();
    }

    /// <summary>
    /// Sets the attributes of one transform added to an IJobComposer.
    /// </summary>
    [ComImport, Guid("5E2B8D41-7C0A-4B9E-9F4B-2C6A1D3E8F12"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
    public interface IAttributeComposer
    {
        void SetAttribute(string Name, string Value);
        void Commit();
    }

    /// <summary>
    /// Short forms of the storage manager calls with automatic sizes and no parameters.
    /// </summary>
    public static class NativeImageProcessor2Methods
    {
        public static IConstStorage OpenFileForReading(this IStorageManager Manager, string FilePath)
        {
            return Manager.OpenFileForReading(FilePath, uint.MaxValue, uint.MaxValue, null);
        }

        public static IMutableStorage OpenFileForWriting(this IStorageManager Manager, string FilePath)
        {
            return Manager.OpenFileForWriting(FilePath, uint.MaxValue, uint.MaxValue, null);
        }
    }
}
