/*
 * Holds the bindable state of an image-list view model: the image collection, progress, input and
 * save directories, file filters, compression ratio, thumbnail size and the current job view
 * model. Each property setter stores its value and then raises a change notification through the
 * base class's OnPropertyChanged, even when the value is unchanged. The processing flags form a
 * chain: SetCurrentOperation drives IsSingleProcessing, which with IsMultiProcessing writes
 * IsProcessing, and each step calls InvalidateCommands so command availability follows the flags.
 * Many backing fields are typed object and are cast to their real types in the getters.
 */
namespace ImageViewModels
{
    internal partial class ImagesViewModel : BaseViewModel
	{
		public object mainWindow;
		public object hdx4ImageProcessor;
		public object PEKKAOIGPNBEFFIMNEPEDNMIBLMAHEBJEIAO;
		public object BBMPAJCMKBHAGMPLDKCMLDOIFJHAMNGKNONM;
		/// <summary>
		/// Set this through SetCurrentOperation rather than directly, so that IsSingleProcessing
		/// and the commands stay in step with whether an operation is present.
		/// </summary>
		internal object currentOperation;
		public bool stopRequested;
		/// <summary>
		/// Typed object but only written through the JobViewModel setter, so the cast in its getter
		/// sees an ImageJobViewModel or null.
		/// </summary>
		private object _jobViewModel;
		private System.Collections.ObjectModel.ObservableCollection<ImageFileItem> _images;
		private double _progress;
		private bool _isProcessing;
		private bool _isMultiProcessing;
		private bool _isSingleProcessing;
		/// <summary>
		/// The directory and filter fields below are written as strings by their property setters
		/// and cast back to string when read; a null stays null through the cast.
		/// </summary>
		private object _saveDir;
		private object _inputDir;
		private float _compressionRatio;
		private int _saveFileFilterIndex;
		private object _saveFileFilter;
		private int _openFileFilterIndex;
		private object _openFileFilter;
		private object _openFileFilterDirectory;
		private uint _thumbnailSize;
		private object currentXmlProfile;
		private LORRONIX.ImageProcessor2.Interop.ImageFileFormat targetFileFormat;
		private bool preventEnteringFromSleep;
		private object currentImage;
		private bool loadThumbnails;
		private object saveFileCommand;
		private object saveFileAsCommand;
		private object saveImagesCommand;
		private object saveCommand;
		private object loadFolderCommand;
		private object loadFilesCommand;
		private object loadFileCommand;
		private object stopCommand;
		/// <summary>
		/// Each of these fields holds a delegate of one of the class's nested handler types;
		/// nothing in this part of the class reads or invokes them.
		/// </summary>
		private ImagesViewModel.MessageBoxEventHandler messageBoxHandler;
		private ImagesViewModel.DirectoryChangedEventHandler inputDirChanged;
		private ImagesViewModel.DirectoryChangedEventHandler saveDirChanged;
		private ImagesViewModel.LoadingEventHandler foundAspectRatio;
		private ImagesViewModel.BatchItemEventHandler willStartRun;
		private ImagesViewModel.BatchApproveEventHandler willStartJob;
		private ImagesViewModel.ApproveSavingEventHandler approveSaving;
		private ImagesViewModel.BatchProgressEventHandler batchProgressed;
		private ImagesViewModel.BatchOverallProgressEventHandler batchOverallProgressed;
		private ImagesViewModel.BatchEventHandler batchSucceeded;
		private ImagesViewModel.BatchEventHandler batchCanceled;
		private ImagesViewModel.BatchErrorEventHandler batchError;
		private ImagesViewModel.LoadingEventHandler loadingSucceeded;
		private ImagesViewModel.LoadingEventHandler loadingCanceled;
		private ImagesViewModel.ProgressEventHandler loadingProgressed;
		private ImagesViewModel.LoadingEventHandler transformationSucceeded;
		private ImagesViewModel.LoadingEventHandler transformationCanceled;
		private ImagesViewModel.ProgressEventHandler itemProgressChanged;
		private ImagesViewModel.LoadingEventHandler itemCompleted;
		private ImagesViewModel.LoadingEventHandler itemFailed;
		private ImagesViewModel.ProgressEventHandler progressChanged;
		private ImagesViewModel.ImagesEventHandler itemsReceived;
		private ImagesViewModel.ImagesProcessedEventHandler imagesProcessed;
		private ImagesViewModel.ImagesEventHandler processingFinished;
		private ImagesViewModel.ImagesEventHandler processingAsyncFinished;
		private ImagesViewModel.ExtractionProgressEventHandler extractionProgressed;
		private ImagesViewModel.ErrorEventHandler processingError;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal LORRONIX.ImageProcessor2.CancelableOperation GetCurrentOperation()
		{
			// A null field gives null here; any stored object that is not a CancelableOperation
			// would make this cast throw InvalidCastException.
			return (LORRONIX.ImageProcessor2.CancelableOperation)currentOperation;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetCurrentOperation(
			LORRONIX.ImageProcessor2.CancelableOperation e)
		{
			// The field is stored before the flag changes, so anything reacting to
			// IsSingleProcessing or to the refreshed commands already sees the new operation.
			this.currentOperation = e;
			// A non-null operation marks single processing as running and null marks it finished;
			// because the IsSingleProcessing setter resets Progress, both starting and clearing an
			// operation put progress back to 0.
			if (this.currentOperation == null)
			{
				this.IsSingleProcessing = false;
			}
			else
			{
				this.IsSingleProcessing = true;
			}
			// This runs after the flag setter has already refreshed commands twice, so the
			// commands are refreshed three times per call; it is the last refresh and sees
			// currentOperation and all flags at their final values.
			InvalidateCommands();
		}
		
		public ImageJobViewModel JobViewModel
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (ImageJobViewModel)_jobViewModel;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._jobViewModel = value;
				base.OnPropertyChanged(nameof(JobViewModel));
			}
		}
		
