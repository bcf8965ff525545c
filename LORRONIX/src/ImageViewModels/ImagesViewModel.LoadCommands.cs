/*
 * Builds and caches the view model's save, load-folder, load-files, load-file and stop commands as
 * RelayCommand instances, each paired with an execute and a can-execute method. Each execute
 * method gathers ImageFileItem objects from the current images, a folder tree, a multi-file
 * dialog, a single-file dialog or a dropped path. It then hands them to SetCurrentOperation as a
 * BatchImageProcessor, ThumbnailExtractor or ImageLoader. Every can-execute shown here requires
 * GetCurrentOperation() to be null, so a new command cannot start while one operation is still
 * set. InputDir is shared state: the load methods read it, give it a fallback and update it after
 * a selection.
 */
using LORRONIX.ImageProcessor2.Interop;
using IP2ViewModel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
namespace ImageViewModels
{
    internal partial class ImagesViewModel : BaseViewModel
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ExecuteSave(
            object e)
        {
            IFrameJob frameJob;
            IList<ImageFileItem> list;
            IEnumerator<ImageFileItem> enumerator;

            // When the check on SaveDir fails, the user gets an OK/Cancel box. The result starts
            // as None and only changes if messageBoxHandler is set, so with no handler the save
            // always aborts here. Only an OK answer lets ip run on SaveDir and the save continue.
            if (!ij((object)SaveDir))
            {
                string message = (string)jw(jv(ii(), AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3722)), (object)SaveDir);
                MessageBoxResult result = MessageBoxResult.None;
                if (messageBoxHandler != null)
                {
                    result = ShowMessageBox(message, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                }
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
                ip((object)SaveDir);
            }

