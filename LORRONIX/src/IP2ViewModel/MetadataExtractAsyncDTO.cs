/*
 * Loads one image for a single ImageLoadInfoEntry and copies the first frame's metadata, size,
 * pixel format, frame and bitmap onto that entry as the loader calls Approve and ReceiveFrame.
 * Results and failures go back to the owning ImageViewModel. DtoCommit and DtoError pass the entry
 * and file path, DtoReportProgress passes a progress value, and HandleError wraps the exception in
 * a DispatchDtoCommand sent through the dispatcher. Each path that ends the operation clears the
 * owner's current operation only if it still points at this instance.
 */
using LORRONIX.ImageProcessor2.Interop;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LORRONIX.ImageProcessor2;
using System.Windows;
using static IP2ViewModel.Utils;


namespace IP2ViewModel {
    class MetadataExtractAsyncDTO : AsyncImageLoader {

        ImageViewModel _Owner;
        ImageLoadInfoEntry request;
        string _FilePath;

        void DtoCommit()
        {
            _Owner.ProcessMetadataOfLoadEntry(request, _FilePath);
            // The identity check keeps this instance from clearing a different operation that has
            // since been registered on the owner.
            if (_Owner.GetCurrentOperation() == this)
            {
                _Owner.SetCurrentOperation(null);
            }
        }

        void DtoReportProgress(float progress_value)
        {
            _Owner.ReportLoadProgress(request, progress_value);
        }

        void DtoError()
        {
            _Owner.ProcessMetadataOfLoadEntryError(request, _FilePath);
            if (_Owner.GetCurrentOperation() == this)
            {
                _Owner.SetCurrentOperation(null);
            }
        }

        #region ImageLoadRequest

        protected override void HandleError(Exception exception)
        {
            // The failure is reported as an unclassified image-loading error tied to this entry,
            // and it carries the original exception.
            DispatchDtoCommand dto = new DispatchDtoCommand();
            dto.ResultCode = ResultCode.ErrorUnclassified;
            dto.Error = IP2Error.LOADING_IMAGE;
            dto.Exception = exception;
            dto.Request = request;
            _Owner.DispatchDtoToDevice(dto, dispatcher);

            if (_Owner.GetCurrentOperation() == this)
            {
                _Owner.SetCurrentOperation(null);
            }
        }

        protected override void AsyncBeforeReceive(uint bytesRead, ref IImageFrame frame, ref IImageMetadata metaData)
        { }

        protected override bool HandleWarning(string warning, ResultCode resultCode)
        {
            return true; // continue
        }

        protected override ApprovalOptions Approve(uint frameIndex, uint width, uint height, LORRONIX.ImageProcessor2.Interop.PixelFormat fmt, System.Windows.Media.PixelFormat? format, IImageMetadata metadata, out uint thumbSize)
        {
            // thumbSize is taken from the owner for every frame, including frames that are
            // declined below.
            thumbSize = _Owner.ThumbnailSize;

            // Only frame 0 is approved and recorded, so a multi-frame file contributes just its
            // first frame's metadata and dimensions.
            if (frameIndex == 0)
            {
                request.MetaData = metadata;
                request.MetaHeight = height;
                request.MetaWidth = width;
                request.PixelFormat = fmt;

                return  ApprovalOptions.ApproveLandscapePortrait |
                        ApprovalOptions.ApproveNative |
                        ApprovalOptions.NoColorConversion;
            }
            else
            {
                return ApprovalOptions.None;
            }
        }

        protected override void ReceiveFrame(uint frameIndex, IImageMetadata metaData, IImageFrame frame, WriteableBitmap bitmap, WriteableBitmap thumbnail)
        {
            // The first non-null frame received is kept, while the bitmap is overwritten on every
            // call.
            if (request.Frame == null)
            {
                request.Frame = frame ?? request.Frame;
            }

            request.Bitmap = bitmap;
        }

        #endregion ImageLoadRequest
    }
}
