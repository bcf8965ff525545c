/*
 * Turns user actions (stop, add, load, save, preview or apply a profile) into operation objects
 * handed to SetCurrentOperation. Each operation is built from a list of ImageFileItem values and,
 * for processing, a frame job that hdx4ImageProcessor creates from XML profile text.
 * hdx4ImageProcessor is set in InitializeProcessor and is cast and used by the load, save and
 * profile methods. Failures while setting up a job are reported through OnProcessingError with an
 * IP2Error code instead of propagating. Message-box and directory-change subscribers live in
 * delegate fields that are updated without locks through compare-exchange loops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using Ralbevel.Exceptions;
using Ralbevel.Localization;
using Ralbevel.Presentation.ViewModel;
using Ralbevel.Presentation.ViewModel.Base;
using Ralbevel.Presentation.ViewModel.Helper;
using Ralbevel.Product.Base;
using Ralbevel.Product.PhotoBoost.Base;
using LORRONIX.ImageProcessor2.Interop;

namespace ImageViewModels
{
	internal partial class ImagesViewModel : BaseViewModel
	{
		/// <summary>
		/// Passes the current operation, if there is one, to jh, and also raises stopRequested. The
		/// flag is set even when no operation exists, so a stop still registers when only
		/// IsProcessing made the command available.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ExecuteStop(object parameter)
		{
			if (GetCurrentOperation() != null)
			{
				jh(GetCurrentOperation());
			}
			if (!stopRequested)
			{
				stopRequested = true;
			}
		}

		/// <summary>
		/// The stop command is enabled while an operation is current or IsProcessing is true, and
		/// disabled only when both are false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CanExecuteStop(object parameter)
		{
			if (GetCurrentOperation() != null || IsProcessing)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// A COMException anywhere in the try becomes a MissingComponentException with
		/// ActionType.Reinstall, which reaches the caller. Any other exception is reported as
		/// INITIALIZE_HDX4IMAGEPROCESSOR2 and swallowed. If ji or jj throws, hdx4ImageProcessor has
		/// already been assigned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitializeProcessor()
		{
			try
			{
				hdx4ImageProcessor = new HDX4ImageProcessor();
				PEKKAOIGPNBEFFIMNEPEDNMIBLMAHEBJEIAO = ji(hdx4ImageProcessor);
				BBMPAJCMKBHAGMPLDKCMLDOIFJHAMNGKNONM = jj(hdx4ImageProcessor);
			}
			catch (COMException)
			{
				throw new MissingComponentException(AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(4044), ActionType.Reinstall);
			}
			catch (Exception ex)
			{
				ErrorInformation error = default(ErrorInformation);
				error.error = IP2ViewModel.IP2Error.INITIALIZE_HDX4IMAGEPROCESSOR2;
				error.imageProcessorResultCode = ResultCode.ErrorUnclassified;
				error.ex = ex;
				OnProcessingError(error, null);
			}
		}

		/// <summary>
		/// A null or empty list starts nothing; otherwise a ThumbnailExtractor runs with false as
		/// its third argument, where AddFiles passes true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddImages(IList<ImageFileItem> images)
		{
			if (images != null && images.Count > 0)
			{
				SetCurrentOperation(new ThumbnailExtractor(this, images, false));
			}
		}

		/// <summary>
		/// Item1 must be absolute path text, because new Uri throws on a relative path. Item2
		/// becomes RelativeFolderPath only when it has non-whitespace text. An empty list still
		/// starts an extractor, unlike AddImages. Example: ("C:\pics\a.jpg", "trip") gives FileName
		/// a.jpg, FileNameWithoutExtension a and RelativeFolderPath trip.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddFiles(IList<Tuple<string, string>> files)
		{
			if (files == null)
			{
				return;
			}
			IList<ImageFileItem> images = new List<ImageFileItem>();
			foreach (Tuple<string, string> file in files)
			{
				ImageFileItem image = new ImageFileItem();
				Uri uri = new Uri(file.Item1);
				image.File = uri;
				image.FileName = Path.GetFileName(file.Item1);
				image.FileNameWithoutExtension = Path.GetFileNameWithoutExtension(file.Item1);
				image.FileFormat = GetImageFileFormat(uri);
				if (!string.IsNullOrWhiteSpace(file.Item2))
				{
					image.RelativeFolderPath = file.Item2;
				}
				images.Add(image);
			}
			SetCurrentOperation(new ThumbnailExtractor(this, images, true));
		}

		/// <summary>
		/// Wraps one path as a one-item LOADING batch built from CurrentXmlProfile, SaveDir and
		/// TargetFileFormat. Unlike SaveCurrentImage, an exception while creating the frame job is
		/// not caught here, and new Uri(SaveDir) throws if SaveDir is not absolute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadImage(string path)
		{
			IList<ImageFileItem> images = new List<ImageFileItem>();
			ImageFileItem image = new ImageFileItem();
			Uri uri = new Uri(path);
			image.File = uri;
			image.FileName = Path.GetFileName(path);
			image.FileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
			image.FileFormat = GetImageFileFormat(uri);
			images.Add(image);
			IFrameJob frameJob = ((HDX4ImageProcessor)hdx4ImageProcessor).CreateFrameJobFromXml(CurrentXmlProfile, null);
			SetCurrentOperation(new BatchImageProcessor(this, IP2ViewModel.IP2BatchType.LOADING, images, frameJob, new Uri(SaveDir), TargetFileFormat));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ImageFileFormat GetImageFileFormat(Uri file)
		{
			return jk(io(file));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void QueueImageTask(ImageFileItem image)
		{
			SetCurrentOperation(new ImageLoader(this, image));
		}

		/// <summary>
		/// If building a frame job from CurrentXmlProfile throws, the error is reported as
		/// SAVING_IMAGE against CurrentImage and no save starts. Otherwise an ImageSaver for
		/// CurrentImage and path becomes the current operation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveCurrentImage(string path)
		{
			IFrameJob frameJob;
			try
			{
				frameJob = ((HDX4ImageProcessor)hdx4ImageProcessor).CreateFrameJobFromXml(CurrentXmlProfile, null);
			}
			catch (Exception ex)
			{
				ErrorInformation error = default(ErrorInformation);
				error.error = IP2ViewModel.IP2Error.SAVING_IMAGE;
				error.imageProcessorResultCode = ResultCode.ErrorUnclassified;
				error.ex = ex;
				error.imageViewModel = CurrentImage;
				OnProcessingError(error, null);
				return;
			}
			IList<ImageFileItem> images = new List<ImageFileItem>();
			images.Add(CurrentImage);
			SetCurrentOperation(new ImageSaver(this, CurrentImage, path));
		}

		/// <summary>
		/// A null folder falls back to SaveDir. A missing folder is created only when the message
		/// box returns OK. With no handler the result stays None, so the method returns without
		/// saving. The images are copied into a new list, so later changes to the caller's list do
		/// not reach the batch.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveImages(IList<ImageFileItem> images, string folder)
		{
			if (folder == null)
			{
				folder = SaveDir;
			}
			IFrameJob frameJob;
			IList<ImageFileItem> batch;
			if (!Directory.Exists(folder))
			{
				// The translated text is a format string that receives the folder path.
				string message = string.Format(TranslationManager.Instance.GetString(MDKNOLMJIHAOOGKIBPAGIKFJHEMIPPOMFLDL.OBFMIKMJHHLBMPKGNFOFNCICLKNEKPMBHPBE.DNAHBJHLODABAAGAOBNAGFHGEJPDNLFCAIFG(3722)), folder);
				MessageBoxResult result = MessageBoxResult.None;
				if (messageBoxHandler != null)
				{
					result = ShowMessageBox(message, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
				}
				if (result == MessageBoxResult.OK)
				{
					Directory.CreateDirectory(folder);
				}
				else
				{
					return;
				}
			}
			frameJob = ((HDX4ImageProcessor)hdx4ImageProcessor).CreateFrameJobFromXml(CurrentXmlProfile, null);
			batch = new List<ImageFileItem>();
			foreach (ImageFileItem image in images)
			{
				batch.Add(image);
			}
			SetCurrentOperation(new BatchImageProcessor(this, IP2ViewModel.IP2BatchType.SAVING, batch, frameJob, new Uri(folder), TargetFileFormat));
		}

		/// <summary>
		/// Profile text is assembled from two fixed strings around profileName through two jp
		/// calls. The guards test CurrentImage and jl(CurrentImage), while the frame is taken from
		/// the image argument. Failures are reported as EXECUTING against image, and the
		/// JobExecutor gets false as its last argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PreviewProfile(ImageFileItem image, string profileName)
		{
			if (CurrentImage == null)
			{
				return;
			}
			if (jl(CurrentImage) == null)
			{
				return;
			}
			string xmlProfile = AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3236);
			xmlProfile = jp(xmlProfile, profileName);
			xmlProfile = jp(xmlProfile, AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3380));
			IFrameJob frameJob = null;
			IImageFrame frame = null;
			try
			{
				frameJob = ((HDX4ImageProcessor)hdx4ImageProcessor).CreateFrameJobFromXml(xmlProfile, null);
				frame = (IImageFrame)jl(image);
			}
			catch (Exception ex)
			{
				ErrorInformation error = default(ErrorInformation);
				error.error = IP2ViewModel.IP2Error.EXECUTING;
				error.imageProcessorResultCode = ResultCode.ErrorUnclassified;
				error.ex = ex;
				error.imageViewModel = image;
				OnProcessingError(error, null);
				return;
			}
			SetCurrentOperation(new JobExecutor(this, image, frame, frameJob, false));
		}

		/// <summary>
		/// Follows the same steps as PreviewProfile, except that the JobExecutor receives true as
		/// its last argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyProfile(ImageFileItem image, string profileName)
		{
			if (CurrentImage == null)
			{
				return;
			}
			if (jl(CurrentImage) == null)
			{
				return;
			}
			string xmlProfile = AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3236);
			xmlProfile = jp(xmlProfile, profileName);
			xmlProfile = jp(xmlProfile, AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3380));
			IFrameJob frameJob = null;
			IImageFrame frame = null;
			try
			{
				frameJob = ((HDX4ImageProcessor)hdx4ImageProcessor).CreateFrameJobFromXml(xmlProfile, null);
				frame = (IImageFrame)jl(image);
			}
			catch (Exception ex)
			{
				ErrorInformation error = default(ErrorInformation);
				error.error = IP2ViewModel.IP2Error.EXECUTING;
				error.imageProcessorResultCode = ResultCode.ErrorUnclassified;
				error.ex = ex;
				error.imageViewModel = image;
				OnProcessingError(error, null);
				return;
			}
			SetCurrentOperation(new JobExecutor(this, image, frame, frameJob, true));
		}

		/// <summary>
		/// CompareExchange stores the combined delegate only if the field still holds the value
		/// just read. Otherwise the loop retries with the newer value, so concurrent adds and
		/// removes never drop a subscriber.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddMessageBoxHandler(ImagesViewModel.MessageBoxEventHandler handler)
		{
			ImagesViewModel.MessageBoxEventHandler current = messageBoxHandler;
			ImagesViewModel.MessageBoxEventHandler previous;
			do
			{
				previous = current;
				ImagesViewModel.MessageBoxEventHandler combined = (ImagesViewModel.MessageBoxEventHandler)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange(ref messageBoxHandler, combined, previous);
			}
			while ((object)current != (object)previous);
		}

		/// <summary>
		/// Uses the same retry loop with Delegate.Remove. Removing a handler that is not subscribed
		/// leaves the list unchanged, and removing the last one leaves the field null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveMessageBoxHandler(ImagesViewModel.MessageBoxEventHandler handler)
		{
			ImagesViewModel.MessageBoxEventHandler current = messageBoxHandler;
			ImagesViewModel.MessageBoxEventHandler previous;
			do
			{
				previous = current;
				ImagesViewModel.MessageBoxEventHandler remaining = (ImagesViewModel.MessageBoxEventHandler)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange(ref messageBoxHandler, remaining, previous);
			}
			while ((object)current != (object)previous);
		}

		/// <summary>
		/// Returns None when nobody is subscribed. With several handlers, the multicast invoke
		/// yields the result of the last one called. The null-conditional also gives None if the
		/// handler is removed between the two reads.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
		{
			if (messageBoxHandler != null)
			{
				return messageBoxHandler?.Invoke(this, message, buttons, icon, defaultResult, options) ?? MessageBoxResult.None;
			}
			return MessageBoxResult.None;
		}

		/// <summary>
		/// Adds to inputDirChanged with the same compare-exchange retry used for message-box
		/// handlers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddNotificationHandler(ImagesViewModel.DirectoryChangedEventHandler handler)
		{
			ImagesViewModel.DirectoryChangedEventHandler current = inputDirChanged;
			ImagesViewModel.DirectoryChangedEventHandler previous;
			do
			{
				previous = current;
				ImagesViewModel.DirectoryChangedEventHandler combined = (ImagesViewModel.DirectoryChangedEventHandler)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange(ref inputDirChanged, combined, previous);
			}
			while ((object)current != (object)previous);
		}
	}
}
