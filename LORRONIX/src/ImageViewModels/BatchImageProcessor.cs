/*
 * Connects an asynchronous batch image processor to an ImagesViewModel held in owner. It forwards
 * cancellation, success, progress, saved-item and error events to that view model, and it answers
 * the base class's approval callbacks according to batchType. Loading is approved for LOADING,
 * SAVING and TRANSORMING batches, while frame loading and job execution are approved only for
 * SAVING and TRANSORMING. Saving is approved only for SAVING batches. Items are matched to a
 * source Uri by comparing local paths.
 */
namespace ImageViewModels
{
    using System.Collections.Generic;
    using System;
    class BatchImageProcessor : LORRONIX.ImageProcessor2.AsyncBatchProcessor
    {
        /// <summary>
        /// Every view model callback receives this list, and indexes reported by the base class
        /// select an entry from it.
        /// </summary>
        private IList<ImageFileItem> items;
        /// <summary>
        /// Stored as object and cast to ImagesViewModel at each use, so any other type throws
        /// InvalidCastException.
        /// </summary>
        private object owner;
        /// <summary>
        /// Selects which of the approval callbacks below return true.
        /// </summary>
        private IP2ViewModel.IP2BatchType batchType;
        private void OnBatchCanceled()
        {
            // The current operation and the multiprocessing flag are reset only if this batch is
            // still the view model's current operation, so a batch that was replaced does not
            // clear the newer one's state. The cancel callback runs in either case.
            if ((object)((ImagesViewModel)owner).GetCurrentOperation() ==
                this)
            {
                ((ImagesViewModel)owner).SetCurrentOperation(null);
                ((ImagesViewModel)owner).IsMultiProcessing = false;
            }
            ((ImagesViewModel)owner).ExecuteOnBatchCanceled(batchType, items);
        }
        /// <summary>
        /// Mirrors OnBatchCanceled, but reports success instead.
        /// </summary>
        private void OnBatchSucceeded()
        {
            if ((object)((ImagesViewModel)owner).GetCurrentOperation() ==
                this)
            {
                ((ImagesViewModel)owner).SetCurrentOperation(null);
                ((ImagesViewModel)owner).IsMultiProcessing = false;
            }
            ((ImagesViewModel)owner).ExecuteOnBatchSucceeded(batchType, items);
        }
        private void OnItemProgress(int index, Uri source, 
        LORRONIX.ImageProcessor2.AsyncBatchProcessor.ProcessStage stage, float progress)
        {
            ((ImagesViewModel)owner).ExecuteOnBatchProgressed(batchType, items, index == items.Count ? 
                items[index - 1] : 
                items[index], 
                progress);
        }
        private void OnBatchProgress(float progress)
        {
            ((ImagesViewModel)owner).ExecuteOnBatchOverallProgressed(batchType, items, progress);
        }
        private void OnItemSaved(int index, Uri source, Uri destination)
        {
            ((ImagesViewModel)owner).OnWillStartRun(batchType, items, index == items.Count ? 
                items[index - 1] : 
                items[index], 
                destination);
        }

        protected override bool ApproveSourceAndDestination(Uri source, 
        ref LORRONIX.ImageProcessor2.Interop.ImageFileFormat sourceFormat, ref LORRONIX.ImageProcessor2.Interop.IFrameJob job, 
        ref Uri destination, 
        ref LORRONIX.ImageProcessor2.Interop.ImageFileFormat destinationFormat, 
        object state)
        {
            // The state object passed by the base class is expected to be the item itself. A null
            // state rejects the job.
            ImageFileItem item = (ImageFileItem)state;
            if (item != null)
            {
                ((ImagesViewModel)owner).OnWillStartJob(items, item, ref job, ref destination, ref destinationFormat);
                return true;
            }
            return false;
        }

        protected override bool ApproveSavingFrame(Uri source, 
        Uri destination, uint frameIndex, 
        ref LORRONIX.ImageProcessor2.Interop.IImageMetadata metadata, 
        ref LORRONIX.ImageProcessor2.Interop.IImageFrame frame, 
        ref System.Windows.Media.Color? background)
        {
            background = System.Windows.Media.Color.FromRgb(255, 0, 255);
            // Only the first frame is saved: frame 0 returns true and frames 1 and above are
            // rejected.
            return frameIndex == 0;
        }

        /// <summary>
        /// No work is done on a frame after its job runs.
        /// </summary>
        protected override void AsyncAfterJobExecution(
        ref LORRONIX.ImageProcessor2.Interop.IImageMetadata metadata, ref LORRONIX.ImageProcessor2.Interop.IImageFrame frame)
        {
        }

