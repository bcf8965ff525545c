/*
 * Connects the native image library's frames and storages to WPF bitmaps and file-extension
 * handling. Static helpers read or truncate a storage through a stream they release afterwards,
 * map pixel formats in both directions, and flatten alpha through a one-step conversion job. To
 * build a bitmap, a WriteableBitmap is created and locked on the dispatcher thread, its
 * back-buffer pointer is handed back, and the calling thread copies frame pixels into it. Such
 * bitmaps stay locked until the caller runs UnlockForGui.
 */
using System;
using System.Runtime.InteropServices;
using SW = System.Windows;
using SWM = System.Windows.Media;
using SWMI = System.Windows.Media.Imaging;

using LORRONIX.ImageProcessor2.Interop;

namespace LORRONIX.ImageProcessor2
{
	public class WPFInterop
	{
		public delegate void CompletionHandler();
		public delegate bool ApproveDelegate();
		public delegate void ProgressHandler(float ProgressPercent);
		public delegate bool WarningHandler(string Message, ResultCode WarningCode);

		/// <summary>
		/// Progress and warning callbacks both return true for every call; the handler reports one
		/// internal thread and a 1000 ms interval.
		/// </summary>
		private sealed class sync_call_handler: CommonCallbackHandler
		{
			public sync_call_handler() : base(1, 1000)
			{
			}

			public override bool HandleProgress(float PercentCompleted) { return true; }
			public override bool HandleWarning(string WarningString, ResultCode ErrorCode, IParamsContainer AdditionalInfo)
			{
				return true;
			}
		}

		/// <summary>
		/// Packs every argument of create_locked into one value so that it can travel through a
		/// single Dispatcher.Invoke call.
		/// </summary>
		private struct frame_data
		{
			public IImageFrame frame;
			public int width, height;
			public double dpi_x, dpi_y;
			public SWM.PixelFormat wpf_format;

			public frame_data(IImageFrame _frame, int _width, int _height,
				double _dpi_x, double _dpi_y, SWM.PixelFormat _wpf_format)
			{
				frame = _frame;
				width = _width;
				height = _height;
				dpi_x = _dpi_x;
				dpi_y = _dpi_y;
				wpf_format = _wpf_format;
			}
		}

		/// <summary>
		/// A zero in either field makes CreateWThumbnail fall back to equal horizontal and vertical
		/// density.
		/// </summary>
		public struct Resolution
		{
			public double DpiX;
			public double DpiY;

			public Resolution(double dpiX, double dpiY)
			{
				DpiX = dpiX; DpiY = dpiY;
			}
		}

		/// <summary>
		/// Keeps the back-buffer pointer and stride captured at construction, so another thread can
		/// write pixels without touching the WPF object itself.
		/// </summary>
		public class LockedWBitmap
		{
			private SWMI.WriteableBitmap bitmap;
			private IntPtr buffer_pointer;
			private int stride;

			public IntPtr BufferPtr { get { return buffer_pointer; } }
			public int Stride { get { return stride; } }

			/// <summary>
			/// Marks the whole bitmap dirty so WPF redraws it, then unlocks it and returns it. The
			/// field is cleared, so a second call returns null without unlocking again.
			/// AddDirtyRect and Unlock must run on the bitmap's owning thread.
			/// </summary>
			public SWMI.WriteableBitmap UnlockForGui()
			{
				if(bitmap != null)
				{
					bitmap.AddDirtyRect(new SW.Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
					bitmap.Unlock();
				}
				SWMI.WriteableBitmap bm = bitmap;
				bitmap = null;
				return bm;
			}

			public LockedWBitmap(SWMI.WriteableBitmap _bitmap)
			{
				bitmap = _bitmap;
				buffer_pointer = _bitmap.BackBuffer;
				stride = _bitmap.BackBufferStride;
			}
		}

		/// <summary>
		/// The stream's COM wrapper is released in finally, so the reference is dropped even when
		/// GetSize throws. The IsComObject check is needed because ReleaseComObject throws for
		/// managed objects.
		/// </summary>
		public static ulong GetStorageSize(IConstStorage ConstStorage)
		{
			IInputStream read_stream = ConstStorage.UseStream();
			try
			{
				return read_stream.GetSize();
			}
			finally
			{
				if (Marshal.IsComObject(read_stream)) Marshal.ReleaseComObject(read_stream);
			}
		}

