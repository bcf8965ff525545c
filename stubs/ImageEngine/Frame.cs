// STAND-IN for the native image engine (HDX4ImageProcessor): image frames. A frame is a managed
// pixel buffer in one engine PixelFormat, rows padded to 4 bytes. Members that nothing in the
// program calls throw NotSupportedException.
using System;
using System.Runtime.InteropServices;
using LORRONIX.ImageProcessor2.Interop;

namespace ImageEngine
{
    public class Frame : IImageFrame, IFrameInternals
    {
        internal uint Width, Height;
        internal PixelFormat Format;
        internal int Stride;
        internal byte[] Data;

        internal Frame(uint width, uint height, PixelFormat format)
        {
            Width = width;
            Height = height;
            Format = format;
            Stride = (int)(((ulong)width * (ulong)Pixels.BitsPerPixel(format) + 31) / 32 * 4);
            Data = new byte[(long)Stride * height];
        }

        internal int RowBytes { get { return (int)(((ulong)Width * (ulong)Pixels.BitsPerPixel(Format) + 7) / 8); } }

        /// <summary>Takes over the pixels of another frame; used where a job works in place.</summary>
        internal void Assign(Frame other)
        {
            Width = other.Width; Height = other.Height; Format = other.Format;
            Stride = other.Stride; Data = other.Data;
        }

        internal static Frame FromBuffer(IntPtr buffer, ulong size, uint stride, uint width, uint height, PixelFormat format)
        {
            var frame = new Frame(width, height, format);
            if (height > 0 && size < (ulong)stride * (height - 1) + (ulong)frame.RowBytes)
                throw new ArgumentException("The buffer is smaller than stride times height.");
            for (uint y = 0; y < height; ++y)
                Marshal.Copy(IntPtr.Add(buffer, (int)(y * stride)), frame.Data, (int)(y * frame.Stride), frame.RowBytes);
            return frame;
        }

        internal static Frame Of(IImageFrame frame)
        {
            var own = frame as Frame;
            if (own == null) throw new ArgumentException("The frame was not made by this engine.");
            return own;
        }

        internal Frame Copy()
        {
            var copy = new Frame(Width, Height, Format);
            Buffer.BlockCopy(Data, 0, copy.Data, 0, Data.Length);
            return copy;
        }

        /// <summary>
        /// Returns a copy in another format. An alpha channel that the new format lacks is laid
        /// over Background (opaque white when null).
        /// </summary>
        internal Frame ConvertedTo(PixelFormat format, byte[] background = null)
        {
            if (format == Format) return Copy();
            var result = new Frame(Width, Height, format);
            ushort[] px = new ushort[4];
            bool flatten = Pixels.HasAlpha(Format) && !Pixels.HasAlpha(format);
            ushort[] bg = background == null ? new ushort[] { 65535, 65535, 65535 }
                : new ushort[] { (ushort)(background[0] * 257), (ushort)(background[1] * 257), (ushort)(background[2] * 257) };
            for (uint y = 0; y < Height; ++y)
                for (uint x = 0; x < Width; ++x)
                {
                    Pixels.Read(this, x, y, px);
                    if (flatten)
                        for (int c = 0; c < 3; ++c)
                            px[c] = (ushort)((px[c] * (long)px[3] + bg[c] * (long)(65535 - px[3])) / 65535);
                    Pixels.Write(result, x, y, px);
                }
            return result;
        }

        public IImageFrame Clone(IParamsContainer AdditionalParams = null)
        {
            return Copy();
        }

        /// <summary>BitDepth is the number of bits per pixel.</summary>
        public void GetMetrics(out uint Width, out uint Height, out uint BitDepth, out PixelFormat Format)
        {
            Width = this.Width;
            Height = this.Height;
            BitDepth = Pixels.BitsPerPixel(this.Format);
            Format = this.Format;
        }

        /// <summary>Copies the rows, in the frame's own format, into the caller's stride.</summary>
        public void CopyToBuffer(IntPtr DstBuffer, UIntPtr DstSize, uint DstStride, IParamsContainer AdditionalParams = null)
        {
            if (Height > 0 && (ulong)DstSize < (ulong)DstStride * (Height - 1) + (ulong)RowBytes)
                throw new ArgumentException("The destination buffer is too small.");
            for (uint y = 0; y < Height; ++y)
                Marshal.Copy(Data, (int)(y * Stride), IntPtr.Add(DstBuffer, (int)(y * DstStride)), RowBytes);
        }

        public void CopyRectToBuffer(uint RectX, uint RectY, uint RectWidth, uint RectHeight, IntPtr DstBuffer, UIntPtr DstSize, uint DstStride, IParamsContainer AdditionalParams = null)
        {
            throw new NotSupportedException();
        }