		public System.Collections.ObjectModel.ObservableCollection<ImageFileItem> Images
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._images;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._images = value;
				// Replacing the collection needs this notification; additions and removals inside
				// an existing ObservableCollection raise their own collection events instead.
				OnPropertyChanged(nameof(Images));
			}
		}
		
		public double Progress
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._progress;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._progress = value;
				// No clamping is applied, so the value keeps whatever range its callers use.
				OnPropertyChanged(nameof(Progress));
			}
		}
		
		public bool IsProcessing
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._isProcessing;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._isProcessing = value;
				OnPropertyChanged(nameof(IsProcessing));
				// Commands are refreshed after the notification, so their availability follows
				// each start or stop of processing.
				InvalidateCommands();
			}
		}
		
		public bool IsMultiProcessing
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._isMultiProcessing;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._isMultiProcessing = value;
				OnPropertyChanged(nameof(IsMultiProcessing));
				InvalidateCommands();
				// IsProcessing simply takes the latest value written here or by
				// IsSingleProcessing, not a combination of both; for example, setting
				// IsMultiProcessing to true and then IsSingleProcessing to false leaves
				// IsProcessing false.
				this.IsProcessing = value;
			}
		}
		
		public bool IsSingleProcessing
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._isSingleProcessing;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._isSingleProcessing = value;
				// Progress is reset before the flag's own notification, on both true and false, so
				// a new run starts from 0 and a finished one does not keep its last value.
				this.Progress = 0.0;
				OnPropertyChanged(nameof(IsSingleProcessing));
				InvalidateCommands();
				// Written last, so IsProcessing's own notification and command refresh come after
				// this flag's notification.
				this.IsProcessing = value;
			}
		}
		
		public string SaveDir
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)this._saveDir;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._saveDir = value;
				// The new path is stored before OnSaveDirChanged runs, so code it reaches that
				// reads SaveDir sees the new value; the property notification follows that call.
				OnSaveDirChanged((string)this._saveDir);
				OnPropertyChanged(nameof(SaveDir));
			}
		}
		
		public string InputDir
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)this._inputDir;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._inputDir = value;
				// Same order as SaveDir: store, then OnInputDirChanged, then the property
				// notification.
				OnInputDirChanged((string)this._inputDir);
				OnPropertyChanged(nameof(InputDir));
			}
		}
		
		public float CompressionRatio
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._compressionRatio;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// Any float is accepted here, including zero or negative values; no range is
				// enforced in this setter.
				this._compressionRatio = value;
				OnPropertyChanged(nameof(CompressionRatio));
			}
		}
		
		public int SaveFileFilterIndex
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._saveFileFilterIndex;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// The index is stored independently of SaveFileFilter; changing one does not
				// update the other.
				this._saveFileFilterIndex = value;
				OnPropertyChanged(nameof(SaveFileFilterIndex));
			}
		}
		
		public string SaveFileFilter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)this._saveFileFilter;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._saveFileFilter = value;
				OnPropertyChanged(nameof(SaveFileFilter));
			}
		}
		
		public int OpenFileFilterIndex
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._openFileFilterIndex;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._openFileFilterIndex = value;
				OnPropertyChanged(nameof(OpenFileFilterIndex));
			}
		}
		
		public string OpenFileFilter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)this._openFileFilter;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._openFileFilter = value;
				OnPropertyChanged(nameof(OpenFileFilter));
			}
		}
		
		public string OpenFileFilterDirectory
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)this._openFileFilterDirectory;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._openFileFilterDirectory = value;
				OnPropertyChanged(nameof(OpenFileFilterDirectory));
			}
		}
		
		public uint ThumbnailSize
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._thumbnailSize;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// Being uint, the size cannot be negative; zero is accepted unchanged.
				this._thumbnailSize = value;
				OnPropertyChanged(nameof(ThumbnailSize));
			}
		}
	}
}