		public static ulong GetStorageSize(IMutableStorage MutableStorage)
		{
			IInputOutputStream read_stream = MutableStorage.UseStream();
			try
			{
				return read_stream.GetSize();
			}
			finally
			{
				if (Marshal.IsComObject(read_stream)) Marshal.ReleaseComObject(read_stream);
			}
		}

		/// <summary>
		/// Empties the storage by setting its stream size to zero, releasing the stream as
		/// GetStorageSize does.
		/// </summary>
		public static void TruncateStorage(IMutableStorage MutableStorage)
		{
			IInputOutputStream read_stream = MutableStorage.UseStream();
			try
			{
				read_stream.PutSize(0);
			}
			finally
			{
				if (Marshal.IsComObject(read_stream)) Marshal.ReleaseComObject(read_stream);
			}
		}

		/// <summary>
		/// The limit depends only on process bitness, so a 32-bit process on a 64-bit OS gets the
		/// smaller value. Both products fit in uint.
		/// </summary>
		public static uint DefaultMaxBitmapSize
		{
			get
			{
				//96 pixels per inch - this is what the wpf uses (incorrectly, but whatever)
				//3453.125 x 3453.125 -> maximum square bitmap size in inches on Windows 10 32-bit
				//6906.25 x 6906.25 -> ... on Windows 10 64-bit
				//single bitmap is task-specific, so MaxBitmapSize will be used all across the program
				//16 MB and 128 MB respectively - too big for webcam images, and we need
				//to keep memory consumption as low as possible
				if(!Environment.Is64BitProcess) return 4096 * 4096;
				else return 4096 * 32768;
			}
		}

		/// <summary>
		/// Digits are truncated, not rounded. For example, 0.25 gives 2, 25 % 10 = 5 and 250 % 10 =
		/// 0, so the result is "0.250". Any ratio of 0.999 or more becomes "1".
		/// </summary>
		public static void EncodeCompressionQuality(IParamsContainer EncodingParams, float CompressionRatio)
		{
			string quality;
			if(CompressionRatio < 0.999f)
				quality = "0." + ((int)(CompressionRatio * 10.0f) % 10) + ((int)(CompressionRatio * 100.0f) % 10)
					+ ((int)(CompressionRatio * 1000.0f) % 10);
			else quality = "1";

			EncodingParams.SetValue("Encode.Quality", quality);
		}

		/// <summary>
		/// Bgr32 is reported as BGRA32, so its padding byte is read as alpha. A round trip through
		/// ToWPFFormat therefore yields Bgra32, not Bgr32. Any other WPF format throws.
		/// </summary>
		public static PixelFormat ToHDX4Format(SWM.PixelFormat format)
		{
			if(format == SWM.PixelFormats.Bgr24) return PixelFormat.BGR24;
			if(format == SWM.PixelFormats.Bgra32) return PixelFormat.BGRA32;
			if(format == SWM.PixelFormats.BlackWhite) return PixelFormat.BW1;
			if(format == SWM.PixelFormats.Gray8) return PixelFormat.BW8;
			if(format == SWM.PixelFormats.Gray16) return PixelFormat.BW16;
			if(format == SWM.PixelFormats.Rgb24) return PixelFormat.RGB24;
			if(format == SWM.PixelFormats.Rgb48) return PixelFormat.RGB48;
			if(format == SWM.PixelFormats.Rgba64) return PixelFormat.RGBA64;
			if(format == SWM.PixelFormats.Bgr32) return PixelFormat.BGRA32; //upconvert
			throw new InvalidOperationException("provided Media.PixelFormat is not supported!");
		}

