/*
 * Loads an image on a background task and hands its decoded frames to a WPF-side subclass.
 * StartLoading runs the blocking serializer load, which calls back into image_receiver for each
 * frame and into callback_handler for progress and warnings. Those callbacks run off the
 * dispatcher thread and marshal to it, synchronously for approval, warnings and frame delivery,
 * asynchronously for progress and completion. All threads share the volatile user_canceled flag,
 * which SignalCancelation or a rejected warning sets and every stage checks. A loader starts only
 * once and can be chained behind a previous operation, which is told to cancel first.
 */
namespace LORRONIX.ImageProcessor2
{
	using WPF = System.Windows;
	using System;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using System.Runtime.InteropServices;
	using IHDX4ImageProcessor2 = Interop.IHDX4ImageProcessor2;
	using IStorageManager = Interop.IStorageManager;
	using IImageSerializer = Interop.IImageSerializer;
	using IImageReceiver = Interop.IImageReceiver;
	using IImageMetadata = Interop.IImageMetadata;
	using IImageFrame = Interop.IImageFrame;
	using IConstStorage = Interop.IConstStorage;
	using IParamsContainer = Interop.IParamsContainer;
	using ImageFileFormat = Interop.ImageFileFormat;
	using PixelFormat = Interop.PixelFormat;
	using ResultCode = Interop.ResultCode;
	using CommonCallbackHandler = Interop.CommonCallbackHandler;
	using ICallbackHandler = Interop.ICallbackHandler;

	public abstract class AsyncImageLoader : CancelableOperation
	{
		/// <summary>
		/// Compared against COMException.ErrorCode to tell an aborted load and an over-size image
		/// apart from other failures.
		/// </summary>
		const int error_aborted = unchecked((int)0xA0000100);
		const int error_image_too_large = unchecked((int)0xA0000200);

		protected SafeDispatcher dispatcher;
		IHDX4ImageProcessor2 image_processor;
		protected IImageSerializer serializer;
		ImageFileFormat imagefile_format;
		IConstStorage data_storage;
		bool decode_metadata;
		/// <summary>
		/// Volatile because it is set on the dispatcher thread and polled on the loader and
		/// callback threads.
		/// </summary>
		volatile bool user_canceled;
		/// <summary>
		/// The storage size is kept as two 32-bit volatile halves, since a ulong field cannot be
		/// volatile; InputStorageSize joins them back together.
		/// </summary>
		volatile uint storage_size_low;
		volatile uint storage_size_high;
		protected ICallbackHandler handler;
		/// <summary>
		/// Stays null until StartLoading; a non-null value marks the loader as started.
		/// </summary>
		Task loading_task = null;
		/// <summary>
		/// True only when the URI constructor opened the storage itself, so the loader closes only
		/// storage it owns.
		/// </summary>
		bool autoclose;
		IStorageManager storage_manager;
		Uri storage_url;
		ulong max_bitmap_size;

		public event WPFInterop.ProgressHandler LoadingProgressed;
		public event WPFInterop.CompletionHandler LoadingSucceeded;
		public event WPFInterop.CompletionHandler LoadingCanceled;

		public ulong InputStorageSize
		{
			// Example: low 0x10 and high 0x1 give 0x1_0000_0010.
			get { return storage_size_low | (((ulong)storage_size_high) << 32); }
		}

		protected abstract void HandleError(Exception Error);
		protected virtual bool HandleWarning(string Message, ResultCode WarningCode)
		{
			// Approves every warning by default; a subclass returning false turns the warning into
			// a cancelation.
			return true;
		}

		/// <summary>
		/// Runs on the dispatcher thread once per frame. The returned flags select which of frame,
		/// bitmap and thumbnail are produced, and ThumbnailSize is passed on to thumbnail creation.
		/// </summary>
		protected abstract ApprovalOptions Approve(uint Idx, uint Width, uint Height, PixelFormat HDX4PixelFormat,
			System.Windows.Media.PixelFormat? WPFPixelFormat, IImageMetadata Metadata, out uint ThumbnailSize);

