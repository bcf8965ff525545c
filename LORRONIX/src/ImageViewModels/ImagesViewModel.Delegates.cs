/*
 * Declares only nested delegate signatures inside a partial class, with no fields, state or logic
 * of their own, so any call order or threading comes from the code that invokes them. Each takes
 * the invoking object first, then whichever of view-model items, batch type, progress value, path
 * or error it needs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Algorithms;
using LORRONIX.ImageProcessor2.EditSession;
using LORRONIX.ImageProcessor2.Interop;
using LORRONIX.ImageProcessor2.Jobs;
using LORRONIX.ImageProcessor2.Scheduler;
using LORRONIX.ImageProcessor2.Batch;
using IP2Wrapper;
using util.Color;

namespace ImageViewModels
{
    internal partial class ImagesViewModel : BaseViewModel
    {
        #region Delegates

        /// <summary>
        /// The bool result goes back to the invoker, and the trailing dispatcher defaults to null,
        /// so callers may leave it out.
        /// </summary>
        public delegate bool BatchErrorEventHandler(object sender, IP2ViewModel.IP2BatchType batchType, IList<ImageFileItem> imagesViewModel, ImageFileItem imageViewModel, ErrorInformation error, SafeDispatcher dispatcher = null);

        /// <summary>
        /// Its three ref parameters let a handler overwrite the caller's suggested frame job,
        /// destination Uri and output format in place before the bool result is returned.
        /// </summary>
        public delegate bool BatchApproveEventHandler(object sender, IList<ImageFileItem> imagesViewModel, ImageFileItem imageViewModel, ref IFrameJob SuggestedJob, ref Uri DestinationPath, ref ImageFileFormat DestinationImageFormat);

        /// <summary>
        /// Carries the path as a plain string, not as the Uri used by the destination delegates.
        /// </summary>
        public delegate void DirectoryChangedEventHandler(object sender, string path);

        public delegate void BatchEventHandler(object sender, IP2ViewModel.IP2BatchType batchType, IList<ImageFileItem> imagesViewModel);

        /// <summary>
        /// Same signature as ImagesProcessedEventHandler, but the two are distinct types, so a handler of
        /// one cannot be assigned to the other without wrapping it.
        /// </summary>
        public delegate void ImagesEventHandler(object sender, IList<ImageFileItem> imagesViewModel);

        public delegate void LoadingEventHandler(object sender, ImageFileItem imageViewModel, string path);

        public delegate void BatchItemEventHandler(object sender, IP2ViewModel.IP2BatchType batchType, IList<ImageFileItem> imagesViewModel, ImageFileItem imageViewModel, Uri targetPath);

        /// <summary>
        /// Same signature as ProgressEventHandler, and likewise not interchangeable with it.
        /// </summary>
        public delegate void ExtractionProgressEventHandler(object sender, ImageFileItem imageViewModel, float progress);

        /// <summary>
        /// Takes the same arguments as WPF's MessageBox.Show, without an owner window, so a handler
        /// can pass them on unchanged and return the user's MessageBoxResult.
        /// </summary>
        public delegate MessageBoxResult MessageBoxEventHandler(object sender, string messageBoxText, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options);

        public delegate void ProgressEventHandler(object sender, ImageFileItem imageViewModel, float progress);

        public delegate void BatchProgressEventHandler(object sender, IP2ViewModel.IP2BatchType batchType, IList<ImageFileItem> imagesViewModel, ImageFileItem imageViewModel, float progress);

        public delegate void ImagesProcessedEventHandler(object sender, IList<ImageFileItem> imagesViewModel);

        /// <summary>
        /// Same as BatchApproveEventHandler without the job parameter, so only the destination Uri and
        /// format can be changed in place.
        /// </summary>
        public delegate bool ApproveSavingEventHandler(object sender, IList<ImageFileItem> imagesViewModel, ImageFileItem imageViewModel, ref Uri DestinationPath, ref ImageFileFormat DestinationImageFormat);

        public delegate void BatchOverallProgressEventHandler(object sender, IP2ViewModel.IP2BatchType batchType, IList<ImageFileItem> imagesViewModel, float progress);

        /// <summary>
        /// The dispatcher is optional and defaults to null.
        /// </summary>
        public delegate void ErrorEventHandler(object sender, ErrorInformation error, SafeDispatcher dispatcher = null);

        #endregion
    }
}