		/// <summary>
		/// Returns null for library formats with no direct WPF equivalent; callers test HasValue to
		/// decide whether a conversion is needed.
		/// </summary>
		public static SWM.PixelFormat? ToWPFFormat(PixelFormat lorronix_format)
		{
			switch(lorronix_format)
			{
				case PixelFormat.BGR24: return SWM.PixelFormats.Bgr24;
				case PixelFormat.BGRA32: return SWM.PixelFormats.Bgra32;
				case PixelFormat.BW1: return SWM.PixelFormats.BlackWhite;
				case PixelFormat.BW8: return SWM.PixelFormats.Gray8;
				case PixelFormat.BW16: return SWM.PixelFormats.Gray16;
				case PixelFormat.RGB24: return SWM.PixelFormats.Rgb24;
				case PixelFormat.RGB48: return SWM.PixelFormats.Rgb48;
				case PixelFormat.RGBA64: return SWM.PixelFormats.Rgba64;
			}
			return null;
		}

		/// <summary>
		/// Formats WPF already accepts come back unchanged. Others map to a WPF-readable order of
		/// the same depth, for example ARGB32 to BGRA32 and BGR48 to RGB48. Formats left unmapped
		/// throw.
		/// </summary>
		public static PixelFormat ToWPFCompatibleHDX4Format(PixelFormat lorronix_format)
		{
			if(ToWPFFormat(lorronix_format).HasValue) return lorronix_format;
			switch(lorronix_format)
			{
				case PixelFormat.BGR48: return PixelFormat.RGB48;
				case PixelFormat.BGRA64: return PixelFormat.RGBA64;
				case PixelFormat.ARGB32: return PixelFormat.BGRA32;
				case PixelFormat.ARGB64: return PixelFormat.RGBA64;
				case PixelFormat.RGBA32: return PixelFormat.BGRA32;
			}
			throw new InvalidOperationException("provided PixelFormat is not supported!");
		}

		public static bool HasAlphaChannel(PixelFormat Format)
		{
			return Format == PixelFormat.ARGB32 || Format == PixelFormat.ARGB64
				|| Format == PixelFormat.BGRA32 || Format == PixelFormat.BGRA64
				|| Format == PixelFormat.RGBA32 || Format == PixelFormat.RGBA64;
		}

		/// <summary>
		/// When the format has alpha, a new BGR24 frame of the same size is created and returned,
		/// and the caller then owns it. Otherwise the input frame itself comes back, so callers
		/// must compare references before releasing anything.
		/// </summary>
		public static IImageFrame ReduceAlphaChannel(IHDX4ImageProcessor2 ImageProcessor,
			IImageFrame TheFrame, SW.Media.Color BackgroundColor)
		{
			uint width, height, stride;
			PixelFormat pixel_format;
			TheFrame.GetMetrics(out width, out height, out stride, out pixel_format);

			if(HasAlphaChannel(pixel_format))
			{
				IJobComposer job_composer = ImageProcessor.CreateJobComposer();
				IAttributeComposer single_op = job_composer.AddTransform("convert", null);
				single_op.SetAttribute("to", "BGR24");
				// The color becomes six hex digits, for example R=255, G=128, B=0 gives "FF-80-00"
				// and then "FF8000".
				string color_str = BitConverter.ToString(
					new byte[] { BackgroundColor.R, BackgroundColor.G, BackgroundColor.B }).Replace("-", "");
				single_op.SetAttribute("alpha-background", color_str);

				single_op.Commit();
				IFrameJob frame_job = job_composer.Commit();
				IImageFrame new_frame = ImageProcessor.CreateImageFrame(width, height, PixelFormat.BGR24);
				frame_job.ExecuteClone(TheFrame, null, new_frame, null, new sync_call_handler());
				return new_frame;
			}

			return TheFrame;
		}