        public void ConvertFormatTo(PixelFormat NewFormat, IParamsContainer AdditionalParams = null)
        {
            Assign(ConvertedTo(NewFormat));
        }

        public void GetInternals(out IntPtr Buffer, out UIntPtr Size, out uint Stride, out PixelFormat Format, out uint Width)
        {
            throw new NotSupportedException();
        }

        public void LockExclusive() { throw new NotSupportedException(); }
        public void UnlockExclusive() { throw new NotSupportedException(); }
        public void LockShared() { throw new NotSupportedException(); }
        public void UnlockShared() { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Reads and writes single pixels of every engine format as 16-bit R, G, B, A. 16-bit
    /// channels are little-endian; BW1 is one bit a pixel, most significant bit first, 1 = white.
    /// </summary>
    internal static class Pixels
    {
        // channel order in memory ('L' = grey) and bytes per channel
        static string Order(PixelFormat format)
        {
            switch (format)
            {
                case PixelFormat.BW8: case PixelFormat.BW16: return "L";
                case PixelFormat.BGR24: case PixelFormat.BGR48: return "BGR";
                case PixelFormat.RGB24: case PixelFormat.RGB48: return "RGB";
                case PixelFormat.BGRA32: case PixelFormat.BGRA64: return "BGRA";
                case PixelFormat.RGBA32: case PixelFormat.RGBA64: return "RGBA";
                case PixelFormat.ARGB32: case PixelFormat.ARGB64: return "ARGB";
            }
            throw new ArgumentException("The engine stand-in has no pixel format " + format + ".");
        }

        internal static uint BitsPerPixel(PixelFormat format)
        {
            if (format == PixelFormat.BW1) return 1;
            bool wide = format == PixelFormat.BW16 || format == PixelFormat.BGR48 || format == PixelFormat.RGB48
                || format == PixelFormat.BGRA64 || format == PixelFormat.RGBA64 || format == PixelFormat.ARGB64;
            return (uint)(Order(format).Length * (wide ? 16 : 8));
        }

        internal static bool HasAlpha(PixelFormat format)
        {
            return format != PixelFormat.BW1 && Order(format).IndexOf('A') >= 0;
        }

        internal static void Read(Frame f, uint x, uint y, ushort[] px)
        {
            int row = (int)(y * f.Stride);
            if (f.Format == PixelFormat.BW1)
            {
                bool white = (f.Data[row + (int)(x / 8)] & (0x80 >> (int)(x % 8))) != 0;
                px[0] = px[1] = px[2] = white ? (ushort)65535 : (ushort)0;
                px[3] = 65535;
                return;
            }
            string order = Order(f.Format);
            int bytes = (int)BitsPerPixel(f.Format) / 8 / order.Length;
            int off = row + (int)x * bytes * order.Length;
            px[3] = 65535;
            for (int c = 0; c < order.Length; ++c, off += bytes)
            {
                ushort v = bytes == 1 ? (ushort)(f.Data[off] * 257) : (ushort)(f.Data[off] | f.Data[off + 1] << 8);
                switch (order[c])
                {
                    case 'L': px[0] = px[1] = px[2] = v; break;
                    case 'R': px[0] = v; break;
                    case 'G': px[1] = v; break;
                    case 'B': px[2] = v; break;
                    case 'A': px[3] = v; break;
                }
            }
        }

        internal static void Write(Frame f, uint x, uint y, ushort[] px)
        {
            int row = (int)(y * f.Stride);
            ushort grey = (ushort)((299 * px[0] + 587 * px[1] + 114 * px[2]) / 1000);
            if (f.Format == PixelFormat.BW1)
            {
                int mask = 0x80 >> (int)(x % 8);
                if (grey >= 32768) f.Data[row + (int)(x / 8)] |= (byte)mask;
                else f.Data[row + (int)(x / 8)] &= (byte)~mask;
                return;
            }
            string order = Order(f.Format);
            int bytes = (int)BitsPerPixel(f.Format) / 8 / order.Length;
            int off = row + (int)x * bytes * order.Length;
            for (int c = 0; c < order.Length; ++c, off += bytes)
            {
                ushort v;
                switch (order[c])
                {
                    case 'R': v = px[0]; break;
                    case 'G': v = px[1]; break;
                    case 'B': v = px[2]; break;
                    case 'A': v = px[3]; break;
                    default: v = grey; break;
                }
                if (bytes == 1) f.Data[off] = (byte)((v + 128) / 257);
                else { f.Data[off] = (byte)v; f.Data[off + 1] = (byte)(v >> 8); }
            }
        }
    }
}
