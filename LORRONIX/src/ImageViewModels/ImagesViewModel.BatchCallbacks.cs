/*
 * Wraps delegate fields as callable methods so the view model can raise save-target, progress,
 * batch and go-on requests to any subscriber. Each raiser checks its delegate for null first, so
 * with no subscriber it does nothing, and the two bool raisers default to opposite answers. Only
 * the batch-changed raiser keeps state: for an Add batch it merges new images into the shared
 * Images list, notifying bindings, before passing the incoming list on to its handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Security.Cryptography;
namespace ImageViewModels
{
    internal partial class ImagesViewModel : BaseViewModel
    {
        /// <summary>
        /// Returns false when no handler is attached; outputUri and format then keep the caller's
        /// values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ExecuteOnApproveSaving(IList<ImageFileItem> images, ImageFileItem
           image, ref Uri outputUri, ref LORRONIX.ImageProcessor2.Interop.ImageFileFormat format)
        { return approveSaving?.Invoke(this, images, image, ref outputUri, ref format) == true; }

        /// <summary>
        /// Progress is passed through unchanged, with no range check here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ExecuteOnBatchProgressed(IP2ViewModel.IP2BatchType batchType, IList<ImageFileItem> images, ImageFileItem image, float progress)
        { if (batchProgressed != null)batchProgressed(this, batchType, images, image, progress); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ExecuteOnBatchOverallProgressed(IP2ViewModel.IP2BatchType batchType, IList<ImageFileItem> images, float progress)
        { if (batchOverallProgressed != null)batchOverallProgressed(this, batchType, images, progress); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ExecuteOnBatchSucceeded(IP2ViewModel.IP2BatchType batchType, IList<ImageFileItem> imagesViewModel)
        {
            b outerScope = new b();
            outerScope.imagesViewModel = imagesViewModel;
            // Only Add batches change Images; other batch types go straight to the handler below.
            if (batchType == IP2ViewModel.IP2BatchType.Add)
            {
                c loopScope = new c();
                loopScope.cg = outerScope;
                for (loopScope.i = 0; loopScope.i < loopScope.cg.imagesViewModel.Count; loopScope.i++)
                {
                    // Both tests must pass. Because an added image is already in Images when the
                    // next index is tested, a repeat inside the same batch is skipped too: a batch
                    // [A, B, A] against an empty list adds only A and B.
                    if (!Images.Contains(loopScope.cg.imagesViewModel[loopScope.i]) && Images.Where(loopScope.ch).Count() == 0)
                    {
                        Images.Add(loopScope.cg.imagesViewModel[loopScope.i]);
                        // Raised once per appended image, so two additions send two notifications,
                        // and none are sent when every image is skipped.
                        OnPropertyChanged(nameof(Images));
                    }
                }
            }
            // Runs after the merge, so the handler sees the updated Images and gets the full
            // incoming list, including skipped entries.
            if (batchSucceeded != null)
                batchSucceeded(this, batchType, outerScope.imagesViewModel);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ExecuteOnBatchCanceled(IP2ViewModel.IP2BatchType batchType, IList<ImageFileItem> images)
        { if (batchCanceled != null)batchCanceled(this, batchType, images); }

        /// <summary>
        /// Returns true when no handler is attached, so processing goes on by default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ExecuteOnBatchError(IP2ViewModel.IP2BatchType batchType, IList<ImageFileItem> images, ImageFileItem image, ErrorInformation options, LORRONIX.ImageProcessor2.SafeDispatcher dispatcher = null)
        { return batchError == null || batchError(this, batchType, images, image, options, dispatcher); }
    }
}
