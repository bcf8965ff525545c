/*
 * Extracts metadata and thumbnails for a list of image view models in one background batch. The
 * constructor gathers each image's Uri in list order, subscribes its handlers and starts
 * extraction at once. Each result is matched back by Uri equality, so every list entry with an
 * equal Uri receives it. Progress is reported in both modes, while start and cancellation are
 * reported only when bShowProgress is set. Completion always reports success; without
 * bShowProgress it also raises the background-thumbnail notification.
 */
using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Interop;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace IP2ViewModel
{
    class IP2AsyncThumbnailExtractor : AsyncMetaThumbnailExtractor
    {
        private IList<IP2ImageViewModel> images;
        private IP2ImagesViewModel mainVM;

        public IP2AsyncThumbnailExtractor(IP2ImagesViewModel mainVM, IList<IP2ImageViewModel> images, bool bShowProgress) : base(new SafeDispatcher(mainVM.mainWindow.Dispatcher), mainVM.hdx4ImageProcessor)
        {
            this.mainVM = mainVM;
            this.images = images;

            ExtractionCompleted += IP2AsyncThumbnailExtractor_ExtractionCompleted;
            MetadataExtracted += IP2AsyncThumbnailExtractor_MetadataExtracted;
            ThumbnailExtracted += IP2AsyncThumbnailExtractor_ThumbnailExtracted;

            // The array keeps the same order as images, so an index into one matches the other.
            Uri[] targetUris = new Uri[images.Count];
            for (int i = 0; i < targetUris.Length; i++)
            {
                targetUris[i] = images[i].File;
            }

            if (bShowProgress)
            {
                ExtractionCanceled += IP2AsyncThumbnailExtractor_ExtractionCanceled;
                mainVM.ExecuteOnExtractionStart(images);
            }
            else
            {
                // In this mode both completion handlers run, and no cancel handler is attached.
                ExtractionCompleted += IP2AsyncThumbnailExtractor_Thumbnail_ExtractionCompleted;
            }
            ExtractMetaThumbnails(null, targetUris, mainVM.ThumbnailSize, true);
        }

        private void IP2AsyncThumbnailExtractor_ThumbnailExtracted(object Tag, Uri FilePath, WriteableBitmap Thumbnail)
        {
            for (int i = 0; i < images.Count; i++)
            {
                // Uri's == compares by value, so separate Uri instances for the same file still
                // match.
                if (images[i].File == FilePath)
                {
                    images[i].Thumbnail = Thumbnail;
                }
            }
        }

        private void IP2AsyncThumbnailExtractor_MetadataExtracted(object Tag, Uri FilePath, IImageMetadata Metadata)
        {
            for (int i = 0; i < images.Count; i++)
            {
                if (images[i].File == FilePath)
                {
                    images[i].MetaData = Metadata;
                    // Progress comes from the image's position in the list, not from how many
                    // results have arrived. Example: with 4 images, a match at index 1 reports 100
                    // / 4 × 2 = 50, whatever order the results come in.
                    float progress = (100f / images.Count) * (i + 1);
                    mainVM.ExecuteOnExtractionProgressed(images[i], progress);
                }
            }
        }

        private void IP2AsyncThumbnailExtractor_ExtractionCompleted(object Tag)
        {
            if (this == mainVM.current_operation)
                mainVM.current_operation = null;

            mainVM.ExecuteOnExtractionSucceeded(images);
        }

        private void IP2AsyncThumbnailExtractor_Thumbnail_ExtractionCompleted(object Tag)
        {
            mainVM.ExecuteOnThumbnailInBackgroundExtractionSucceeded(images);
        }

        private void IP2AsyncThumbnailExtractor_ExtractionCanceled(object Tag)
        {
            if (this == mainVM.current_operation)
                mainVM.current_operation = null;
            mainVM.ExecuteOnExtractionCanceled(images);
        }

        /// <summary>
        /// The error is reported with no view model attached. Returning true for every failed file
        /// lets the batch go on with the rest.
        /// </summary>
        protected override bool HandleExtractionError(object Tag, uint Index, Uri FilePath, Exception Error)
        {
            IP2ErrorInformation errorInformation = new IP2ErrorInformation();
            errorInformation.error = IP2Error.LOADING_IMAGE;
            errorInformation.imageProcessorResultCode = ResultCode.ErrorUnclassified;
            errorInformation.ex = Error;
            errorInformation.imageViewModel = null;
            mainVM.ExecuteOnError(errorInformation, dispatcher);
            return true;
        }
    }
}