		protected virtual void ReceiveGlobalInfo(uint FrameCount, IImageMetadata GlobalMetadata)
		{ }
		/// <summary>
		/// Runs on the loader thread, not the dispatcher, before the frame metrics are read, so a
		/// replaced frame or metadata is what gets converted.
		/// </summary>
		protected virtual void AsyncBeforeReceive(uint Idx, ref IImageFrame ImageFrame, ref IImageMetadata Metadata)
		{ }
		/// <summary>
		/// Runs on the dispatcher thread; ImageFrame, Bitmap and Thumbnail are each null unless the
		/// matching approval flag was set.
		/// </summary>
		protected abstract void ReceiveFrame(uint Idx, IImageMetadata Metadata, IImageFrame ImageFrame,
			 WriteableBitmap Bitmap, WriteableBitmap Thumbnail);
		protected virtual void ReceiveUnknownMetadata(IImageMetadata UnknownMetadata)
		{ }

		public Task CurrentTask
		{
			get { return loading_task; }
		}

		class callback_handler : CommonCallbackHandler
		{
			AsyncImageLoader load_processor;

			public callback_handler(AsyncImageLoader _load_processor, uint MaxInternalThreads, uint CallbackInterval)
				: base(MaxInternalThreads, CallbackInterval)
			{
				load_processor = _load_processor;
			}

			/// <summary>
			/// Progress is posted without waiting, so the decoder is not held up by the UI; once
			/// cancelation is flagged it returns false instead.
			/// </summary>
			public override bool HandleProgress(float estimate_percent)
			{
				if (load_processor.user_canceled)
					return false;

				load_processor.dispatcher.AsyncInvoke(() => { load_processor.LoadingProgressed?.Invoke(estimate_percent); });

				return true;
			}

			public override bool HandleWarning(string warning_message, ResultCode warning_code, IParamsContainer additional_info)
			{
				if (load_processor.user_canceled)
					return false;

				// Blocks until the dispatcher decides. The flag is checked again inside because it
				// can change while the call waits, and a rejection sets it so later progress and
				// warnings also return false.
				return (bool)load_processor.dispatcher.Invoke(
					new WPFInterop.WarningHandler((string message, ResultCode code) =>
					{
						if (load_processor.user_canceled)
							return false;

						bool approved = load_processor.HandleWarning(message, code);
						if (!approved)
							load_processor.user_canceled = true;

						return approved;
					}),
					warning_message,
					warning_code);
			}
		}

		// Frame recipient class
		class image_receiver : IImageReceiver
		{
			AsyncImageLoader load_processor;
			delegate ApprovalOptions FrameApprover();
			/// <summary>
			/// These carry one frame's approval, metadata and thumbnail size from ApproveFrame to
			/// the following ReceiveFrame.
			/// </summary>
			ApprovalOptions last_approval;
			IImageMetadata last_metadata;
			uint last_thumbsize;

			public image_receiver(AsyncImageLoader async_loader)
			{
				load_processor = async_loader;
			}

			public bool ApproveFrame(uint Index, uint Width, uint Height, PixelFormat Format, IImageMetadata Metadata,
				IParamsContainer AdditionalInfo)
			{
				last_thumbsize = 0;

				// Invoke blocks the decoder thread until the subclass has approved or rejected the
				// frame.
				last_approval = (ApprovalOptions)load_processor.dispatcher.Invoke(
					new FrameApprover(() => load_processor.Approve(Index, Width, Height, Format,
						WPFInterop.ToWPFFormat(Format), Metadata, out last_thumbsize)));

				// A rejected frame returns before last_metadata is updated or unknown metadata is
				// forwarded.
				if (last_approval == ApprovalOptions.Reject)
					return false;

				last_metadata = Metadata;

				if (AdditionalInfo != null)
				{
					IImageMetadata unknown_metadata = AdditionalInfo.GetReference("Decode.Frame.UnknownMetadata") as
						IImageMetadata;

					// Unknown metadata is posted asynchronously and may arrive before or after the
					// frame itself.
					if (unknown_metadata != null)
						load_processor.dispatcher.AsyncInvoke(
							() => load_processor.ReceiveUnknownMetadata(unknown_metadata));
				}

				return last_approval != ApprovalOptions.Reject;
			}

