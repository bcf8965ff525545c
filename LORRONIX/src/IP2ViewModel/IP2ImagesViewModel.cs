using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Interop;
using IP2BaseViewModel = PhotoBoost.ObservableObject;
using IP2RelayCommand = PhotoBoost.RelayCommand;

namespace IP2ViewModel
{
    /// <summary>
    /// Holds the images, the current image, the folders, the file filters and the image engine; runs
    /// every load, transformation and save through the IP2Async* operations and relays their
    /// callbacks as events.
    /// </summary>
    internal class IP2ImagesViewModel : IP2BaseViewModel
    {
        public delegate void LoadingEventHandler(object sender, IP2ImageViewModel imageViewModel, string path);
        public delegate void ProgressEventHandler(object sender, IP2ImageViewModel imageViewModel, float progress);
        public delegate void ErrorEventHandler(object sender, ProcessingErrorEventArgs e, SafeDispatcher dispatcher);

        /// <summary>
        /// Raised by the transformation of the preview and of the original; the job view model
        /// starts the original's transformation from it.
        /// </summary>
        public event LoadingEventHandler OnTransformationSucceeded;

        // The events the main view model handles: an image loaded, made the current image, saved
        // by the batch or saved to a chosen file, and the progress, end, cancel and errors of the
        // loading and of the processing (transformations and saves).
        public event LoadingEventHandler OnImageLoaded;
        public event LoadingEventHandler OnImageAdded;
        public event LoadingEventHandler OnImageSaved;
        public event LoadingEventHandler OnImageSavedAs;
        public event LoadingEventHandler OnLoadCanceled;
        public event ProgressEventHandler OnLoadProgress;
        public event LoadingEventHandler OnProcessingCompleted;
        public event LoadingEventHandler OnProcessingCanceled;
        public event ProgressEventHandler OnProcessingProgress;
        public event ProgressEventHandler OnTransformationProgress;
        public event ErrorEventHandler OnProcessingError;

        /// <summary>
        /// Save formats in the order of the save filter and of the Format setting: filter index 1
        /// (Format 0) is PNG, 2 JPEG, 3 BMP, 4 GIF, 5 TIFF, 6 JPEG-XR.
        /// </summary>
        private static readonly ImageFileFormat[] saveFileFormats = { ImageFileFormat.Png, ImageFileFormat.Jpeg, ImageFileFormat.Bmp, ImageFileFormat.Gif, ImageFileFormat.Tiff, ImageFileFormat.Jpeg_xr };

        internal Window mainWindow;
        internal IHDX4ImageProcessor2 hdx4ImageProcessor;
        private CancelableOperation _currentOperation;
        private IP2ImageViewModel _currentImage;
        private int _saveFileFilterIndex;
        private ICommand _loadFileCommand;
        private ICommand _saveFileCommand;

        public IP2ImagesViewModel()
        {
            Images = new ObservableCollection<IP2ImageViewModel>();
        }