		/// <summary>
		/// Limits the pixel data to MaxByteSize, makes sure the format is one WPF can read, creates
		/// a locked bitmap on the dispatcher, copies pixels from the calling thread, and releases
		/// any frame created along the way. The returned bitmap is still locked.
		/// </summary>
		public static LockedWBitmap CreateWBitmap(SafeDispatcher Dispatcher, IHDX4ImageProcessor2 ImageProcessor,
			IImageFrame ImageFrame, Resolution FrameResolution, ulong MaxByteSize)
		{
			uint width, height, stride;
			PixelFormat pixel_format;
			ImageFrame.GetMetrics(out width, out height, out stride, out pixel_format);
			double dpi_x = FrameResolution.DpiX, dpi_y = FrameResolution.DpiY;

			//reduce geometry if necessary
			IImageFrame frame;
			// Computed in ulong because stride times height can exceed the uint range, for example
			// 40000 × 200000.
			ulong byte_size = (ulong)stride * height;
			if(byte_size <= MaxByteSize)
				frame = ImageFrame;
			else
			{
				// The same factor on both axes shrinks the area by MaxByteSize/byte_size. For
				// example, 64 MB against 16 MB gives 0.5, so 8000×6000 becomes 4000×3000 and 300
				// dpi becomes 150, keeping the physical size.
				double scale = Math.Sqrt(MaxByteSize / (double)byte_size);
				width = (uint)(width * scale); height = (uint)(height * scale);
				frame = ImageProcessor.CreateThumbnail(ImageFrame, Math.Max(width, height), true, null);
				// Metrics are read again because the thumbnail's actual size and stride, not the
				// estimate, decide the bitmap and copy sizes.
				frame.GetMetrics(out width, out height, out stride, out pixel_format);
				dpi_x *= scale; dpi_y *= scale;
			}

			SWM.PixelFormat? target_format = ToWPFFormat(pixel_format);
			if(!target_format.HasValue)
			{
				//make sure we are not accidentally modifying the original copy
				//just in case it is a preview and the original will be needed
				//a thumbnail made above is owned here, so it is converted in place
				if(frame == ImageFrame) frame = frame.Clone(null);
				pixel_format = ToWPFCompatibleHDX4Format(pixel_format);
				((IFrameInternals)frame).ConvertFormatTo(pixel_format, null);
				target_format = ToWPFFormat(pixel_format);
			}

			// The bitmap is created on the dispatcher thread, which then owns it. Only the pointer
			// and stride are used on this thread afterwards.
			LockedWBitmap dest_bitmap = (LockedWBitmap)Dispatcher.Invoke(new create_bitmap_handler(create_locked),
				new frame_data(frame, (int)width, (int)height, dpi_x, dpi_y, target_format.Value));

			// The copy uses the bitmap's stride, which may differ from the frame's, so the library
			// lays rows out to match the destination.
			frame.CopyToBuffer(dest_bitmap.BufferPtr, (UIntPtr)((ulong)dest_bitmap.Stride * height), (uint)dest_bitmap.Stride, null);

			// Only a thumbnail or clone made above is released; the caller's frame stays with the
			// caller.
			if(ImageFrame != frame)
				if (Marshal.IsComObject(frame)) Marshal.ReleaseComObject(frame);

			return dest_bitmap;
		}

		/// <summary>
		/// Always makes a thumbnail of ThumbnailSize and converts it in place when needed, since
		/// this method owns it. The density ratio is carried into the bitmap. For example, DpiX 300
		/// and DpiY 150 with size 256 give 512 by 256 dpi.
		/// </summary>
		internal static LockedWBitmap CreateWThumbnail(SafeDispatcher Dispatcher, IHDX4ImageProcessor2 ImageProcessor,
			IImageFrame ImageFrame, Resolution FrameResolution, uint ThumbnailSize)
		{
			LockedWBitmap dest_bitmap = null;

			IImageFrame thumbnail_frame = ImageProcessor.CreateThumbnail(ImageFrame, ThumbnailSize, true, null);
			uint width, height, stride;
			PixelFormat pixel_format;
			thumbnail_frame.GetMetrics(out width, out height, out stride, out pixel_format);

			//make sure format is readable by wpf
			SWM.PixelFormat? converted_format = ToWPFFormat(pixel_format);
			if (converted_format == null)
            {
				pixel_format = ToWPFCompatibleHDX4Format(pixel_format);
				((IFrameInternals)thumbnail_frame).ConvertFormatTo(pixel_format, null);
				converted_format = ToWPFFormat(pixel_format);
			}

			//wpfs screw up pixel density derivation - in most real-world scenarios these values are equal
			//to 1 - in some cases even 0 (e.g. spectra images)
			double wpf_custom_adj = FrameResolution.DpiX != 0 && FrameResolution.DpiY != 0 ?
				FrameResolution.DpiX / FrameResolution.DpiY : 1.0;

			dest_bitmap = (LockedWBitmap)Dispatcher.Invoke(
				new create_bitmap_handler(create_locked), new frame_data(thumbnail_frame,
				(int)width, (int)height, wpf_custom_adj * ThumbnailSize, ThumbnailSize, converted_format.Value));
			thumbnail_frame.CopyToBuffer(dest_bitmap.BufferPtr, (UIntPtr)((ulong)dest_bitmap.Stride * height),
				(uint)dest_bitmap.Stride, null);
			// The thumbnail is always created here, so it is always released, but only after its
			// pixels are copied.
			if (Marshal.IsComObject(thumbnail_frame)) Marshal.ReleaseComObject(thumbnail_frame);

			return dest_bitmap;
		}

