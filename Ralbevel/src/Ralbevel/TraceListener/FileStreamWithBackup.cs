/*
 * A log file stream that never grows past MaxFileLength: when a write would pass it, the file is
 * copied to a backup (<name>.1<ext> ... <name>.<MaxFileCount-1><ext>, used in turn) and started
 * again empty. With CanSplitData the write first fills the file up to the limit and the rest goes
 * into the fresh file; without it the whole write goes into the fresh file.
 */
using System;
using System.IO;

namespace Ralbevel.TraceListener
{
    public class FileStreamWithBackup : FileStream
    {
        private readonly string fileName;
        private int nextFileIndex = 1;

        public FileStreamWithBackup(string path, long maxFileLength, int maxFileCount, FileMode mode)
            : base(path, mode == FileMode.Append ? FileMode.OpenOrCreate : mode, FileAccess.Write, FileShare.Read)
        {
            if (maxFileLength <= 0)
                throw new ArgumentOutOfRangeException("maxFileLength");
            if (maxFileCount < 2)
                throw new ArgumentOutOfRangeException("maxFileCount");
            fileName = path;
            MaxFileLength = maxFileLength;
            MaxFileCount = maxFileCount;
            CanSplitData = true;
            if (mode == FileMode.Append)
                Seek(0, SeekOrigin.End);
        }

        public long MaxFileLength { get; private set; }

        public int MaxFileCount { get; private set; }

        public bool CanSplitData { get; set; }

        public override void Write(byte[] array, int offset, int count)
        {
            int free = (int)Math.Max(0, Math.Min(int.MaxValue, MaxFileLength - Position));
            if (count <= free)
            {
                base.Write(array, offset, count);
                return;
            }
            if (CanSplitData && free > 0)
            {
                base.Write(array, offset, free);
                offset += free;
                count -= free;
            }
            BackupAndReset();
            // A single write larger than the limit still goes in as a whole (split: in parts).
            while (CanSplitData && count > MaxFileLength)
            {
                base.Write(array, offset, (int)MaxFileLength);
                offset += (int)MaxFileLength;
                count -= (int)MaxFileLength;
                BackupAndReset();
            }
            base.Write(array, offset, count);
        }

        private void BackupAndReset()
        {
            Flush();
            string backup = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)),
                Path.GetFileNameWithoutExtension(fileName) + "." + nextFileIndex + Path.GetExtension(fileName));
            // This stream holds the file open for writing, so the copy reads it with that share mode.
            using (var source = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var target = File.Create(backup))
                source.CopyTo(target);
            SetLength(0);
            Seek(0, SeekOrigin.Begin);
            nextFileIndex = nextFileIndex + 1 >= MaxFileCount ? 1 : nextFileIndex + 1;
        }
    }
}