        /// <summary>
        /// Gets the image engine by COM activation; a failure goes to the error event as
        /// INITIALIZE_HDX4IMAGEPROCESSOR2, so the handlers must be attached first.
        /// </summary>
        public void InitializeProcessor()
        {
            try
            {
                hdx4ImageProcessor = (IHDX4ImageProcessor2)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("47646232-C34B-463A-A8A0-B61012E6D8CB")));
            }
            catch (Exception ex)
            {
                IP2ErrorInformation err;
                err.error = IP2Error.INITIALIZE_HDX4IMAGEPROCESSOR2;
                err.imageProcessorResultCode = ResultCode.ErrorUnclassified;
                err.ex = ex;
                err.imageViewModel = null;
                ExecuteOnError(err, null);
            }
        }

        /// <summary>
        /// The operation that runs now; a new operation is handed the old one, which it cancels
        /// and waits for.
        /// </summary>
        internal CancelableOperation current_operation
        {
            get { return _currentOperation; }
            set
            {
                _currentOperation = value;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public IP2JobViewModel JobViewModel { get; set; }
        public ObservableCollection<IP2ImageViewModel> Images { get; private set; }
        public bool IsMultiProcessing { get; set; }
        public bool PreventEnteringFromSleep { get; set; }
        public bool LoadThumbnails { get; set; }
        public uint ThumbnailSize { get; set; }
        public float CompressionRatio { get; set; }
        public string InputDir { get; set; }
        public string SaveDir { get; set; }
        public string OpenFileFilter { get; set; }
        public string SaveFileFilter { get; set; }
        public ImageFileFormat TargetFileFormat { get; set; }

        /// <summary>
        /// The transform list of the job view model; the engine takes it as it is.
        /// </summary>
        public string CurrentXmlProfile { get; set; }

        /// <summary>
        /// Setting it also sets TargetFileFormat, so a save follows the Format setting.
        /// </summary>
        public int SaveFileFilterIndex
        {
            get { return _saveFileFilterIndex; }
            set
            {
                _saveFileFilterIndex = value;
                if (value >= 1 && value <= saveFileFormats.Length)
                    TargetFileFormat = saveFileFormats[value - 1];
            }
        }

        public IP2ImageViewModel CurrentImage
        {
            get { return _currentImage; }
            set
            {
                _currentImage = value;
                OnPropertyChanged("CurrentImage");
                if (value != null)
                    OnImageAdded?.Invoke(this, value, value.File.LocalPath);
            }
        }

        /// <summary>
        /// With a path (a dropped file) loads that file, else asks with an open-file dialog.
        /// </summary>
        public ICommand LoadFileCommand
        {
            get
            {
                if (_loadFileCommand == null)
                    _loadFileCommand = new IP2RelayCommand(ExecuteLoadFile, CanExecuteLoadFile);
                return _loadFileCommand;
            }
        }

        private void ExecuteLoadFile(object parameter)
        {
            string path = parameter != null ? parameter.ToString() : null;
            if (path == null)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                if (!Directory.Exists(InputDir))
                    InputDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                openFileDialog.InitialDirectory = InputDir;
                openFileDialog.Filter = OpenFileFilter;
                openFileDialog.CheckFileExists = true;
                openFileDialog.Multiselect = false;
                bool? result = openFileDialog.ShowDialog(mainWindow);
                if (result != true || string.IsNullOrEmpty(openFileDialog.FileName))
                    return;
                path = openFileDialog.FileName;
            }

            IP2ImageViewModel image = new IP2ImageViewModel();
            image.File = new Uri(path);
            image.FileName = Path.GetFileName(path);
            image.FileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
            image.FileFormat = WPFInterop.GetFormatFromPath(path);
            current_operation = new IP2AsyncImageLoader(this, image);
        }

        private bool CanExecuteLoadFile(object parameter)
        {
            return current_operation == null;
        }

        /// <summary>
        /// Saves the current image with the current job into SaveDir, which is created if missing,
        /// in TargetFileFormat with CompressionRatio.
        /// </summary>
        public ICommand SaveFileCommand
        {
            get
            {
                if (_saveFileCommand == null)
                    _saveFileCommand = new IP2RelayCommand(ExecuteSaveFile, CanExecuteSaveFile);
                return _saveFileCommand;
            }
        }

        private void ExecuteSaveFile(object parameter)
        {
            if (string.IsNullOrEmpty(SaveDir))
                SaveDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            if (!Directory.Exists(SaveDir))
                Directory.CreateDirectory(SaveDir);

            IFrameJob frameJob = hdx4ImageProcessor.CreateFrameJobFromXml(CurrentXmlProfile, null);
            IList<IP2ImageViewModel> images = new List<IP2ImageViewModel>();
            images.Add(CurrentImage);
            current_operation = new IP2AsyncBatchProcessor(this, IP2BatchType.SAVING, images, frameJob, new Uri(SaveDir), TargetFileFormat);
        }

        private bool CanExecuteSaveFile(object parameter)
        {
            return current_operation == null && CurrentImage != null;
        }

        /// <summary>
        /// Runs the job on the image's frame for the preview; without an image or frame it does
        /// nothing.
        /// </summary>
        public void StartTransformation(IP2ImageViewModel image, string xmlProfile)
        {
            StartJob(image, xmlProfile, false);
        }

        /// <summary>
        /// Runs the job on the image's frame for the original.
        /// </summary>
        public void StartTransformationOriginal(IP2ImageViewModel image, string xmlProfile)
        {
            StartJob(image, xmlProfile, true);
        }

        private void StartJob(IP2ImageViewModel image, string xmlProfile, bool original)
        {
            if (image == null || image.Frame == null)
                return;

            IFrameJob frameJob = hdx4ImageProcessor.CreateFrameJobFromXml(xmlProfile, null);
            current_operation = new IP2AsyncJobExecutor(this, image, image.Frame, frameJob, original);
        }

        #region callbacks of the asynchronous operations

        public void ExecuteOnLoadingSucceeded(IP2ImageViewModel vm, string path)
        {
            if (!Images.Contains(vm))
                Images.Add(vm);
            OnImageLoaded?.Invoke(this, vm, path);
        }

        public void ExecuteOnLoadingCanceled(IP2ImageViewModel vm, string path)
        {
            OnLoadCanceled?.Invoke(this, vm, path);
        }

        public void ExecuteOnLoadingProgressed(IP2ImageViewModel vm, float progress)
        {
            OnLoadProgress?.Invoke(this, vm, progress);
        }

        public void ExecuteOnTransformationSucceeded(IP2ImageViewModel vm, string path)
        {
            OnTransformationSucceeded?.Invoke(this, vm, path);
            OnProcessingCompleted?.Invoke(this, vm, path);
        }

        public void ExecuteOnTransformationCanceled(IP2ImageViewModel vm, string path)
        {
            OnProcessingCanceled?.Invoke(this, vm, path);
        }

        public void ExecuteOnTransformationProgressed(IP2ImageViewModel vm, float progress)
        {
            OnTransformationProgress?.Invoke(this, vm, progress);
        }

        public void ExecuteOnSaveSucceeded(IP2ImageViewModel vm, string path)
        {
            OnImageSavedAs?.Invoke(this, vm, path);
        }

        public void ExecuteOnSaveCanceled(IP2ImageViewModel vm, string path)
        {
            OnProcessingCanceled?.Invoke(this, vm, path);
        }

        public void ExecuteOnSaveProgressed(IP2ImageViewModel vm, float progress)
        {
            OnProcessingProgress?.Invoke(this, vm, progress);
        }

        public void ExecuteOnBatchProgressed(IP2BatchType batchType, IList<IP2ImageViewModel> images, IP2ImageViewModel vm, float progress)
        {
            OnProcessingProgress?.Invoke(this, vm, progress);
        }

        public void ExecuteOnBatchOverallProgressed(IP2BatchType batchType, IList<IP2ImageViewModel> images, float progress)
        {
        }

        public void ExecuteOnBatchItemSucceeded(IP2BatchType batchType, IList<IP2ImageViewModel> images, IP2ImageViewModel vm, Uri destinationPath)
        {
            OnImageSaved?.Invoke(this, vm, destinationPath.LocalPath);
        }

        public void ExecuteOnBatchSucceeded(IP2BatchType batchType, IList<IP2ImageViewModel> images)
        {
            foreach (IP2ImageViewModel vm in images)
                OnProcessingCompleted?.Invoke(this, vm, SaveDir);
        }

        public void ExecuteOnBatchCanceled(IP2BatchType batchType, IList<IP2ImageViewModel> images)
        {
            foreach (IP2ImageViewModel vm in images)
                OnProcessingCanceled?.Invoke(this, vm, SaveDir);
        }

        /// <summary>
        /// The suggested job and format are kept; the destination, the source's name without an
        /// extension, gets the extension of the format.
        /// </summary>
        public void ExecuteOnBatchApprove(IList<IP2ImageViewModel> images, IP2ImageViewModel vm, ref IFrameJob job, ref Uri destinationPath, ref ImageFileFormat format)
        {
            destinationPath = new Uri(destinationPath.LocalPath + WPFInterop.GetExtension(format));
        }

        /// <summary>
        /// The destination and format are kept.
        /// </summary>
        public void ExecuteOnApproveSaving(IList<IP2ImageViewModel> images, IP2ImageViewModel vm, ref Uri destinationPath, ref ImageFileFormat format)
        {
        }

        /// <summary>
        /// Reports the error and lets the batch go on with its next item.
        /// </summary>
        public bool ExecuteOnBatchError(IP2BatchType batchType, IList<IP2ImageViewModel> images, IP2ImageViewModel vm, IP2ErrorInformation error, SafeDispatcher dispatcher)
        {
            ExecuteOnError(error, dispatcher);
            return true;
        }

        /// <summary>
        /// Warnings are not reported.
        /// </summary>
        public void ExecuteOnError(IP2ErrorInformation error, SafeDispatcher dispatcher)
        {
            ResultCode code = error.imageProcessorResultCode;
            if (code == ResultCode.Success || code == ResultCode.WarningIpp || code == ResultCode.WarningLibRaw || code == ResultCode.WarningMetadata)
                return;
            OnProcessingError?.Invoke(this, new ProcessingErrorEventArgs(error), dispatcher);
        }

        // PhotoBoost shows one image at a time and starts no thumbnail extraction; an extracted
        // image joins the images as a loaded one does.
        public void ExecuteOnExtractionStart(IList<IP2ImageViewModel> images) { }
        public void ExecuteOnExtractionSucceeded(IList<IP2ImageViewModel> images) { }
        public void ExecuteOnExtractionCanceled(IList<IP2ImageViewModel> images) { }
        public void ExecuteOnThumbnailInBackgroundExtractionSucceeded(IList<IP2ImageViewModel> images) { }

        public void ExecuteOnExtractionProgressed(IP2ImageViewModel vm, float progress)
        {
            if (!Images.Contains(vm))
                Images.Add(vm);
        }

        #endregion
    }
}
