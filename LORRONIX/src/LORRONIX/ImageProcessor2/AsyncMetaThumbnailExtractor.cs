namespace LORRONIX.ImageProcessor2
{
	using LORRONIX.ImageProcessor2.Interop;
	using System;
	using System.Threading.Tasks;
	using System.Windows;

	/// <summary>
	/// Metadata and thumbnail extractor (ascynchronous operation).
	/// </summary>
	public abstract class AsyncMetaThumbnailExtractor : CancelableOperation
	{
		/// <summary>
		/// Callback parameters for extracting a metadata object and a thumbnail of an image.
		/// </summary>
		public delegate void MetadataExtractedHandler(object Tag, Uri FilePath, IImageMetadata Metadata);

		/// <summary>
		/// Callback for extracting a thumbnail of an image.
		/// </summary>
		public delegate void ThumbnailExtractedHandler(object Tag, Uri FilePath, System.Windows.Media.Imaging.WriteableBitmap Thumbnail);

		/// <summary>
		/// Callback for handling an error for a particular file extraction.
		/// </summary>
		protected abstract bool HandleExtractionError(object Tag, UInt32 Index, Uri FilePath, Exception Error);

		/// <summary>
		/// An async callback when the thumbnail has been extracted.
		/// </summary>
		public event ThumbnailExtractedHandler ThumbnailExtracted;

		/// <summary>
		/// An async callback when the metadata has been extracted.
		/// </summary>
		public event MetadataExtractedHandler MetadataExtracted;

		/// <summary>
		/// Callback for the end of the extraction operation if it ran to completion.
		/// </summary>
		public delegate void ExtractionEndHandler(object Tag);

		/// <summary>
		/// An async callback when the extraction is done and completed.
		/// </summary>
		public event ExtractionEndHandler ExtractionCompleted;

		/// <summary>
		/// An async callback when the extraction is done and canceled.
		/// </summary>
		public event ExtractionEndHandler ExtractionCanceled;

		#region protected data
		/// <summary>
		/// Dispatcher for the GUI thread - required for thread safety.
		/// </summary>
		protected SafeDispatcher dispatcher;

		/// <summary>
		/// Image processor interface - so that we do not have to spin up the library multiple times.
		/// </summary>
		private IHDX4ImageProcessor2 image_processor;

		/// <summary>
		/// Serializer to read the compression header - so that we do not have to spin up the library multiple times.
		/// </summary>
		protected IImageSerializer serializer = null;

		/// <summary>
		/// Storage manager to get active frame - so that we do not have to spin up the library multiple times.
		/// </summary>
		protected IStorageManager storage_manager = null;
		#endregion

		#region Extraction Task
		/// <summary>
		/// COM error code reported by MTP devices on disconnect or removal.
		/// </summary>
		private const int mtp_generic_error = unchecked((int)0xA0000200);

		/// <summary>
		/// Parameters related to each file to extract
		/// </summary>
		struct uri_work
		{
			/// <summary>
			/// The full path and file name of the image file.
			/// </summary>
			public Uri file_path;

			/// <summary>
			/// Weather or not to perform this extraction or not.
			/// </summary>
			public bool meta_extracted;

			/// <summary>
			/// Weather or not to perform this extraction or not.
			/// </summary>
			public bool thumb_extracted;
		};

		/// <summary>
		/// Each call chains a new run onto this task, so runs execute one after another and never
		/// overlap.
		/// </summary>
		private Task extract_task = null;
		/// <summary>
		/// Volatile because the GUI thread sets it through SignalCancelation while the worker reads
		/// it between files and in the progress and warning callbacks.
		/// </summary>
		private volatile bool user_canceled = false;

		/// <summary>
		/// Construct a metadata and thumbnail extractor.
		/// </summary>
		/// <param name="Dispatcher">Dispatcher for the GUI thread.</param>
		/// <param name="ImageProcessor">Image processor interface to use.</param>
		public AsyncMetaThumbnailExtractor(SafeDispatcher Dispatcher, IHDX4ImageProcessor2 ImageProcessor)
		{
			dispatcher = Dispatcher;
			image_processor = ImageProcessor;
			// The serializer and storage manager are created once here and reused for every file
			// in every run.
			serializer = ImageProcessor.CreateImageSerializer();
			storage_manager = ImageProcessor.CreateStorageManager();
		}

		/// <summary>
		/// Common callback handler for extractions.
		/// </summary>
		class callback_handler : CommonCallbackHandler
		{
			private AsyncMetaThumbnailExtractor extract_processor = null;
			
			/// <summary>
			/// Construct the callback handler to include communication with the calling image processor instance.
			/// </summary>
			/// <param name="_extract_processor">The calling extraction processor instance.</param>
			/// <param name="MaxInternalThreads">Max number of internal threads to allow to run simutaneously.</param>
			public callback_handler(AsyncMetaThumbnailExtractor _extract_processor, uint MaxInternalThreads) : base(MaxInternalThreads)
			{
				extract_processor = _extract_processor;
			}
			
			/// <summary>
			/// Callback for progress updates.
			/// </summary>
			/// <param name="estimate_percent">Estimated percent complete.</param>
			/// <returns>Returns true to continue and false to stop.</returns>
			public override bool HandleProgress(float estimate_percent)
			{
				// Returning false asks the library to stop the current file, so a cancel takes
				// effect inside a long extraction, not only between files.
				if (extract_processor.user_canceled)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Callback for warning messages.
			/// </summary>
			/// <param name="warning_message">Text nessage from HDX warning.</param>
			/// <param name="warning_code">Warning code.</param>
			/// <param name="additional_info">Additional information about the warning in the form of the parameter contiainer (may be null).</param>
			/// <returns></returns>
			public override bool HandleWarning(string warning_message, ResultCode warning_code, IParamsContainer additional_info)
			{
				// A warning during a canceled run stops the extraction instead of continuing.
				if (extract_processor.user_canceled)
				{
					return false; // quit
				}

				return true;
			}
		}//endof callback_handler

		/// <summary>
		/// Actual task for extracting metadata and/or thumbnails
		/// </summary>
		/// <param name="tag">User tag to pass through on each callback</param>
		/// <param name="uri_worklist">List of files to process</param>
		/// <param name="call_handler">The callback handler to use during processing</param>
		/// <param name="max_width_height">The maximim thumbnail width (or height) to extract</param>
		/// <param name="fast_only">Whether we should extract thumbnails from fast_only image compression formats (owom, dng) or not</param>
		/// <returns></returns>
		private bool extract_thumbnails(object tag, uri_work[] uri_worklist, callback_handler call_handler, UInt32 max_width_height, bool fast_only)
		{
			for (int i = 0; i < uri_worklist.Length; ++i)
			{
				try
				{
					// Cancel is checked before each file, after extraction and at the end of the
					// item, and each exit posts on_completion so exactly one end event fires.
					if (user_canceled)
					{
						dispatcher.AsyncInvoke(new Action(delegate ()
						{
							on_completion(tag);
						}));
						return false;
					}

					IImageMetadata metadata = null;

					// A flag that is already true means this part was delivered by an earlier pass
					// or was never requested, so the second pass retries only what is missing.
					bool needs_metadata = !uri_worklist[i].meta_extracted;
					bool needs_thumbnails = !uri_worklist[i].thumb_extracted;

					if (needs_metadata)
					{
						metadata = image_processor.CreateEmptyImageMetadata();
					}

					Uri curr_path = uri_worklist[i].file_path;

					IImageFrame _tb = null;
					if (needs_metadata || needs_thumbnails)
					{
						// One call fills the metadata and returns the thumbnail; metadata is null
						// when only a thumbnail is wanted.
						_tb = 
							serializer.ExtractThumbnailFromFile(
								curr_path.LocalPath, 
								image_processor, 
								storage_manager, 
								metadata, 
								call_handler, 
								max_width_height, 
								fast_only, 
								null);

						if (user_canceled)
						{
							dispatcher.AsyncInvoke(new Action(delegate ()
							{
								on_completion(tag);
							}));
							return false;
						}
					}

					// Metadata with no entries is treated as not found, so the slow pass tries the
					// file again.
					if (needs_metadata && metadata.CountData() > 0)
					{
						// The flag is written through the array index because uri_work is a
						// struct; a copy would not carry the result to the second pass.
						uri_worklist[i].meta_extracted = true;
						dispatcher.AsyncInvoke(new Action(delegate ()
						{
							MetadataExtracted(tag, curr_path, metadata);
						}));
					}

					if (needs_thumbnails && _tb != null)
					{
						uri_worklist[i].thumb_extracted = true;

						// The bitmap is built on the worker and only unlocked on the GUI thread
						// inside the posted delegate.
						WPFInterop.LockedWBitmap locked_bitmap =
							WPFInterop.CreateWBitmap(dispatcher, 
													 image_processor, 
													 _tb, 
													 new WPFInterop.Resolution(96, 96),
													 WPFInterop.DefaultMaxBitmapSize);

						dispatcher.AsyncInvoke(new Action(delegate ()
						{
							ThumbnailExtracted(tag, curr_path, locked_bitmap.UnlockForGui());
						}));
					}

					if (user_canceled)
					{
						dispatcher.AsyncInvoke(new Action(delegate ()
						{
							on_completion(tag);
						}));
						return false;
					}
				}
				catch (System.Runtime.InteropServices.COMException com_exc)
				{
					switch (com_exc.ErrorCode)
					{
						// A disconnected or removed device ends the run silently, with no error
						// callback and no completion or cancel event.
						case mtp_generic_error:
							{	// MTP Generic
								return false; // stop quietly because of disconnect or removal
							}
						default:
							{
								// Invoke blocks the worker until the GUI handler decides; false
								// cancels the run and true skips to the next file.
								if (false == (bool)dispatcher.Invoke(
										new WPFInterop.ApproveDelegate(delegate ()
										{
											// The lambda captures the loop variable, which is safe
											// here only because Invoke runs it synchronously
											// before i changes.
											return HandleExtractionError(tag, (UInt32)i, uri_worklist[i].file_path, com_exc);
										})))
								{
									// Setting the flag makes on_completion raise
									// ExtractionCanceled rather than ExtractionCompleted.
									user_canceled = true;
									dispatcher.AsyncInvoke(new Action(delegate ()
									{
										on_completion(tag);
									}));
									return false;
								}
								//else continue...
								break;
							}
					}//endof switch
				}
				catch (Exception exc)
				{
					if (false == (bool)dispatcher.Invoke(
								 new WPFInterop.ApproveDelegate(delegate ()
								 {
									 return HandleExtractionError(tag, (UInt32)i, uri_worklist[i].file_path, exc);
								 })))
					{
						user_canceled = true;
						dispatcher.AsyncInvoke(new Action(delegate ()
						{
							on_completion(tag);
						}));
						return false;
					}
					//else continue...
				}
			}//endof for

			// True means the pass finished every file without being stopped.
			return true;
		}

		/// <summary>
		/// Extract thumbnails with a certain maximum hieght and/or width
		/// </summary>
		/// <param name="Tag">User tag to pass through on each callback</param>
		/// <param name="FilePathList">List of full paths and file names of images</param>
		/// <param name="MaxWidthHeight">Maximum width or height of thumbnail to extract</param>
		/// <param name="HasBackgroundPriority">Whether or not to set the thread priority as background or not during operation</param>
		public void ExtractMetaThumbnails(
		  Object Tag,
		  Uri[] FilePathList,
		  UInt32 MaxWidthHeight,
		  bool HasBackgroundPriority = true)
		{
			// A run still in flight keeps a cancel signaled for it, so the flag is cleared here only
			// when no run is in flight; a queued run clears it when it starts, below.
			bool queued = extract_task != null && !extract_task.IsCompleted;
			if (!queued) user_canceled = false;

			// The subscribed events decide the work: with no handler for a part, every item starts
			// with that part marked as done.
			bool needs_metadata = (MetadataExtracted != null) ? true : false;
			bool needs_thumbnails = (ThumbnailExtracted != null) ? true : false;

			if (!needs_metadata && !needs_thumbnails)
			{
				// At least one of MetadataExtracted or ThumbnailExtracted must have a handler
				// before starting.
				throw new InvalidOperationException();
			}

			Action extract_action = delegate ()
			{
				IBackgroundThreadManager manager = null;
				if (HasBackgroundPriority)
				{
					// The image processor must also implement IBackgroundThreadManager when
					// background priority is requested, or the cast throws.
					manager = (IBackgroundThreadManager)image_processor;
					manager.SetThreadPriorityAsBackgroundWorker();
				}

				try
				{
					// At most two internal threads are allowed for the library.
					callback_handler call_handler = new callback_handler(this, 2);

					uri_work[] uri_worklist = new uri_work[FilePathList.Length];
					for (int i = 0; i < uri_worklist.Length; ++i)
					{
						uri_worklist[i].file_path = FilePathList[i];
						uri_worklist[i].meta_extracted = !needs_metadata;
						uri_worklist[i].thumb_extracted = !needs_thumbnails;
					}

					// The first pass reads only fast formats; the second pass handles the files
					// still missing a part with the slower formats.
					if (!extract_thumbnails(Tag, uri_worklist, call_handler, MaxWidthHeight, true /* fast only*/))
					{
						return;
					}

					// take the hit on the dng and owom if we have any but not enough thumbnails in order to get as many as possible
					if (!extract_thumbnails(Tag, uri_worklist, call_handler, MaxWidthHeight, false))
					{
						return;
					}

					dispatcher.AsyncInvoke(new Action(delegate ()
					{
						on_completion(Tag);
					}));
					return;
				}
				finally
				{
					// The finally block restores the priority even when a pass throws or returns
					// early.
					if (manager != null)
					{
						manager.ResetThreadPriorityToForeground();
					}
				} // end of finally
			}; //endof extract action


			if (extract_task != null)
			{
				extract_task =
				  extract_task.ContinueWith(
					(Task previous) =>
				  {
					  // Cleared on the GUI thread, after the end event the previous run posted has
					  // read the flag; this also clears a cancel signaled while this run was queued,
					  // since all runs share this field.
					  if (queued) dispatcher.Invoke(() => { user_canceled = false; });
					  extract_action();
				  });
			}
			else
			{
				extract_task = new Task(extract_action);
				extract_task.Start();
			}
		}
		#endregion

		/// <summary>
		/// Handle calling completion callbacks from inside the background thread for ExtractMetaThumbnails.
		/// </summary>
		/// <param name="Tag">User tag to pass through on the callback.</param>
		private void on_completion(object Tag)
		{
			// Runs on the GUI thread through AsyncInvoke; the flag decides which of the two end
			// events is raised.
			if (user_canceled)
			{
				if (null != ExtractionCanceled)
				{
					ExtractionCanceled(Tag);
				}
			}
			else
			{
				if (null != ExtractionCompleted)
				{
					ExtractionCompleted(Tag);
				}
			}
		}

		/// <summary>
		/// Signal the cancelation of the current operation (seeks to terminate the current task as soon as is convenient).
		/// </summary>
		public void SignalCancelation()
		{
			user_canceled = true;
		}

		#region properties

		/// <summary>
		/// Get the image processor interface (must only use on GUI thread).
		/// </summary>
		public IHDX4ImageProcessor2 TheImageProcessor
		{
			get
			{
				return image_processor;
			}
		}

		/// <summary>
		/// Get the current extraction task.
		/// </summary>
		public Task CurrentTask
		{
			get
			{
				return extract_task;
			}
		}
		#endregion

	}
}