			public void ReceiveFrame(uint idx, IImageFrame ImageFrame)
			{
				try
				{
					// May swap the frame and metadata through ref before anything below reads
					// them.
					load_processor.AsyncBeforeReceive(idx, ref ImageFrame, ref last_metadata);

					// Get parameters from frame
					uint width, height, stride;
					PixelFormat format;
					ImageFrame.GetMetrics(out width, out height, out stride, out format);

					// One resolution, read from the frame metadata, is applied to both the bitmap
					// and the thumbnail.
					ResolutionReader rr = new ResolutionReader(last_metadata);
					WPFInterop.Resolution bitmap_resolution = rr.Resolution;

					Task<WPFInterop.LockedWBitmap> bmp_task = null;

					// Create WPF WriteableBitmap
					if ((last_approval & ApprovalOptions.Bitmap) != 0)
					{
						// The full bitmap is built on a separate task while this thread builds the
						// thumbnail; Result below waits for it.
						bmp_task = new Task<WPFInterop.LockedWBitmap>(
							() => WPFInterop.CreateWBitmap(load_processor.dispatcher,
								load_processor.image_processor, ImageFrame, bitmap_resolution,
								load_processor.max_bitmap_size));
						bmp_task.Start();
					}

					WPFInterop.LockedWBitmap wpf_thumbnail = null;

					if ((last_approval & ApprovalOptions.Thumbnail) != 0)
						wpf_thumbnail = WPFInterop.CreateWThumbnail(load_processor.dispatcher,
							load_processor.image_processor, ImageFrame, bitmap_resolution,
							last_thumbsize);

					WPFInterop.LockedWBitmap wpf_bitmap = bmp_task?.Result;

					// Synchronous delivery, so the subclass has the frame before the decoder moves
					// on; nothing is delivered once canceled.
					load_processor.dispatcher.Invoke(() =>
					{
						if (!load_processor.user_canceled)
							load_processor.ReceiveFrame(idx,
								last_metadata,
								(last_approval & ApprovalOptions.Frame) != 0 ? ImageFrame : null,
								wpf_bitmap != null ? wpf_bitmap.UnlockForGui() : null,
								wpf_thumbnail != null ? wpf_thumbnail.UnlockForGui() : null);
					});
				}
				finally
				{
					// Without the Frame flag the subclass never receives the COM frame, so it is
					// released here, even after an exception; with the flag, it passes to the
					// subclass.
					if ((last_approval & ApprovalOptions.Frame) == 0)
						if (Marshal.IsComObject(ImageFrame)) Marshal.ReleaseComObject(ImageFrame);
				}
			}

			public void ReceiveGlobalInfo(uint FrameCount, IImageMetadata GlobalMetadata)
			{
				// Global info reaches the subclass only when metadata decoding was requested.
				if (load_processor.decode_metadata)
					load_processor.dispatcher.Invoke(() =>
						load_processor.ReceiveGlobalInfo(FrameCount, GlobalMetadata));
			}
		}