        protected override bool HandleItemError(Uri source, Uri destination, LORRONIX.ImageProcessor2.AsyncBatchProcessor.ProcessStage stage, Exception exception)
        {
            ImageFileItem item = null;
            ErrorInformation error;
            // A linear search by local path in which the last match wins. If nothing matches, the
            // error is reported with a null item.
            for (int index = 0; index < items.Count; index++)
            {
                if (items[index].File.LocalPath == source.LocalPath)
                {
                    item = items[index];
                }
            }
            error = new ErrorInformation();
            error.error = IP2ViewModel.IP2Error.BATCH;
            error.imageProcessorResultCode = LORRONIX.ImageProcessor2.Interop.ResultCode.ErrorUnclassified;
            error.ex = exception;
            error.imageViewModel = item;
            // The view model's return value becomes this method's answer to the base class.
            return ((ImagesViewModel)owner).ExecuteOnBatchError(batchType, items, item, error, dispatcher);
        }

        /// <summary>
        /// Errors for the whole batch are not tied to an item, and the view model's return value is
        /// discarded.
        /// </summary>
        protected override void HandleBatchError(Exception exception)
        {
            ErrorInformation error;
            error = new ErrorInformation();
            error.error = IP2ViewModel.IP2Error.BATCH;
            error.imageProcessorResultCode = LORRONIX.ImageProcessor2.Interop.ResultCode.ErrorUnclassified;
            error.ex = exception;
            error.imageViewModel = null;
            ((ImagesViewModel)owner).ExecuteOnBatchError(batchType, items, null, error, dispatcher);
        }

        protected override bool HandleWarning(int index, Uri source, 
        LORRONIX.ImageProcessor2.AsyncBatchProcessor.ProcessStage stage, string message, 
        LORRONIX.ImageProcessor2.Interop.ResultCode code)
        {
            // Every warning is accepted without notifying the view model.
            return true;
        }

        protected override bool ApproveLoading(Uri source, 
        LORRONIX.ImageProcessor2.Interop.ImageFileFormat format, ulong size, out bool loadFrames, ref bool deferLoading)
        {
            // Frames are always loaded and loading is never deferred.
            loadFrames = true;
            deferLoading = false;
            return batchType == IP2ViewModel.IP2BatchType.LOADING || batchType == IP2ViewModel.IP2BatchType.SAVING || batchType == IP2ViewModel.IP2BatchType.TRANSORMING;
        }

        protected override bool ApproveLoadingFrame(Uri source, 
        uint frameIndex, uint width, 
        uint height, LORRONIX.ImageProcessor2.Interop.PixelFormat pixelFormat, 
        LORRONIX.ImageProcessor2.Interop.IImageMetadata metadata)
        {
            // Finds the item by the same path search as HandleItemError and stores the frame's
            // metadata, size and pixel format on it before deciding.
            ImageFileItem item = null;
            for (int index = 0; index < items.Count; index++)
            {
                if (items[index].File.LocalPath == source.LocalPath)
                {
                    item = items[index];
                }
            }
            item.MetaData = metadata;
            item.MetaHeight = height;
            item.MetaWidth = width;
            item.PixelFormat = pixelFormat;
            // A LOADING batch stops here after recording the frame details, because only SAVING
            // and TRANSORMING continue.
            return batchType == IP2ViewModel.IP2BatchType.SAVING || batchType == IP2ViewModel.IP2BatchType.TRANSORMING;
        }

        protected override bool ApproveJobExecution(Uri source, uint frameIndex, 
        LORRONIX.ImageProcessor2.Interop.IImageFrame frame, 
        LORRONIX.ImageProcessor2.Interop.IImageMetadata metadata, 
        ref LORRONIX.ImageProcessor2.Interop.IFrameJob job)
        {
            return batchType == IP2ViewModel.IP2BatchType.SAVING || batchType == IP2ViewModel.IP2BatchType.TRANSORMING;
        }

        protected override bool ApproveSaving(Uri source, 
        ref Uri destination, LORRONIX.ImageProcessor2.Interop.ImageFileFormat format, 
        ref float quality, 
        LORRONIX.ImageProcessor2.Interop.IImageMetadata metadata, object state)
        {
            // Only SAVING batches let the view model adjust the destination and format and then
            // save. TRANSORMING batches are rejected at this step.
            if (batchType == IP2ViewModel.IP2BatchType.SAVING)
            {
                ((ImagesViewModel)owner).ExecuteOnApproveSaving(items, 
                    (ImageFileItem)state, ref destination, ref format);
                return true;
            }
            return false;
        }
    }

}
