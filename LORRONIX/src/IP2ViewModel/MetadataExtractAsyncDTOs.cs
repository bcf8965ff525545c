/*
 * Collects metadata and thumbnails for a batch of ImageLoadInfoEntry items from an asynchronous
 * extractor and hands the batch back to the owning ImageViewModel. Per-file callbacks find the
 * entries whose File equals the reported Uri and set their MetaData or Thumbnail; the metadata
 * callback also reports progress. DtoCommitAll, DtoErrorForAll and DtoUpdateAll pass the whole
 * list to the owner, and the first two first clear the owner's current operation if it is still
 * this instance.
 */
using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Interop;
using System;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Windows;
using static IP2ViewModel.Utils;

namespace IP2ViewModel
{
    class MetadataExtractAsyncDTOs : AsyncMetaThumbnailExtractor
    {
        #region MetadataExtractAsync

        IList<ImageLoadInfoEntry> not_loading_entries;
        ImageViewModel _Owner;

        protected override bool HandleExtractionError(object context, uint bytesRead, Uri source, Exception error)
        {
            DispatchDtoCommand dto = new DispatchDtoCommand();
            dto.ResultCode = ResultCode.ErrorUnclassified;
            dto.Error = IP2Error.LOADING_IMAGE;
            dto.Exception = error;
            // Request is null because the error is not tied to any single entry of the batch.
            dto.Request = null;
            _Owner.DispatchDtoToDevice(dto, dispatcher);
            return true;
        }


        void DtoSetMetaDataForFile(object context, Uri source_file, IImageMetadata exif_data)
        {
            //find correct file, assign metadata and report progress

            for (int i=0; i<not_loading_entries.Count; i++)
            {
                // Every entry with a matching Uri is updated, so duplicate files in the list each
                // receive the same metadata and progress report.
                if (not_loading_entries[i].File == source_file)
                {
                    not_loading_entries[i].MetaData = exif_data;
                    // Progress reflects the entry's position in the list, not how many files are
                    // done: with 4 entries, a match at index 1 gives 100/4*2 = 50.
                    float progress = 100f / not_loading_entries.Count * (i + 1);
                    _Owner.ReportMetadataProgress(not_loading_entries[i], progress);
                }
            }

        }

        void DtoSetThumbnailForFile(object context, Uri source_file, System.Windows.Media.Imaging.WriteableBitmap bitmap)
        {
            //find correct file and assign thumbnail
            for (int i = 0; i < not_loading_entries.Count; i++)
            {
                if (not_loading_entries[i].File == source_file)
                {
                    not_loading_entries[i].Thumbnail = bitmap;
                }
            }

        }

        void DtoCommitAll(object context)
        {
            // The operation is cleared before the owner processes the collection, which is the
            // reverse of the single-file commit order.
            if (_Owner.GetCurrentOperation() == this)
            {
                _Owner.SetCurrentOperation(null);
            }
            _Owner.ProcessMetadataOfLoadEntryCollection(not_loading_entries);
        }

        void DtoErrorForAll(object context)
        {
            if (_Owner.GetCurrentOperation() == this)
            {
                _Owner.SetCurrentOperation(null);
            }
            _Owner.ProcessMetadataOfLoadEntryCollectionError(not_loading_entries);
        }

        void DtoUpdateAll(object context)
        {
            // Unlike the commit and error paths, this leaves the owner's current operation set.
            _Owner.UpdateMetadataOfLoadEntryCollection(not_loading_entries);
        }

        #endregion MetadataExtractAsync
    }
}