		/// <summary>
		/// Runs one histogram job in place on the frame and writes its results into a fresh
		/// metadata object, which the caller receives. CallbackHandler receives the job's
		/// callbacks.
		/// </summary>
		public static IImageMetadata CalculateHistogram(IHDX4ImageProcessor2 ImageProcessor,
			IImageFrame ImageFrame, ICallbackHandler CallbackHandler)
		{
			IJobComposer job_composer = ImageProcessor.CreateJobComposer();
			job_composer.AddTransform("calculate-histogram", null).Commit();
			IImageMetadata output = ImageProcessor.CreateEmptyImageMetadata();
			job_composer.Commit().ExecuteInplace(ImageFrame, output, CallbackHandler);
			return output;
		}

		/// <summary>
		/// Returns a new lowercase array without dots on each call. Some entries, such as "dib",
		/// "jpe" and "jfif", are not recognized by GetFormatFromPath. Any format not listed throws.
		/// </summary>
		public static string[] GetAllFormatExtensions(ImageFileFormat FileFormat)
		{
			switch(FileFormat)
			{
                case ImageFileFormat.Bmp: return new string[] { "bmp", "dib" };
                case ImageFileFormat.Icon: return new string[] { "ico" };
				case ImageFileFormat.Jpeg: return new string[] { "jpg", "jpeg", "jpe", "jfif" };
				case ImageFileFormat.Gif: return new string[] { "gif" };
				case ImageFileFormat.Png: return new string[] { "png" };
				case ImageFileFormat.Tiff: return new string[] { "tif", "tiff" };
				case ImageFileFormat.Jpeg_xr: return new string[] { "jxr", "hdp", "wdp" };
				//https://en.wikipedia.org/wiki/Raw_image_format
				case ImageFileFormat.Raw: return new string[] {
					"raw", "orf", "3fr", "raf", "nrw", "dng", "arw", "nef",
					"x3f", "srw", "pef", "rw2", "mrw", "mdc", "mef", "cr2", "dcr",
					"erf", "crw", "mos", "sr2",
				};
			}

			throw new InvalidOperationException("unknown format is not associated with an extension!");
		}
		/// <summary>
		/// Returns true if we know the file and we know that 
		/// the file does not have compatible format.
		/// </summary>
		/// <param name="FilePath"></param>
		/// <returns></returns>
		public static bool SuggestAlternateLoader(string FilePath)
		{
			// The extension is the text after the last dot, lowercased. A path without a dot, or
			// ending in one, returns false. A dot only in a folder name gives text such as
			// "b\file", which matches nothing.
			int pos = FilePath.LastIndexOf('.');
			if(pos != -1 && pos + 1 < FilePath.Length) //has extension
			{
				string ext = FilePath.Substring(pos + 1).ToLower();
				switch(ext)
				{
					case "dng":
					case "x3f":
					case "mrw":
					case "mdc":
					case "mef":
					case "dcr":
					case "erf":
					case "mos":
					case "sr2":
						return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Parses the extension the same way as SuggestAlternateLoader. A missing or unlisted
		/// extension returns Unknown.
		/// </summary>
		public static ImageFileFormat GetFormatFromPath(string FilePath)
		{
			int pos = FilePath.LastIndexOf('.');
			if(pos != -1 && pos + 1 < FilePath.Length) //has extension
			{
				string ext = FilePath.Substring(pos + 1).ToLower();
				switch(ext)
				{
					case "bmp": return ImageFileFormat.Bmp;
                    case "ico": return ImageFileFormat.Icon;
					case "jpg":
					case "jpeg": return ImageFileFormat.Jpeg;
					case "png": return ImageFileFormat.Png;
					case "gif": return ImageFileFormat.Gif;
					case "tiff":
					case "tif": return ImageFileFormat.Tiff;
					case "jxr":
					case "hdp":
					case "wdp": return ImageFileFormat.Jpeg_xr;
					case "raw":
					case "orf":
					case "3fr":
					case "raf":
					case "nrw":
					case "dng":
					case "arw":
					case "nef":
					case "cr2":
					case "x3f":
					case "srw":
					case "pef":
					case "rw2":
					case "mrw":
					case "mdc":
					case "mef":
					case "dcr":
					case "erf":
					case "crw":
					case "mos":
					case "sr2":
						return ImageFileFormat.Raw;
				}

				return ImageFileFormat.Unknown;
			}
			return ImageFileFormat.Unknown;
		}

		/// <summary>
		/// Gives one extension with its leading dot. Icon, Raw and Unknown get an empty string, so
		/// appending the result adds nothing.
		/// </summary>
		public static string GetExtension(ImageFileFormat FileFormat)
		{
			switch(FileFormat)
			{
				case ImageFileFormat.Bmp: return ".bmp";
                case ImageFileFormat.Jpeg: return ".jpg";
				case ImageFileFormat.Png: return ".png";
				case ImageFileFormat.Gif: return ".gif";
				case ImageFileFormat.Tiff: return ".tif";
				case ImageFileFormat.Jpeg_xr: return ".jxr";
			}

			//we don't need raw
			return "";
		}

		private delegate LockedWBitmap create_bitmap_handler(frame_data data);
		/// <summary>
		/// Must run on the thread meant to own the bitmap. CreateWBitmap and CreateWThumbnail route
		/// it through the dispatcher, while CopyContent calls it directly.
		/// </summary>
		private static LockedWBitmap create_locked(frame_data data)
		{
			try
			{
				SWMI.WriteableBitmap wb = new SWMI.WriteableBitmap(data.width, data.height, data.dpi_x, data.dpi_y, data.wpf_format, null);
				LockedWBitmap dest_bitmap = new LockedWBitmap(wb);
				// Locking after the wrapper is built is fine because BackBuffer and its stride can
				// be read whether or not the bitmap is locked.
				wb.Lock();
				return dest_bitmap;
			}
			catch(Exception)
			{
				// On failure, a full collection runs before the original exception is rethrown
				// with its stack intact.
				GC.Collect();
				throw;
			}
		}

		/// <summary>
		/// Runs entirely on the current thread, which must own Destination when it is reused. The
		/// source must already have a WPF format, because Value on a null format throws
		/// InvalidOperationException.
		/// </summary>
		public static void CopyContent(IImageFrame Source, Resolution SourceResolution, ref SWMI.WriteableBitmap Destination, ulong MaxByteSize)
		{
			uint width, height, stride;
			PixelFormat pixel_format;
			Source.GetMetrics(out width, out height, out stride, out pixel_format);
			// An existing bitmap with the same pixel size is refilled under its own lock, avoiding
			// a new allocation.
			if(Destination != null && Destination.PixelWidth == width && Destination.PixelHeight == height)
			{
				Destination.Lock();
				Source.CopyToBuffer(Destination.BackBuffer, (UIntPtr)((ulong)Destination.BackBufferStride * height),
					(uint)Destination.BackBufferStride, null);
				Destination.AddDirtyRect(new SW.Int32Rect(0, 0, (int)width, (int)height));
				Destination.Unlock();
			}
			else
			{
				// Otherwise a new bitmap is built here, filled, unlocked, and stored through the
				// ref parameter.
				LockedWBitmap dest_bitmap = create_locked(new frame_data(Source, (int)width, (int)height, SourceResolution.DpiX, SourceResolution.DpiY, ToWPFFormat(pixel_format).Value));
				Source.CopyToBuffer(dest_bitmap.BufferPtr, (UIntPtr)((ulong)dest_bitmap.Stride * height), (uint)dest_bitmap.Stride, null);
				Destination = dest_bitmap.UnlockForGui();
			}
		}
	}
}
