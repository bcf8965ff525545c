/*
 * Runs an image-processing job on a frame in the background for one image view model. The
 * constructor subscribes the result events and starts execution at once. The original flag decides
 * what is requested and where the result goes. A preview run asks for a converted WPF bitmap and
 * fills the Preview properties, and maybe the thumbnail. An original run asks for
 * ApprovalOptions.Bitmap and only replaces vm.Bitmap. Completion, cancellation and errors are
 * forwarded to mainVM, and this executor clears current_operation only while it still refers to
 * itself.
 */
using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Interop;
using System;
using System.Windows.Media.Imaging;

namespace IP2ViewModel
{
    class IP2AsyncJobExecutor : AsyncJobExecutor
    {
        private IP2ImagesViewModel mainVM;
        private IP2ImageViewModel vm;
        private IImageFrame frame;
        /// <summary>
        /// Set once in the constructor. It selects both the approval options requested and which
        /// view-model properties ReceiveResult writes.
        /// </summary>
        private bool original;
        private string path;
        public IP2AsyncJobExecutor(
            IP2ImagesViewModel mainVM, 
            IP2ImageViewModel vm, IImageFrame frame, IFrameJob job, bool original = false) : 
            base(new SafeDispatcher(mainVM.mainWindow.Dispatcher), 
                mainVM.hdx4ImageProcessor, job, frame, 
                vm.MetaData, 0, 16, 200)
        {
            this.mainVM = mainVM;
            this.vm = vm;
            this.frame = frame;
            this.original = original;
            // Captured at start, so the success and cancel reports name the file the job began
            // with.
            path = vm.File.LocalPath;

            TransformationCanceled += IP2AsyncJobExecutor_TransformationCanceled;
            TransformationProgressed += IP2AsyncJobExecutor_TransformationProgressed;
            TransformationSucceeded += IP2AsyncJobExecutor_TransformationSucceeded;

            // The handlers are already subscribed at this point, so events raised during execution
            // reach them.
            if (original)
            {
                StartExternExecution(mainVM.current_operation, mainVM.ThumbnailSize, ApprovalOptions.Bitmap);
            }
            else
            {
                StartExternExecution(mainVM.current_operation, mainVM.ThumbnailSize, ApprovalOptions.AsWPF | ApprovalOptions.RequestFormatConversion);
            }
        }
        
        /// <summary>
        /// Cleanup when transformation succeeded.
        /// </summary>
        private void IP2AsyncJobExecutor_TransformationSucceeded()
        {
            mainVM.ExecuteOnTransformationSucceeded(vm, path);

            // The identity check keeps this executor from clearing a newer operation that has
            // since become current.
            if (this == mainVM.current_operation)
                mainVM.current_operation = null;
        }

        /// <summary>
        /// Receive progress reports.
        /// </summary>
        private void IP2AsyncJobExecutor_TransformationProgressed(float ProgressPercent)
        {
            mainVM.ExecuteOnTransformationProgressed(vm, ProgressPercent);
        }

        /// <summary>
        /// Cleanup when transformation was canceled.
        /// </summary>
        private void IP2AsyncJobExecutor_TransformationCanceled()
        {
            mainVM.ExecuteOnTransformationCanceled(vm, path);

            if (this == mainVM.current_operation)
                mainVM.current_operation = null;
        }

        /// <summary>
        /// Receives the result of the transformation after all metadata and images is available.
        /// </summary>
        /// <param name="Metadata">The (optional) result metadata. Can be null.</param>
        /// <param name="ImageFrame">The (optional) result frame. Can be null.</param>
        /// <param name="Bitmap">The (optional) result bitmap. Can be null.</param>
        /// <param name="Thumbnail">The (optional) result thumbnail. Can be null.</param>
        protected override void ReceiveResult(IImageMetadata Metadata, IImageFrame ImageFrame, WriteableBitmap Bitmap, WriteableBitmap Thumbnail)
        {
            // A preview result goes to the Preview properties, and an original result only
            // replaces vm.Bitmap.
            if (!original)
            {
                // A null result frame keeps the previous PreviewFrame, but PreviewBitmap and
                // PreviewMetaData are overwritten even with null.
                vm.PreviewFrame = ImageFrame ?? vm.PreviewFrame;
                vm.PreviewBitmap = Bitmap;
                vm.PreviewMetaData = Metadata;
                // The thumbnail is filled at most once: only when thumbnails are enabled and the
                // view model has none yet.
                if (mainVM.LoadThumbnails && vm.Thumbnail == null)
                {
                    vm.Thumbnail = Thumbnail;
                }
            }
            else { vm.Bitmap = Bitmap; }
        }

        /// <summary>
        /// Called when an error occured!
        /// </summary>
        /// <param name="Error">The error as an exception object.</param>
        protected override void HandleError(Exception Error)
        {
            IP2ErrorInformation errorInformation = new IP2ErrorInformation();
            errorInformation.error = IP2Error.EXECUTING;
            errorInformation.imageProcessorResultCode = ResultCode.ErrorUnclassified;
            errorInformation.ex = Error;
            errorInformation.imageViewModel = vm;
            // The error goes to mainVM with the executor's dispatcher, tagged as an execution
            // error on this view model.
            mainVM.ExecuteOnError(errorInformation, dispatcher);
            if (this == mainVM.current_operation)
                mainVM.current_operation = null;
        }

        protected override void AsyncBeforeReceive(ref IImageMetadata Metadata, ref IImageFrame ImageFrame) { }

        /// <summary>
        /// Returns true for every warning and does not report it.
        /// </summary>
        protected override bool HandleWarning(string Message, ResultCode WarningCode)
        {
            return true;
        }
    }
}
