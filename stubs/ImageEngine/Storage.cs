// STAND-IN for the native image engine (HDX4ImageProcessor): file and URL storage. A storage
// holds the bytes in memory; a storage opened for writing starts with the file's present content,
// writes the file only on CommitAndClose, and Close discards the changes. Members that nothing in
// the program calls throw NotSupportedException.
using System;
using System.IO;
using System.Net;
using LORRONIX.ImageProcessor2.Interop;

namespace ImageEngine
{
    public class StorageManager : IStorageManager
    {
        public IConstStorage OpenFileForReading(string FilePath, uint ReadBufferSize, uint MappingSize, IParamsContainer AdditionalParams)
        {
            return new ConstStorage(File.ReadAllBytes(FilePath));
        }

        public IMutableStorage OpenFileForWriting(string FilePath, uint WriteBufferSize, uint MappingSize, IParamsContainer AdditionalParams)
        {
            string full = Path.GetFullPath(FilePath);
            if (!Directory.Exists(Path.GetDirectoryName(full)))
                throw new DirectoryNotFoundException(Path.GetDirectoryName(full));
            return new MutableStorage(full, File.Exists(full) ? File.ReadAllBytes(full) : new byte[0]);
        }

        public IConstStorage OpenURLForReading(string Url, ICallbackHandler Handler, uint ReadBufferSize, uint MappingSize, IParamsContainer AdditionalParams)
        {
            using (var client = new WebClient())
                return new ConstStorage(client.DownloadData(Url));
        }
    }

    public class ConstStorage : IConstStorage, IInputStream
    {
        internal byte[] Bytes;

        internal ConstStorage(byte[] bytes) { Bytes = bytes; }

        internal static byte[] Of(IConstStorage storage)
        {
            var own = storage as ConstStorage;
            if (own == null) throw new ArgumentException("The storage was not made by this engine.");
            if (own.Bytes == null) throw new ObjectDisposedException("storage");
            return own.Bytes;
        }

        public IInputStream UseStream() { return this; }
        public ulong GetSize() { return (ulong)Bytes.Length; }
        public void Close() { Bytes = null; }

        public void MapInMemory(out UIntPtr Memory, out UIntPtr Size) { throw new NotSupportedException(); }
        public void UnmapMemory() { throw new NotSupportedException(); }
        public void DiscardMapping() { throw new NotSupportedException(); }
    }

    public class MutableStorage : IMutableStorage, IInputOutputStream
    {
        readonly string path;
        internal MemoryStream Content;

        internal MutableStorage(string path, byte[] present)
        {
            this.path = path;
            Content = new MemoryStream();
            Content.Write(present, 0, present.Length);
        }

        internal static MutableStorage Of(IMutableStorage storage)
        {
            var own = storage as MutableStorage;
            if (own == null) throw new ArgumentException("The storage was not made by this engine.");
            if (own.Content == null) throw new ObjectDisposedException("storage");
            return own;
        }

        public IInputOutputStream UseStream() { return this; }
        public ulong GetSize() { return (ulong)Content.Length; }
        public void PutSize(ulong NewSize) { Content.SetLength((long)NewSize); }

        public void Close() { Content = null; }

        public void CommitAndClose()
        {
            if (Content == null) throw new ObjectDisposedException("storage");
            File.WriteAllBytes(path, Content.ToArray());
            Content = null;
        }

        public void MapInMemory(out UIntPtr Memory, out UIntPtr Size) { throw new NotSupportedException(); }
        public void UnmapMemory() { throw new NotSupportedException(); }
        public void DiscardMapping() { throw new NotSupportedException(); }
        public IConstStorage AsConstStorage() { throw new NotSupportedException(); }
        public void Seek(long ToMove, SeekOrigin Origin, out ulong NewPosition) { throw new NotSupportedException(); }
        public void Read(IntPtr Data, uint BytesToRead, out uint BytesRead) { throw new NotSupportedException(); }
        public void Write(IntPtr Data, uint BytesToWrite) { throw new NotSupportedException(); }
        public IInputStream AsInputStream() { throw new NotSupportedException(); }
        public System.Runtime.InteropServices.ComTypes.IStream AsIStream() { throw new NotSupportedException(); }
    }
}