            // The frame job is built from CurrentXmlProfile once, before the batch starts, and
            // every saved image shares it.
            frameJob = ((HDX4ImageProcessor)hdx4ImageProcessor).CreateFrameJobFromXml(CurrentXmlProfile, null);
            list = new List<ImageFileItem>();
            // The enumerator is handled explicitly so that the finally block passes it to ix even
            // if the loop throws.
            enumerator = Images.GetEnumerator();
            try
            {
                while (iw((object)enumerator))
                {
                    ImageFileItem image = enumerator.Current;
                    // Every item reached in the loop is marked and copied, so the batch receives
                    // all of Images rather than a selection.
                    image.IsMarked = true;
                    list.Add(image);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ix((object)enumerator);
                }
            }
            // new Uri needs SaveDir to be an absolute path; a relative or empty string makes the
            // constructor throw before any operation is set.
            SetCurrentOperation(new BatchImageProcessor(this, IP2BatchType.SAVING, list, frameJob, new Uri(SaveDir), TargetFileFormat));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CanExecuteSave(object e)
        {
            // Saving needs both an idle state and a positive value from iy for Images, so an empty
            // collection leaves the command disabled.
            if (GetCurrentOperation() == null && iy((object)Images) > 0)
            {
                return true;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public virtual ICommand GetLoadFolderCommand()
        {
            // The command is created on first request and cached in loadFolderCommand, so bindings
            // that call this again get the same instance.
            if (loadFolderCommand == null)
            {
                loadFolderCommand = new RelayCommand(
                    ExecuteLoadFolder,
                    CanExecuteLoadFolder);
            }
            return (ICommand)loadFolderCommand;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ExecuteLoadFolder(
            object e)
        {
            Ralbevel.Util.EMFolderBrowserDialog eMFolderBrowserDialog;
            Uri result;
            IList<ImageFileItem> list;
            IEnumerator<string> enumerator;

            // When the check on InputDir fails, the value derived from the MyPictures special
            // folder replaces it before the dialog is configured.
            if (!ij((object)InputDir))
            {
                InputDir = (string)AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(Environment.SpecialFolder.MyPictures);
            }

            eMFolderBrowserDialog = new Ralbevel.Util.EMFolderBrowserDialog();
            // The browser is configured with two text values from jv, two false flags, the current
            // InputDir, a true flag and the MyComputer special folder, all before it is shown.
            kb((object)eMFolderBrowserDialog, jv(ii(), AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3846)));
            kc((object)eMFolderBrowserDialog, jv(ii(), AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3910)));
            AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object)eMFolderBrowserDialog, false);
            km((object)eMFolderBrowserDialog, false);
            kd((object)eMFolderBrowserDialog, (object)InputDir);
            kn((object)eMFolderBrowserDialog, true);
            AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object)eMFolderBrowserDialog, Environment.SpecialFolder.MyComputer);

            // Any result other than OK returns with InputDir and the image list untouched.
            if (iz((object)eMFolderBrowserDialog) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            result = new Uri((string)ja((object)eMFolderBrowserDialog));
            // InputDir is replaced from the chosen folder's Uri before the scan, so the search and
            // every relative path below use the new folder.
            InputDir = (string)io((object)result);

            list = new List<ImageFileItem>();
            // SearchOption.AllDirectories makes nested subfolders part of the scan, and only paths
            // that MatchesOpenFileFilter accepts are kept.
            enumerator = ((IEnumerable<string>)AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object)InputDir, AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3974), SearchOption.AllDirectories))
                .Where(new Func<string, bool>(MatchesOpenFileFilter))
                .AsEnumerable()
                .GetEnumerator();
            try
            {
                while (iw((object)enumerator))
                {
                    string filePath = enumerator.Current;
                    ImageFileItem image = new ImageFileItem();
                    Uri uri = new Uri(filePath);
                    // relativePath is derived from filePath using the length of InputDir and a
                    // backslash character set. Only this folder path stores such a value on its
                    // items; the file dialogs do not.
                    string relativePath = (string)ke(AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(iq((object)filePath), 0, jb((object)InputDir)), (object)new char[] { '\\' });
                    kf((object)image, (object)uri);
                    kg((object)image, jc((object)filePath));
                    kh((object)image, jd((object)filePath));
                    AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object)image, GetImageFileFormat(uri));
                    ki((object)image, (object)relativePath);
                    list.Add(image);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ix((object)enumerator);
                }
            }
            ((HDX4ImageProcessor)hdx4ImageProcessor).CreateFrameJobFromXml(CurrentXmlProfile, null);
            // The list is handed over even when no file matched, so an empty folder still starts a
            // ThumbnailExtractor with zero items.
            SetCurrentOperation(new ThumbnailExtractor(this, list, true));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CanExecuteLoadFolder(object e)
        {
            // The only condition is that no operation is set; unlike saving, loading does not
            // depend on the current images.
            if (GetCurrentOperation() == null)
            {
                return true;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public virtual ICommand GetLoadFilesCommand()
        {
            // Created lazily and cached in loadFilesCommand, like the folder command.
            if (loadFilesCommand == null)
            {
                loadFilesCommand = new RelayCommand(
                    ExecuteLoadFiles,
                    CanExecuteLoadFiles);
            }
            return (ICommand)loadFilesCommand;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ExecuteLoadFiles(object e)
        {
            OpenFileDialog openFileDialog;
            bool? dialogResult;
            IList<ImageFileItem> list;
            string[] array;

            openFileDialog = new OpenFileDialog();
            if (!ij((object)InputDir))
            {
                InputDir = (string)AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(Environment.SpecialFolder.MyPictures);
            }
            // This second check runs after the fallback, so jx receives InputDir only if the check
            // passes for the resolved value.
            if (ij((object)InputDir))
            {
                jx((object)openFileDialog, (object)InputDir);
            }
            AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object)openFileDialog, OpenFileFilterIndex);
            try
            {
                // If building the filter from jv throws, a warning is traced through AppHelper and
                // OpenFileFilter is used instead, so the dialog always gets some filter.
                jz((object)openFileDialog, jv(ii(), AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3980)));
            }
            catch (Exception ex)
            {
                AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(ik((object)Ralbevel.ApplicationUtils.AppHelper.Instance), TraceEventType.Warning, 0, il((object)ex));
                jz((object)openFileDialog, (object)OpenFileFilter);
            }
            ko((object)openFileDialog, true);
            // kp receives true here but false in ExecuteLoadFile; it is the only dialog setting
            // that differs between the two methods.
            kp((object)openFileDialog, true);

            // The dialog is owned by mainWindow; a null or false result ends the command with
            // nothing changed.
            dialogResult = openFileDialog.ShowDialog((Window)mainWindow);
            if (!dialogResult.HasValue || !dialogResult.Value)
            {
                return;
            }
            // A null or empty je result also returns, so no thumbnail job is started for an empty
            // selection.
            if (je((object)openFileDialog) == null || ((Array)je((object)openFileDialog)).Length == 0)
            {
                return;
            }

            list = new List<ImageFileItem>();
            array = (string[])je((object)openFileDialog);
            for (int i = 0; i < array.Length; i++)
            {
                string filePath = array[i];
                ImageFileItem image = new ImageFileItem();
                Uri uri = new Uri(filePath);
                kf((object)image, (object)uri);
                kg((object)image, jc((object)filePath));
                kh((object)image, jd((object)filePath));
                AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object)image, GetImageFileFormat(uri));
                list.Add(image);
            }
            // InputDir is recomputed from the first item only. Unlike ExecuteLoadFile, this path
            // never stores the dialog's filter index back into OpenFileFilterIndex.
            if (jf((object)list) > 0)
            {
                InputDir = (string)iq(io(im((object)list.First())));
            }
            ((HDX4ImageProcessor)hdx4ImageProcessor).CreateFrameJobFromXml(CurrentXmlProfile, null);
            // The selected files go through the same ThumbnailExtractor route as a folder scan,
            // but their items carry no relative path.
            SetCurrentOperation(new ThumbnailExtractor(this, list, true));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CanExecuteLoadFiles(object e)
        {
            if (GetCurrentOperation() == null)
            {
                return true;
            }
            return false;
        }

        public ICommand LoadFileCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Cached in loadFileCommand on first access of the property.
                if (loadFileCommand == null)
                {
                    loadFileCommand = new RelayCommand(
                        ExecuteLoadFile,
                        CanExecuteLoadFile);
                }
                return (ICommand)loadFileCommand;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ExecuteLoadFile(
            object e)
        {
            OpenFileDialog openFileDialog;
            bool? dialogResult;
            ImageFileItem image;
            Uri uri;

            // A non-null parameter is treated as a path through ToString. It skips the dialog and
            // InputDir entirely and goes straight to a single ImageLoader. A relative path there
            // makes new Uri throw.
            if (e != null)
            {
                ImageFileItem droppedImage = new ImageFileItem();
                Uri droppedUri = new Uri(e.ToString());
                kf((object)droppedImage, (object)droppedUri);
                kg((object)droppedImage, jc((object)e.ToString()));
                kh((object)droppedImage, jd((object)e.ToString()));
                AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object)droppedImage, GetImageFileFormat(droppedUri));
                SetCurrentOperation(new ImageLoader(this, droppedImage));
                return;
            }

            openFileDialog = new OpenFileDialog();
            // The check on InputDir is wrapped so that any exception from it also falls back to
            // MyPictures rather than stopping the command.
            try
            {
                if (!ij((object)InputDir))
                {
                    InputDir = (string)AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(Environment.SpecialFolder.MyPictures);
                }
            }
            catch
            {
                InputDir = (string)AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(Environment.SpecialFolder.MyPictures);
            }
            if (ij((object)InputDir))
            {
                jx((object)openFileDialog, (object)InputDir);
            }
            AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object)openFileDialog, OpenFileFilterIndex);
            try
            {
                jz((object)openFileDialog, jv(ii(), AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3980)));
            }
            catch (Exception ex)
            {
                AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(ik((object)Ralbevel.ApplicationUtils.AppHelper.Instance), TraceEventType.Warning, 0, il((object)ex));
                jz((object)openFileDialog, (object)OpenFileFilter);
            }
            ko((object)openFileDialog, true);
            kp((object)openFileDialog, false);

            dialogResult = openFileDialog.ShowDialog((Window)mainWindow);
            if (!dialogResult.HasValue || !dialogResult.Value)
            {
                return;
            }
            // A null path, or a non-positive value from jb for it, ends the command without
            // loading anything.
            if (iu((object)openFileDialog) == null || jb(iu((object)openFileDialog)) <= 0)
            {
                return;
            }
            // The filter index the user left selected is written back, so later dialogs receive
            // that value through OpenFileFilterIndex.
            if (jg((object)openFileDialog) != OpenFileFilterIndex)
            {
                OpenFileFilterIndex = jg((object)openFileDialog);
            }

            image = new ImageFileItem();
            uri = new Uri((string)iu((object)openFileDialog));
            kf((object)image, (object)uri);
            kg((object)image, jc(iu((object)openFileDialog)));
            kh((object)image, jd(iu((object)openFileDialog)));
            AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object)image, GetImageFileFormat(uri));
            // One item goes to ImageLoader rather than ThumbnailExtractor, so this path handles a
            // single image and builds no list.
            SetCurrentOperation(new ImageLoader(this, image));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CanExecuteLoadFile(object e)
        {
            // Same gate as the other load commands: enabled only while no operation is set.
            if (GetCurrentOperation() == null)
            {
                return true;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public ICommand GetExtraCommand()
        {
            // The command is cached in stopCommand and built from ExecuteStop and CanExecuteStop.
            // Repeated calls return the one instance.
            if (stopCommand == null)
            {
                stopCommand = new RelayCommand(
                    ExecuteStop,
                    CanExecuteStop);
            }
            return (ICommand)stopCommand;
        }
    }
}
