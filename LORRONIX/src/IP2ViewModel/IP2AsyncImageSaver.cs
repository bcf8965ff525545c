/*
 * Saves one image view model's preview frame to a file in the background and reports the outcome
 * to the images view model. The constructor attaches the event handlers, then in order starts the
 * saver with mainVM.current_operation, sends PreviewFrame with PreviewMetaData on a magenta
 * background, and calls Finish. Success, cancellation and errors each notify mainVM and clear
 * current_operation only if it still refers to this saver. Unlike the batch processor,
 * IsMultiProcessing is never touched. Warnings are accepted without being reported.
 */
using System;
using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Interop;

namespace IP2ViewModel
{
    internal class IP2AsyncImageSaver : AsyncImageSaver
    {
        private IP2ImagesViewModel mainVM;
        private IP2ImageViewModel vm;
        private string path;

        public IP2AsyncImageSaver(IP2ImagesViewModel mainVM, IP2ImageViewModel vm, string filePath)
            : base(new SafeDispatcher(mainVM.mainWindow.Dispatcher),
                 mainVM.hdx4ImageProcessor,
                 mainVM.CompressionRatio,
                 new Uri(filePath),
                 200u,
                 null
                 )
        {
            this.mainVM = mainVM;
            this.vm = vm;
            this.path = filePath;
            // Handlers are attached before StartSaving so that no event raised during the save is
            // missed.
            this.SavingCanceled += IP2AsyncImageSaver_SavingCanceled;
            this.SavingProgressed += IP2AsyncImageSaver_SavingProgressed;
            this.SavingSucceeded += IP2AsyncImageSaver_SavingSucceeded;

            // Start, send the single frame, then Finish: the frame goes in between the other two
            // calls.
            this.StartSaving(mainVM.current_operation, null);
            this.SendFrame(vm.PreviewFrame, vm.PreviewMetaData, System.Windows.Media.Colors.Magenta);
            this.Finish();
        }

        private void IP2AsyncImageSaver_SavingSucceeded()
        {
            // Only released if no other operation has replaced this saver.
            if (mainVM.current_operation == this)
            {
                mainVM.current_operation = null;
            }
            mainVM.ExecuteOnSaveSucceeded(vm, path);
        }

        private void IP2AsyncImageSaver_SavingProgressed(float ProgressPercent)
        {
            mainVM.ExecuteOnSaveProgressed(vm, ProgressPercent);
        }

        private void IP2AsyncImageSaver_SavingCanceled()
        {
            if (mainVM.current_operation == this)
            {
                mainVM.current_operation = null;
            }
            mainVM.ExecuteOnSaveCanceled(vm, path);
        }

        protected override bool HandleWarning(string Message, ResultCode WarningCode)
        {
            return true;
        }

        /// <summary>
        /// The error is reported with the view model attached before current_operation is released.
        /// </summary>
        protected override void HandleError(Exception Error)
        {
            IP2ErrorInformation err;
            err.error = IP2Error.SAVING_IMAGE;
            err.imageProcessorResultCode = ResultCode.ErrorUnclassified;
            err.ex = Error;
            err.imageViewModel = vm;
            mainVM.ExecuteOnError(err, dispatcher);
            if (mainVM.current_operation == this)
            {
                mainVM.current_operation = null;
            }
        }
    }
}
