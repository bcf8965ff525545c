/*
 * Runs a batch of images through the image processor and reports each step back to the images view
 * model. The constructor builds one batch item per image, attaches handlers to the base class
 * events and starts processing at once. The overridden approval hooks pick which stages run from
 * the batch type. Thumbnail, saving and transforming batches load files. Only saving and
 * transforming batches load frames and run the job, and only saving batches write output. Success,
 * cancellation and batch-level errors go to mainVM's Execute methods and release IsMultiProcessing
 * and current_operation if this processor still owns them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Interop;

namespace IP2ViewModel
{
    internal class IP2AsyncBatchProcessor : AsyncBatchProcessor
    {
        /// <summary>
        /// Image view models in the same order as the batch items, so an item number reported by
        /// the base class indexes this list directly.
        /// </summary>
        private IList<IP2ImageViewModel> images;
        private IP2ImagesViewModel mainVM;
        private IP2BatchType batchType;

        public IP2AsyncBatchProcessor(IP2ImagesViewModel mainVM, IP2BatchType batchType, IList<IP2ImageViewModel> images, IFrameJob job, Uri destinationPath, ImageFileFormat targetFileFormat) :
            base(new SafeDispatcher(mainVM.mainWindow.Dispatcher), 
                 mainVM.hdx4ImageProcessor, 
                 200u)
        {
            this.mainVM = mainVM;
            this.images = images;
            this.batchType = batchType;

            // Item i is built from images[i], and the view model itself goes in as the context
            // that ApproveSourceAndDestination casts back.
            BatchItem[] batchItems = new BatchItem[images.Count];
            for (int i = 0; i < batchItems.Length; i++)
            {
                batchItems[i].FilePath = images[i].File;
                batchItems[i].RelativeFolderPath = images[i].RelativeFolderPath;
                batchItems[i].Context = images[i];
            }

            // Handlers are attached before StartProcessing so that events raised once processing
            // begins reach them.
            FileItemCompleted += IP2AsyncBatchProcessor_FileItemCompleted;
            BatchOverallProgressed += IP2AsyncBatchProcessor_BatchOverallProgressed;
            FileItemProgressed += IP2AsyncBatchProcessor_FileItemProgressed;
            BatchSucceeded += IP2AsyncBatchProcessor_BatchSucceeded;
            BatchCanceled += IP2AsyncBatchProcessor_BatchCanceled;

            // Set before starting. Only the success, cancel and batch-error paths clear it again,
            // and only while current_operation is still this processor.
            mainVM.IsMultiProcessing = true;
            this.StartProcessing(
                mainVM.current_operation,
                batchItems,
                job,
                destinationPath,
                targetFileFormat,
                mainVM.PreventEnteringFromSleep,
                mainVM.CompressionRatio,
                8u
            );
        }

        private void IP2AsyncBatchProcessor_BatchCanceled()
        {
            // A newer operation may have replaced this one in current_operation, and the check
            // keeps its state from being reset. mainVM is notified either way.
            if (mainVM.current_operation == this)
            {
                mainVM.current_operation = null;
                mainVM.IsMultiProcessing = false;
            }

            mainVM.ExecuteOnBatchCanceled(batchType, images);
        }

        private void IP2AsyncBatchProcessor_BatchSucceeded()
        {
            if (mainVM.current_operation == this)
            {
                mainVM.current_operation = null;
                mainVM.IsMultiProcessing = false;
            }
            mainVM.ExecuteOnBatchSucceeded(batchType, images);
        }

        private void IP2AsyncBatchProcessor_FileItemProgressed(int ItemNumber, Uri PathInfo, ProcessStage Stage, float ProgressPercent)
        {
            // An item number equal to the count is mapped to the last image, and any other number
            // indexes directly. For example, with 3 images, items 0, 1 and 2 give images[0..2],
            // and item 3 also gives images[2].
            mainVM.ExecuteOnBatchProgressed(batchType, images, ItemNumber == images.Count ? images[ItemNumber - 1] : images[ItemNumber], ProgressPercent);
        }

        private void IP2AsyncBatchProcessor_BatchOverallProgressed(float ProgressPercent)
        {
            mainVM.ExecuteOnBatchOverallProgressed(batchType, images, ProgressPercent);
        }

        private void IP2AsyncBatchProcessor_FileItemCompleted(int ItemNumber, Uri SourcePath, Uri DestinationPath)
        {
            // Uses the same item-number mapping as FileItemProgressed.
            mainVM.ExecuteOnBatchItemSucceeded(batchType, images, ItemNumber == images.Count ? images[ItemNumber - 1] : images[ItemNumber], DestinationPath);
        }

        override protected bool ApproveSourceAndDestination(Uri SourcePath, ref ImageFileFormat EstimatedSourceImageFormat, ref IFrameJob SuggestedJob, ref Uri DestinationPath, ref ImageFileFormat DestinationImageFormat, object Context)
        {
            // The context is the view model stored in BatchItem.Context by the constructor. A null
            // context refuses the item.
            IP2ImageViewModel context = (IP2ImageViewModel)Context;
            if (context == null)
                return false;

            // mainVM may replace the suggested job, destination path and destination format
            // through the refs. The estimated source format is not passed on.
            mainVM.ExecuteOnBatchApprove(images, context, ref SuggestedJob, ref DestinationPath, ref DestinationImageFormat);

            return true;
        }

        override protected bool ApproveSavingFrame(Uri SourcePath, Uri DestinationPath, uint Index, ref IImageMetadata TheMetadata, ref IImageFrame TheFrame, ref System.Windows.Media.Color? BackgroundAlpha)
        {
            // Magenta background, the same colour the single-image saver sends with its frame.
            BackgroundAlpha = System.Windows.Media.Color.FromRgb(255,0,255);
            // Only frame index 0 is approved, so each file contributes just its first frame.
            return Index == 0;
        }

        override protected void AsyncAfterJobExecution(ref IImageMetadata TheMetadata, ref IImageFrame TheFrame)
        {
        }

        override protected bool HandleItemError(Uri SourcePath, Uri DestinationPath, ProcessStage Stage, Exception Error)
        {
            // Finds the image by comparing local paths. If several match, the last one wins. If
            // none match, the error is reported with a null image.
            IP2ImageViewModel vm = null;
            for (int i = 0; i < images.Count; i++)
            { 
                if (images[i].File.LocalPath == SourcePath.LocalPath)
                {
                    vm = images[i];
                }
            }
            IP2ErrorInformation err;
            err.error = IP2Error.BATCH;
            err.imageProcessorResultCode = ResultCode.ErrorUnclassified;
            err.ex = Error;
            err.imageViewModel = vm;
            // Whatever ExecuteOnBatchError returns becomes this method's result for the failed
            // item.
            return mainVM.ExecuteOnBatchError(batchType, images, vm, err, dispatcher);
        }

        override protected void HandleBatchError(Exception Error)
        {
            IP2ErrorInformation err;
            err.error = IP2Error.BATCH;
            err.imageProcessorResultCode = ResultCode.ErrorUnclassified;
            err.ex = Error;
            err.imageViewModel = null;
            // The error is reported first, and only then is the processor released from mainVM's
            // shared state.
            mainVM.ExecuteOnBatchError(batchType, images, null, err, dispatcher);
            if (mainVM.current_operation == this)
            {
                mainVM.current_operation = null;
                mainVM.IsMultiProcessing = false;
            }
        }

        override protected bool HandleWarning(int ItemNumber, Uri PathInfo, ProcessStage Stage, string Message, ResultCode WarningCode)
        {
            // Every warning is accepted with true and is not passed on to mainVM.
            return true;
        }

        /// <summary>
        /// Metadata is always requested; thumbnail, save and transform batches load files.
        /// </summary>
        override protected bool ApproveLoading(Uri SourcePath, ImageFileFormat SourceFileFormat, UInt64 FileSize, out bool LoadMetadata, ref bool PrioterizeRawLoader)
        {
            LoadMetadata = true;
            // Overrides whatever the caller suggested, so the raw loader is never given priority
            // here.
            PrioterizeRawLoader = false;
            if (
                    batchType == IP2BatchType.GENERATING_THUMBNAIL 
                    || batchType == IP2BatchType.SAVING
                    || batchType == IP2BatchType.TRANSORMING
                )
            {
                return true;
            }
            return false;
        }

        override protected bool ApproveLoadingFrame(Uri SourcePath, uint FrameIndex, uint Width, uint Height, PixelFormat HDX4PixelFormat, IImageMetadata Metadata)
        {
            // Same path lookup as HandleItemError.
            IP2ImageViewModel vm = null;
            for (int i = 0; i < images.Count; i++)
            {
                if (images[i].File.LocalPath == SourcePath.LocalPath)
                {
                    vm = images[i];
                }
            }
            // Frame size, pixel format and metadata are stored on the view model before the
            // decision, so thumbnail batches record them too even though they are refused below.
            vm.MetaData = Metadata;
            vm.MetaHeight = Height;
            vm.MetaWidth = Width;
            vm.PixelFormat = HDX4PixelFormat;
            if (
                    batchType == IP2BatchType.SAVING
                    || batchType == IP2BatchType.TRANSORMING
                )
            {
                return true;
            }
            return false;
        }

        override protected bool ApproveJobExecution(Uri SourcePath, uint Index, IImageFrame ImageFrame, IImageMetadata ImageMetadata, ref IFrameJob FrameJob)
        {
            // Jobs run only for the batch types whose frames were approved in ApproveLoadingFrame.
            if (
                    batchType == IP2BatchType.SAVING
                    || batchType == IP2BatchType.TRANSORMING
                )
            {
                return true;
            }
            return false;
        }

        override protected bool ApproveSaving(Uri SourcePath, ref Uri DestinationPath, ref ImageFileFormat DestinationFileFormat, ref float CompressionRatio, IImageMetadata GlobalMetadata, object Context)
        {
            // Transforming batches run their job but are refused here, so only SAVING batches
            // write files. mainVM may change the destination path and format. The compression
            // ratio is left as given.
            if (batchType == IP2BatchType.SAVING )
            {
                mainVM.ExecuteOnApproveSaving(images, (IP2ImageViewModel)Context, ref DestinationPath, ref DestinationFileFormat);
                return true;
            }
            return false;
        }
    }
}
