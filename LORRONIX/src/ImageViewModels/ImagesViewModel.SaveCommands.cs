/*
 * Holds the save-related state and commands of the image view model. The profile, target format
 * and current image properties feed three save paths. Save-file and save-images check for SaveDir,
 * ask before creating it, and build a frame job from CurrentXmlProfile. They then pass a
 * BatchImageProcessor for one image or for the checked images to SetCurrentOperation. Save-as asks
 * for a path through a SaveFileDialog and starts an ImageSaver. Each command is created lazily and
 * cached, and the shown can-execute predicates return false while GetCurrentOperation is non-null,
 * so these commands stay disabled while an operation runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Ralbevel.ApplicationUtils;
using LORRONIX.ImageProcessor2.Interop;
using IP2;
using IP2.Helper;
using IP2Business;
using IP2ViewModel.EventArgs;
using IP2ViewModel.IP2Command;
using Microsoft.Win32;

namespace ImageViewModels
{
    internal partial class ImagesViewModel : BaseViewModel
	{
		public string CurrentXmlProfile
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)this.currentXmlProfile;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.currentXmlProfile = value;
				this.NotifyPropertyChanged("CurrentXmlProfile");
			}
		}
		/// <summary>
		/// The setter also raises a change for TargetFileFormatString, because that label is
		/// derived from this value and bindings to it would otherwise go stale.
		/// </summary>
		public LORRONIX.ImageProcessor2.Interop.ImageFileFormat TargetFileFormat
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.targetFileFormat;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.targetFileFormat = value;
				this.NotifyPropertyChanged("TargetFileFormat");
				this.NotifyPropertyChanged("TargetFileFormatString");
			}
		}
		public bool PreventEnteringFromSleep
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.preventEnteringFromSleep;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.preventEnteringFromSleep = value;
				this.NotifyPropertyChanged("PreventEnteringFromSleep");
			}
		}
		/// <summary>
		/// Maps the format to a three-letter label: Jpeg gives "JPG", Tiff gives "TIF" and Jpeg_xr
		/// gives "JXR". Any format not listed falls through to null.
		/// </summary>
		public string TargetFileFormatString
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				switch (this.TargetFileFormat)
				{
				case LORRONIX.ImageProcessor2.Interop.ImageFileFormat.Png:
					return "PNG";
				case LORRONIX.ImageProcessor2.Interop.ImageFileFormat.Jpeg:
					return "JPG";
				case LORRONIX.ImageProcessor2.Interop.ImageFileFormat.Bmp:
					return "BMP";
				case LORRONIX.ImageProcessor2.Interop.ImageFileFormat.Gif:
					return "GIF";
				case LORRONIX.ImageProcessor2.Interop.ImageFileFormat.Tiff:
					return "TIF";
				case LORRONIX.ImageProcessor2.Interop.ImageFileFormat.Jpeg_xr:
					return "JXR";
				}
				return null;
			}
		}
		public ImageFileItem CurrentImage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (ImageFileItem)this.currentImage;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (this.currentImage != null && this.currentOperation != (object)value)
				{
					jq(this.currentImage, null);
					jr(this.currentImage, null);
					js(this.currentImage, null);
					jt(this.currentImage, null);
					ju(this.currentImage, null);
				}
				this.currentImage = value;
				this.NotifyPropertyChanged("CurrentImage");
				// Re-queries command availability, since the can-execute predicates below depend
				// on CurrentImage being non-null.
				InvalidateCommands();
				// The aspect-ratio callback runs only for a non-null image and only when a handler
				// is attached. It receives the item and its file path.
				if (this.currentImage != null)
				{
					ImageFileItem image = (ImageFileItem)this.currentImage;
					this.foundAspectRatio?.Invoke(this, image, image.FilePath);
				}
			}
		}
		public bool LoadThumbnails
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.loadThumbnails;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.loadThumbnails = value;
				this.NotifyPropertyChanged("LoadThumbnails");
			}
		}
		/// <summary>
		/// Created on first access and then cached, so every binding gets the same command
		/// instance. CanExecuteSaveFile decides whether it is enabled.
		/// </summary>
		public virtual ICommand SaveFileCommand
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (this.saveFileCommand == null)
				{
					this.saveFileCommand = new RelayCommand(new Action<object>(this.ExecuteSaveFile), new Predicate<object>(this.CanExecuteSaveFile));
				}
				return (ICommand)this.saveFileCommand;
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ExecuteSaveFile(object e)
        {
            IList<ImageFileItem> images;
            IFrameJob frameJob;
            // A missing SaveDir is created only after the user confirms with OK. If no message box
            // handler is set, result stays None, so the save stops and no directory is created.
            if (!Directory.Exists(this.SaveDir))
            {
                string message = "Files will be written to '" + this.SaveDir + "'";
                MessageBoxResult result = MessageBoxResult.None;
                if (this.messageBoxHandler != null)
                {
                    result = ShowMessageBox(message, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                }
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
                Directory.CreateDirectory(this.SaveDir);
            }
            // The processing steps come from the current XML profile, and the batch writes into
            // SaveDir, passed as a Uri, in TargetFileFormat.
            frameJob = ((HDX4ImageProcessor)this.hdx4ImageProcessor).CreateFrameJobFromXml(this.CurrentXmlProfile, null);
            // A one-item list lets the single-image save reuse the batch processor with the SAVING
            // batch type.
            images = new List<ImageFileItem>();
            images.Add(this.CurrentImage);
            this.SetCurrentOperation(new BatchImageProcessor(this, IP2ViewModel.IP2BatchType.SAVING, images, frameJob, new Uri(this.SaveDir), this.TargetFileFormat));
        }
		/// <summary>
		/// Enabled only when no operation is running and an image is selected.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool CanExecuteSaveFile(object e)
		{
			return this.GetCurrentOperation() == null && this.CurrentImage != null;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
        public virtual ICommand GetSaveFileAsCommand()
        {
            // Uses the same lazy caching as SaveFileCommand, paired with ExecuteSaveFileAs and
            // CanExecuteSaveFileAs.
            if (this.saveFileAsCommand == null)
            {
                this.saveFileAsCommand = new RelayCommand(new Action<object>(this.ExecuteSaveFileAs), new Predicate<object>(this.CanExecuteSaveFileAs));
            }
            return (ICommand)this.saveFileAsCommand;
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		private void ExecuteSaveFileAs(object e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // A non-null command parameter opens the dialog in the current image's own folder, if
            // that folder exists. A null parameter uses SaveDir instead, replaced by the user's
            // Pictures folder when SaveDir is missing or checking it throws.
            if (e != null)
            {
                string directory = FileSystemUtils.GetDirectoryName(this.CurrentImage.FilePath);
                if (Directory.Exists(directory))
                {
                    saveFileDialog.InitialDirectory = directory;
                }
            }
            else
            {
                try
                {
                    if (!Directory.Exists(this.SaveDir))
                    {
                        this.SaveDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    }
                }
                catch
                {
                    this.SaveDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }
                // Checked again because the Pictures fallback may itself be absent; in that case
                // the dialog keeps its default start folder.
                if (Directory.Exists(this.SaveDir))
                {
                    saveFileDialog.InitialDirectory = this.SaveDir;
                }
            }
            // Suggests the source file name without its extension, and the filter index is taken
            // from SaveFileFilterIndex.
            saveFileDialog.FileName = Path.GetFileNameWithoutExtension(this.CurrentImage.FilePath);
            saveFileDialog.FilterIndex = this.SaveFileFilterIndex;
            // If fetching the filter string under the "SaveFileFilter" key throws, the exception
            // is logged as a warning and the SaveFileFilter property is used instead.
            try
            {
                saveFileDialog.Filter = (string)jv(ii(), "SaveFileFilter");
            }
            catch (Exception ex)
            {
                AppHelper.Instance.Log(TraceEventType.Warning, 0, ex);
                saveFileDialog.Filter = this.SaveFileFilter;
            }
            ka(saveFileDialog, it(this.CurrentImage));
            bool? dialogResult = saveFileDialog.ShowDialog((Window)this.mainWindow);
            // ShowDialog returns null or false when the dialog is dismissed without a choice, and
            // both end the command without saving.
            if (!dialogResult.HasValue || !dialogResult.Value)
            {
                return;
            }
            string fileName = saveFileDialog.FileName;
            new Uri(fileName);
            // The save runs as the current operation, which keeps the save commands disabled until
            // that operation is cleared.
            this.SetCurrentOperation(new ImageSaver(this, this.CurrentImage, fileName));
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool CanExecuteSaveFileAs(object e)
		{
			return this.GetCurrentOperation() == null && this.CurrentImage != null;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public ICommand GetSaveImagesCommand()
		{
			// Same lazy caching, pairing ExecuteSaveImages with CanExecuteSaveImages.
			if (this.saveImagesCommand == null)
			{
				this.saveImagesCommand = new RelayCommand(new Action<object>(this.ExecuteSaveImages), new Predicate<object>(this.CanExecuteSaveImages));
			}
			return (ICommand)this.saveImagesCommand;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ExecuteSaveImages(object e)
		{
			IList<ImageFileItem> images;
			IFrameJob frameJob;
			// Follows the same rule as the single-file save: confirm, then create a missing
			// SaveDir, or stop if the user does not confirm.
			if (!Directory.Exists(this.SaveDir))
			{
				string message = "Files will be written to '" + this.SaveDir + "'";
				MessageBoxResult result = MessageBoxResult.None;
				if (this.messageBoxHandler != null)
				{
					result = ShowMessageBox(message, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
				}
				if (result != MessageBoxResult.OK)
				{
					return;
				}
				Directory.CreateDirectory(this.SaveDir);
			}
			frameJob = ((HDX4ImageProcessor)this.hdx4ImageProcessor).CreateFrameJobFromXml(this.CurrentXmlProfile, null);
			images = new List<ImageFileItem>();
			// Only items with IsChecked set are collected. If none are checked, the batch receives
			// an empty list.
			foreach (ImageFileItem image in this.Images)
			{
				if (image.IsChecked)
				{
					images.Add(image);
				}
			}
			this.SetCurrentOperation(new BatchImageProcessor(this, IP2ViewModel.IP2BatchType.SAVING, images, frameJob, new Uri(this.SaveDir), this.TargetFileFormat));
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool CanExecuteSaveImages(object e)
		{
			// Enabled only with no running operation, a non-empty Images list, and at least one
			// image whose CPEKFEPLCCKICMJLMLNLDDJBKLICEJKLFHJF value is positive and whose
			// is_Exist flag is set.
			if (this.GetCurrentOperation() != null)
			{
				return false;
			}
			if (this.Images.Count <= 0)
			{
				return false;
			}
			return Enumerable.Count(Enumerable.Where((IEnumerable<ImageFileItem>)this.Images, delegate (ImageFileItem image)
			{
				bool result;
				// An exception while inspecting one image is logged and counts that image as not
				// savable, so one failing item cannot make the whole check throw.
				try
				{
					result = image.CPEKFEPLCCKICMJLMLNLDDJBKLICEJKLFHJF() > 0 && image.is_Exist;
				}
				catch (Exception ex)
				{
					AppHelper.Instance.Log(TraceEventType.Warning, 0, ex);
					result = false;
				}
				return result;
			})) > 0;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public ICommand GetSaveCommand()
		{
			// Created once and cached like the other save commands, pairing ExecuteSave with
			// CanExecuteSave.
			if (this.saveCommand == null)
			{
				this.saveCommand = new RelayCommand(new Action<object>(this.ExecuteSave), new Predicate<object>(this.CanExecuteSave));
			}
			return (ICommand)this.saveCommand;
		}
	}
}