		/// <summary>
		/// Creates object to asynchronously load a single image.
		/// </summary>
		/// <param name="Dispatcher">The main thread's <see cref="SafeDispatcher"/></param>
		/// <param name="ImageProcessor">ImageProcessor instance</param>
		/// <param name="Serializer">ImageSerializer instance</param>
		/// <param name="ImageFileFormat">Expected/preferred Image File Format.</param>
		/// <param name="Storage"><see cref="IConstStorage"/> pointing to image file</param>
		/// <param name="DecodeMetadata">Whether to decode metadata, in addition to image content</param>
		/// <param name="MaxBitmapSize">Maximum number of pixels to decode. If bitmap is to large, it will be resized. 0 for the default limit.</param>
		/// <param name="MaxInternalThreads">Limits the number of used helper threads used by ImageProcessor.</param>
		public AsyncImageLoader(SafeDispatcher Dispatcher, IHDX4ImageProcessor2 ImageProcessor, IImageSerializer Serializer,
			ImageFileFormat ImageFileFormat, IConstStorage Storage, bool DecodeMetadata = true,
			ulong MaxBitmapSize = 0, uint MaxInternalThreads = 2, uint msCallbackInterval = 200)
		{
			// The caller keeps ownership of Storage: autoclose stays false and no storage manager
			// is created.
			dispatcher = Dispatcher;
			image_processor = ImageProcessor;
			serializer = Serializer;
			imagefile_format = ImageFileFormat;
			data_storage = Storage;
			handler = new callback_handler(this, MaxInternalThreads, msCallbackInterval);
			decode_metadata = DecodeMetadata;
			// A MaxBitmapSize of 0 selects WPFInterop.DefaultMaxBitmapSize.
			max_bitmap_size = MaxBitmapSize > 0 ? MaxBitmapSize : WPFInterop.DefaultMaxBitmapSize;
		}

		/// <summary>
		/// Creates object to asynchronously load a single image.
		/// </summary>
		/// <param name="Dispatcher">The main thread's <see cref="SafeDispatcher"/></param>
		/// <param name="ImageProcessor">ImageProcessor instance</param>
		/// <param name="ResourceIdentifier">Valid URI with "file" or "http" schema</param>
		/// <param name="DecodeMetadata">Whether to decode metadata, in addition to image content</param>
		/// <param name="MaxBitmapSize">Maximum number of pixels to decode. If bitmap is to large, it will be resized. 0 for the default limit.</param>
		/// <param name="MaxInternalThreads">Limits the number of used helper threads used by ImageProcessor.</param>
		public AsyncImageLoader(SafeDispatcher Dispatcher, IHDX4ImageProcessor2 ImageProcessor,
			Uri ResourceIdentifier, bool DecodeMetadata = true, ulong MaxBitmapSize = 0,
			uint MaxInternalThreads = 2, uint msCallbackInterval = 200)
		{
			dispatcher = Dispatcher;
			image_processor = ImageProcessor;
			serializer = ImageProcessor.CreateImageSerializer();
			// The expected format is derived from the local path of the URI.
			imagefile_format = WPFInterop.GetFormatFromPath(ResourceIdentifier.LocalPath);
			handler = new callback_handler(this, MaxInternalThreads, msCallbackInterval);
			storage_manager = ImageProcessor.CreateStorageManager();
			storage_url = ResourceIdentifier;

			// File URIs are opened directly; other URIs are opened as URLs and are given the
			// callback handler.
			if (ResourceIdentifier.IsFile)
				data_storage = storage_manager.OpenFileForReading(ResourceIdentifier.LocalPath, uint.MaxValue, uint.MaxValue, null);
			else
				data_storage = storage_manager.OpenURLForReading(ResourceIdentifier.AbsoluteUri, handler, uint.MaxValue, uint.MaxValue, null);

			autoclose = true;
			decode_metadata = DecodeMetadata;
			max_bitmap_size = MaxBitmapSize > 0 ? MaxBitmapSize : WPFInterop.DefaultMaxBitmapSize;
		}

		/// <summary>
		/// Always posted to the dispatcher; the cancel flag at that moment picks which event fires.
		/// </summary>
		void on_completion()
		{
			if (!user_canceled)
				LoadingSucceeded?.Invoke();
			else
				LoadingCanceled?.Invoke();
		}

