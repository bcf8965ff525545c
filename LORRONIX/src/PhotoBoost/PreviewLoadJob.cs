/*
 * Receives the outcome of an asynchronous image load and writes it into an ImageFileItem in one of
 * two modes chosen by isFullImage: full-image results set only Bitmap, while preview results
 * update the preview frame, bitmap, metadata and possibly the thumbnail. Errors, progress,
 * cancellation and completion are forwarded to the ImagesViewModel with the file item. Each path
 * that ends the job clears the view model's current operation only while it still points at this
 * job, so a newer job that has replaced it stays registered.
 */
using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Interop;
using System;
using System.Windows.Media.Imaging;
using PhotoBoost;
using ImageViewModels;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace PhotoBoost
{
    class PreviewLoadJob: AsyncJobExecutor
    {
        private ImagesViewModel viewModel;
        private ImageFileItem file;
        private object context;
        private bool isFullImage;
        private string filePath;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ReceiveResult(IImageMetadata metadata, IImageFrame frame, WriteableBitmap bitmap, WriteableBitmap thumbnail)
        {
            if (isFullImage)
            {
                file.Bitmap = bitmap;
                return;
            }
            // A null frame keeps the frame from an earlier preview instead of erasing it, whereas
            // bitmap and metadata are replaced even when null.
            file.PreviewFrame = frame ?? file.PreviewFrame;
            file.PreviewBitmap = bitmap;
            file.PreviewMetaData = metadata;
            // The thumbnail is written once: an existing one is never replaced by later previews,
            // and none is set while the view model has thumbnail loading turned off.
            if (viewModel.LoadThumbnails && file.Thumbnail == null)
            {
                file.Thumbnail = thumbnail;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void HandleError(Exception e)
        {
            // Every failure is reported as an executing-stage, unclassified error, with the
            // original exception carried in ex for detail.
            ErrorInformation error = default(ErrorInformation);
            error.error = IP2ViewModel.IP2Error.EXECUTING;
            error.imageProcessorResultCode = ResultCode.ErrorUnclassified;
            error.ex = e;
            error.imageViewModel = file;
            viewModel.OnProcessingError(error, this.dispatcher);
            if (viewModel.GetCurrentOperation() == this)
            {
                viewModel.SetCurrentOperation(null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AsyncBeforeReceive(ref IImageMetadata metadata, ref IImageFrame frame)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool HandleWarning(string message, ResultCode code)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal PreviewLoadJob(ImagesViewModel viewModel, Dispatcher dispatcher, DDJOBNEKGHHEHLLDEOFJOCBHGPLMPFOLCGEO processor, LIEIHDMBAKOBOAOMHCAJCCDCBMEOOKPMEHGK eventManager, IImageMetadata metadata, ImageFileItem file, int orientation, bool is_preview, bool load_thumbnails) : base(processor, eventManager, dispatcher)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportProgress(float progress)
        {
            viewModel.ExecuteOnTransformationProgressed(file, progress);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelJob()
        {
            viewModel.ExecuteOnTransformationCanceled(file, filePath);
            if (viewModel.GetCurrentOperation() == this)
            {
                viewModel.SetCurrentOperation(null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CompleteJob()
        {
            viewModel.ExecuteOnTransformationSucceeded(file, filePath);
            if (viewModel.GetCurrentOperation() == this)
            {
                viewModel.SetCurrentOperation(null);
            }
        }
    }
}
