/*
 * Loads one image file in the background for an IP2ImageViewModel and writes the results back into
 * it. The constructor wires the base loader's events and starts loading at once, passing
 * mainVM.current_operation. Approve accepts only frame 0, recording its metadata, size and format
 * on the view model and requesting a converted WPF bitmap. ReceiveFrame then stores that frame and
 * bitmap. Success, cancellation and errors are each reported to mainVM, and current_operation is
 * cleared only while it still refers to this loader.
 */
using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Interop;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PixelFormat = LORRONIX.ImageProcessor2.Interop.PixelFormat;

namespace IP2ViewModel
{
    class IP2AsyncImageLoader : AsyncImageLoader
    {
        private IP2ImagesViewModel mainVM;
        private IP2ImageViewModel vm;
        /// <summary>
        /// Copied once at construction, so every callback reports the same path that was used to
        /// start the load.
        /// </summary>
        private string path;

        public IP2AsyncImageLoader(IP2ImagesViewModel mainVM, IP2ImageViewModel vm)
            : base(new SafeDispatcher(mainVM.mainWindow.Dispatcher), mainVM.hdx4ImageProcessor, vm.File, true, 0, 2, 200)
        {
            this.mainVM = mainVM;
            this.vm = vm;
            path = vm.File.LocalPath;

            LoadingCanceled += IP2AsyncImageLoader_LoadingCanceled;
            LoadingProgressed += IP2AsyncImageLoader_LoadingProgressed;
            LoadingSucceeded += IP2AsyncImageLoader_LoadingSucceeded;
            // The handlers are subscribed before StartLoading, so no event raised during loading
            // finds them missing.
            StartLoading(mainVM.current_operation, false);
        }

        private void IP2AsyncImageLoader_LoadingSucceeded()
        {
            mainVM.ExecuteOnLoadingSucceeded(vm, path);

            // Another operation may have replaced current_operation since this one started.
            // Checking identity keeps this loader from clearing the newer operation's marker.
            if (this == mainVM.current_operation)
                mainVM.current_operation = null;
        }

        private void IP2AsyncImageLoader_LoadingProgressed(float ProgressPercent)
        {
            mainVM.ExecuteOnLoadingProgressed(vm, ProgressPercent);
        }

        private void IP2AsyncImageLoader_LoadingCanceled()
        {
            mainVM.ExecuteOnLoadingCanceled(vm, path);

            if (this == mainVM.current_operation)
                mainVM.current_operation = null;
        }

        protected override void HandleError(Exception Error)
        {
            IP2ErrorInformation errorInformation = new IP2ErrorInformation();
            errorInformation.error = IP2Error.LOADING_IMAGE;
            errorInformation.imageProcessorResultCode = ResultCode.ErrorUnclassified;
            errorInformation.ex = Error;
            errorInformation.imageViewModel = vm;
            mainVM.ExecuteOnError(errorInformation, dispatcher);
            if (this == mainVM.current_operation)
                mainVM.current_operation = null;
        }

        protected override void AsyncBeforeReceive(uint Idx, ref IImageFrame ImageFrame, ref IImageMetadata Metadata) { }

        protected override bool HandleWarning(string Message, ResultCode WarningCode)
        {
            return true;
        }

        protected override ApprovalOptions Approve(uint Idx, uint Width, uint Height, PixelFormat HDX4PixelFormat, System.Windows.Media.PixelFormat? WPFPixelFormat, IImageMetadata Metadata, out uint ThumbnailSize)
        {
            // The out parameter must be set on every path, including the rejected frames.
            ThumbnailSize = mainVM.ThumbnailSize;
            // Only the first frame is taken. Every later index returns None and is not delivered.
            if (Idx == 0)
            {
                vm.MetaData = Metadata;
                vm.MetaHeight = Height;
                vm.MetaWidth = Width;
                vm.PixelFormat = HDX4PixelFormat;
                return ApprovalOptions.AsWPF | ApprovalOptions.RequestFormatConversion;
            }

            return ApprovalOptions.None;
        }

        protected override void ReceiveFrame(uint Idx, IImageMetadata Metadata, IImageFrame ImageFrame, WriteableBitmap Bitmap, WriteableBitmap Thumbnail)
        {
            // Keeps the first frame received, while Bitmap is replaced on each call.
            if (vm.Frame == null)
                vm.Frame = ImageFrame ?? vm.Frame;

            vm.Bitmap = Bitmap;
        }
    }
}