		/// <summary>
		/// Starts the image loading process
		/// </summary>
		public void StartLoading(CancelableOperation PreviousOperation, bool PrioterizeRawLoader)
		{
			// A loader is single-use; a second call throws even if the first load has finished.
			if (loading_task != null)
				throw new InvalidOperationException("AsyncImageLoader.StartProcessing is not allowed to be called more than once!");
			
			Action loading_action = () =>
			{
				try
				{
					// Catches a cancelation that arrived before the work began, for example while
					// waiting behind a previous operation.
					if (user_canceled)
					{
						if (autoclose)
							data_storage.Close();
						dispatcher.AsyncInvoke(() => { on_completion(); });
						return;
					}

					// Try to get storage size
					try
					{
						ulong ssize = WPFInterop.GetStorageSize(data_storage);

						// Example: a size of 0x1_0000_0010 stores high 0x1 and low 0x10.
						storage_size_low = (uint)((ssize >> 0) & 0xFFFFFFFF);
						storage_size_high = (uint)((ssize >> 32) & 0xFFFFFFFF);
					}
					catch (COMException exc)
					{
						// The storage is closed here only for the canceled return below; a rethrow
						// reaches the outer handlers, which close it.
						if (autoclose && exc.ErrorCode == error_aborted && user_canceled)
							data_storage.Close();

						// Only an abort during a canceled load ends quietly as a cancelation; any
						// other failure is rethrown to the outer handlers.
						if (exc.ErrorCode == error_aborted)
						{
							if (user_canceled)
							{
								dispatcher.AsyncInvoke(() => { on_completion(); });
								return;
							}
							else
								throw;
						}
						else
							throw;
					}

					// Checked again because reading the size can take a while and a cancel may
					// arrive meanwhile.
					if (user_canceled)
					{
						if (autoclose)
							data_storage.Close();
						dispatcher.AsyncInvoke(() => { on_completion(); });
						return;
					}

					IParamsContainer pc = null;

					// Preferring the raw decoder sets both a params entry and the Raw format
					// below.
					if (PrioterizeRawLoader)
					{
						pc = image_processor.CreateEmptyParamsContainer();
						pc.SetValue("Decode.PreferRawDecoder", "true");
					}

					// Load image, blocking
					serializer.LoadFromStorage(data_storage, PrioterizeRawLoader
						? ImageFileFormat.Raw : imagefile_format,
						decode_metadata, new image_receiver(this), pc, handler);

					if (autoclose)
						data_storage.Close();

					dispatcher.AsyncInvoke(() => { on_completion(); });
				}
				catch (COMException com_exc)
				{
					if (autoclose)
						data_storage.Close();

					// An image-too-large failure is reported like any other error, unless the load
					// was canceled, which ends it as a cancelation.
					if (com_exc.ErrorCode != error_image_too_large || !user_canceled)
						dispatcher.AsyncInvoke(() => HandleError(com_exc));
					else
						dispatcher.AsyncInvoke(() => { on_completion(); });
				}
				catch (Exception ex)
				{
					// Non-COM failures are always reported through HandleError, even when the load
					// was canceled.
					if (autoclose)
						data_storage.Close();

					dispatcher.AsyncInvoke(() => HandleError(ex));
				}
			};

			// The previous operation is told to cancel, and this load runs after its task ends,
			// whether it succeeded, faulted or was canceled.
			if (PreviousOperation != null && PreviousOperation.CurrentTask != null)
			{
				PreviousOperation.SignalCancelation();

				loading_task = PreviousOperation.CurrentTask.ContinueWith((Task previous) =>
					loading_action());
			}
			else
			{
				loading_task = new Task(loading_action);
				loading_task.Start();
			}
		}

		/// <summary>
		/// Send signal to cancel loading task
		/// </summary>
		public void SignalCancelation()
		{
			// Only sets the flag; work stops at the next check or callback, and a canceled load
			// finishes through LoadingCanceled.
			user_canceled = true;
		}

		/// <summary>
		/// Get image processor instance containing received image
		/// </summary>
		public IHDX4ImageProcessor2 TheImageProcessor
		{
			get { return image_processor; }
		}
	}
}
