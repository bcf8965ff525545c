/*
 * Acts as the main window's view model: it owns the image collection model and the edit job model,
 * relays their load, processing, transformation, save and error events into progress flags and
 * bindable properties, and exposes the user settings and menu commands to the view. The
 * constructor wires every event before the processor is initialized, then runs the settings and
 * language handlers once to seed their values. Most persisted values pass through
 * Settings.Default. Assigning any setting raises its PropertyChanged, which re-enters
 * OnSettingsPropertyChanged, so directory and quality changes spread back into the images model.
 * Rotation runs in two phases: a rotate command sets rotateRequested, and OnProcessingCompleted
 * later starts the transformation of the original image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Ralbevel.Localization;
using EMWrapper;
using Ralbevel.ApplicationAssembly;
using TorsaVan;
using TorsaVan.View;
using TorsaVan.Properties;
using ViewModelBase = PhotoBoost.ObservableObject;
using RelayCommand = PhotoBoost.RelayCommand;
using ImageProcessor2ViewModel = IP2ViewModel.IP2ImagesViewModel;
using ImageJobViewModel = IP2ViewModel.IP2JobViewModel;
using ImageViewModel = IP2ViewModel.IP2ImageViewModel;
using ProcessingErrorEventArgs = IP2ViewModel.ProcessingErrorEventArgs;

namespace
TorsaVan.ViewModel
    {
    /// <summary>
    /// Main window view model; the constructor stores itself in the static Instance, so the most
    /// recently built object is the one Instance returns.
    /// </summary>
    internal class
        MainViewModel : ViewModelBase
        {
        /// <summary>
        /// Receives the main window in the constructor and is used only for the registration dialog
        /// and the registration, upgrade and update checks.
        /// </summary>
        SyreFenAssembly applicationAssembly;
        string appTitle;
        static MainViewModel instance;
        ImageProcessor2ViewModel imagesViewModel;
        ImageJobViewModel jobViewModel;
        /// <summary>
        /// Set by the rotate commands and cleared in OnProcessingCompleted only when the rotate
        /// conditions there all hold, so a rotate request can stay pending across several
        /// processing runs.
        /// </summary>
        bool rotateRequested = false;
        /// <summary>
        /// Static, so it is shared across all instances; a non-null value means an error box is
        /// currently open, and the modal path uses it to drop further errors while that box is
        /// shown.
        /// </summary>
        static TorsaVan.View.MessageBox errorMessageBox;
        /// <summary>
        /// Requires Application.Current.MainWindow to exist, because it is handed to the assembly
        /// object and the images model and is later cast to MainWindow by several handlers.
        /// </summary>
        public MainViewModel()
        {
            // Assigned first, so code reached during the rest of construction can already find
            // this object through Instance.
            Instance = this;
            applicationAssembly = new SyreFenAssembly(Application.Current.MainWindow);
            ImagesViewModel = new ImageProcessor2ViewModel();
            ImagesViewModel.mainWindow = Application.Current.MainWindow;
            // The handlers are attached before InitializeProcessor, so any event raised during
            // initialization, including an initialization error, reaches OnProcessingError.
            ImagesViewModel.OnImageSaved += OnImageSaved;
            ImagesViewModel.OnImageSavedAs += OnImageSavedAs;
            ImagesViewModel.OnImageAdded += OnImageAdded;
            ImagesViewModel.OnImageLoaded += OnImageLoaded;
            ImagesViewModel.OnLoadProgress += OnLoadProgress;
            ImagesViewModel.OnLoadCanceled += OnLoadCanceled;
            ImagesViewModel.OnProcessingProgress += OnProcessingProgress;
            ImagesViewModel.OnProcessingCompleted += OnProcessingCompleted;
            ImagesViewModel.OnProcessingCanceled += OnProcessingCanceled;
            ImagesViewModel.OnTransformationProgress += OnTransformationProgress;
            ImagesViewModel.OnProcessingError += OnProcessingError;
            // If this raises OnProcessingError with the initialize error code, that handler throws
            // MissingComponentException, which leaves the constructor through this call.
            ImagesViewModel.InitializeProcessor();
            // The job model is built on top of the already initialized images model, so it must
            // come after InitializeProcessor.
            JobViewModel = new ImageJobViewModel(ImagesViewModel);
            // Both handlers ignore their arguments, so calling them with null seeds compression,
            // filter index, directories and file filters before any real change event arrives.
            OnSettingsPropertyChanged(this, null);
            OnLanguageChanged(this, null);
            // Subscribed only after the manual calls above, so the initial seeding does not run
            // twice.
            Settings.Default.PropertyChanged += OnSettingsPropertyChanged;
            TranslationManager.Instance.LanguageChanged += OnLanguageChanged;
        }
        /// <summary>
        /// Plain backing-field property: the setter stores the value and raises no change
        /// notification.
        /// </summary>
        public string AppTitle
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                
                get
                {
                    return appTitle;
                }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                
                set
                {
                    appTitle = value;
                }
            }
        /// <summary>
        /// Looks up a string by numeric id and casts the result to string; a lookup result that is
        /// not a string raises InvalidCastException here. Every literal id in this class goes
        /// through this method.
        /// </summary>
        static string GetString(int id)
        {
            return (string)MDKNOLMJIHAOOGKIBPAGIKFJHEMIPPOMFLDL.OBFMIKMJHHLBMPKGNFOFNCICLKNEKPMBHPBE.DNAHBJHLODABAAGAOBNAGFHGEJPDNLFCAIFG(id);
        }
        /// <summary>
        /// Recomputes the images model's output options and directories from Settings.Default
        /// whenever any setting changes. Setting values inside this method raise PropertyChanged
        /// again, which calls this method again before the first call returns.
        /// </summary>
        void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Maps the stored Quality value onto a 0-to-1 fraction: a stored 85 becomes 0.85f.
            // Float division keeps the fraction.
            ImagesViewModel.CompressionRatio = (float)Settings.Default.Quality / 100f;
            // The stored Format is shifted by one before use, so a stored 0 gives index 1 and a
            // stored 2 gives index 3.
            ImagesViewModel.SaveFileFilterIndex = Settings.Default.Format + 1;

            // Falls back to the Pictures folder when the last input directory is null, empty, or
            // starts with the looked-up prefix. The second clause skips the block when the value
            // already equals that folder, so the re-entrant call caused by the assignment below
            // does not assign and save again.
            if ((Settings.Default.LastInputDirectory == null
                   || Settings.Default.LastInputDirectory.Length == 0
                   || Settings.Default.LastInputDirectory.StartsWith(GetString(300)))
                   && Settings.Default.LastInputDirectory != Environment.GetFolderPath(Environment.SpecialFolder.MyPictures))
            {
                // This assignment re-enters OnSettingsPropertyChanged; the nested call fails the
                // inequality check above and goes straight on to set the directories.
                Settings.Default.LastInputDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                Settings.Default.Save();
            }

            // When UseInputAsOutput is on, the save directory follows the input directory.
            // Otherwise the last output directory is used if one is stored. If neither holds,
            // SaveDir keeps whatever value it had.
            ImagesViewModel.InputDir = Settings.Default.LastInputDirectory;
            if (Settings.Default.UseInputAsOutput)
            {
                ImagesViewModel.SaveDir = ImagesViewModel.InputDir;
            }
            else if (Settings.Default.LastOutputDirectory != null && Settings.Default.LastOutputDirectory.Length > 0)
            {
                ImagesViewModel.SaveDir = Settings.Default.LastOutputDirectory;
            }
        }
        /// <summary>
        /// Refreshes the save and open filter strings through the translation manager, so the file
        /// dialogs follow the current UI language. It is also called once from the constructor.
        /// </summary>
        void OnLanguageChanged(object sender, EventArgs e)
        {
            ImagesViewModel.SaveFileFilter = TranslationManager.Instance.Translate(GetString(3782)).ToString();
            ImagesViewModel.OpenFileFilter = TranslationManager.Instance.Translate(GetString(3980)).ToString();
        }
        /// <summary>
        /// Remembers the folder of the saved file as the next save directory and persists it.
        /// </summary>
        void OnImageSaved(object sender, ImageViewModel image, string path)
        {
            ImagesViewModel.SaveDir = Path.GetDirectoryName(path);
            // Assigning the setting re-enters OnSettingsPropertyChanged. With UseInputAsOutput on,
            // that call sets SaveDir back to InputDir, so the folder set on the line above lasts
            // only when that option is off.
            Settings.Default.LastOutputDirectory = ImagesViewModel.SaveDir;
            Settings.Default.Save();
        }
        /// <summary>
        /// Load progress goes into the same CurrentValue that OnProcessingProgress updates, so one
        /// progress value serves both loading and processing.
        /// </summary>
        void OnLoadProgress(object sender, ImageViewModel image, float progress)
        {
            CurrentValue = progress;
        }
        /// <summary>
        /// Behaves the same way as OnImageSaved, including the overwrite of SaveDir by the
        /// re-entrant settings handler when UseInputAsOutput is on.
        /// </summary>
        void OnImageSavedAs(object sender, ImageViewModel image, string path)
        {
            ImagesViewModel.SaveDir = Path.GetDirectoryName(path);
            Settings.Default.LastOutputDirectory = ImagesViewModel.SaveDir;
            Settings.Default.Save();
        }
        /// <summary>
        /// Makes the added image the only entry in the collection, resets rotation, redraws both
        /// views and retitles the main window.
        /// </summary>
        void OnImageAdded(object sender, ImageViewModel image, string path)
        {
            // A new image starts unrotated, so the rotation left by the previous image does not
            // carry over.
            JobViewModel.RotateValue = 0;

            // Removes every entry that is not this same object and advances only past matches. For
            // example, [A, B, new] becomes [B, new], then [new], and the loop ends once index 1
            // reaches Count 1.
            if (ImagesViewModel.Images != null)
            {
                int index = 0;
                while (index < ImagesViewModel.Images.Count)
                {
                    if (ImagesViewModel.Images[index] == image)
                        index++;
                    else
                        ImagesViewModel.Images.RemoveAt(index);
                }
            }

            // The main window is cast to MainWindow, so this handler requires that concrete window
            // type; the zoom is reset before the image properties are re-announced.
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            mainWindow.ConvertPhotoView.ResetZoomScale(true);
            OnPropertyChanged("PreviewImage");
            OnPropertyChanged("OriginalImage");
            // The window title joins the image's file name, a looked-up separator and a translated
            // suffix.
            mainWindow.Title = (image.FileName + GetString(15374) + TranslationManager.Instance.Translate(GetString(15384)));
        }
        /// <summary>
        /// Runs when an image finishes loading: it clears load progress, makes the image current
        /// and resets the job, then records the image's folder as the next input directory.
        /// </summary>
        void OnImageLoaded(object sender, ImageViewModel image, string path)
        {
            IsInOriginalProgress = false;
            CurrentValue = 0;
            // CurrentImage must be set before OriginalImage and LastChangedDate are raised,
            // because both getters read it.
            ImagesViewModel.CurrentImage = image;
            OnPropertyChanged("OriginalImage");
            // Clears the job settings so edits made on the previous image are not applied to this
            // one.
            JobViewModel.Reset();
            OnPropertyChanged("LastChangedDate");

            // Assigning LastInputDirectory re-enters OnSettingsPropertyChanged, which copies it
            // into InputDir and, when UseInputAsOutput is on, into SaveDir as well.
            string directory = Path.GetDirectoryName(image.File.LocalPath);
            Settings.Default.LastInputDirectory = directory;
            Settings.Default.Save();
        }
        /// <summary>
        /// During processing, both progress flags are set and the transformation value goes back to
        /// zero, so only CurrentValue shows movement.
        /// </summary>
        void OnProcessingProgress(object sender, ImageViewModel image, float progress)
        {
            IsInOriginalProgress = true;
            IsInPreviewProgress = true;
            CurrentValue = progress;
            CurrentValueTransformation = 0;
        }
        /// <summary>
        /// Clears only the original-image progress state; preview progress is left as it is.
        /// </summary>
        void OnLoadCanceled(object sender, ImageViewModel image, string path)
        {
            IsInOriginalProgress = false;
            CurrentValue = 0;
        }
        /// <summary>
        /// Ends both progress states and refreshes both images. A pending rotate then starts the
        /// transformation of the original image, and the zoom is reset last.
        /// </summary>
        void OnProcessingCompleted(object sender, ImageViewModel image, string path)
        {
            IsInPreviewProgress = false;
            IsInOriginalProgress = false;
            CurrentValueTransformation = 0;
            OnPropertyChanged("PreviewImage");
            OnPropertyChanged("OriginalImage");

            // All three conditions are needed to run the pending rotate: a rotate was requested,
            // rotation is enabled in the job, and the current job text contains the looked-up
            // token. Otherwise the flag stays set for a later completion.
            if (rotateRequested
                   && JobViewModel.RotateIsEnabled
                   && JobViewModel.GetCurrentJob(false).Contains(GetString(15442)))
            {
                rotateRequested = false;
                // The flag is cleared before the transformation starts, so the completion that
                // follows this transformation does not start it again.
                ImagesViewModel.StartTransformationOriginal(image, JobViewModel.GetCurrentJobForOriginalImage());
            }

            ((MainWindow)Application.Current.MainWindow).ConvertPhotoView.ResetZoomScale(true);
        }
        /// <summary>
        /// Preview progress is always flagged here. Original-image progress is flagged only when
        /// the current job exists and a non-zero rotation is enabled, since that is when the
        /// original is being transformed too.
        /// </summary>
        void OnTransformationProgress(object sender, ImageViewModel image, float progress)
        {
            IsInPreviewProgress = true;
            if (JobViewModel.GetCurrentJob(false) != null
                   && JobViewModel.RotateIsEnabled
                   && JobViewModel.RotateValue != 0)
            {
                IsInOriginalProgress = true;
            }
            CurrentValueTransformation = progress;
        }
        /// <summary>
        /// Cancelling processing resets the transformation value and both progress flags, leaving
        /// CurrentValue unchanged.
        /// </summary>
        void OnProcessingCanceled(object sender, ImageViewModel image, string path)
        {
            CurrentValueTransformation = 0;
            IsInPreviewProgress = false;
            IsInOriginalProgress = false;
        }
        /// <summary>
        /// Clears both progress flags, then either throws for an initialization failure or logs the
        /// error and shows a translated message.
        /// </summary>
        void OnProcessingError(object sender, ProcessingErrorEventArgs e, LORRONIX.ImageProcessor2.SafeDispatcher dispatcher)
        {
            string message = null;
            IsInPreviewProgress = false;
            IsInOriginalProgress = false;
            // An initialization failure is not shown as a dialog; the exception is thrown out of
            // this handler to whoever raised the event, which includes InitializeProcessor inside
            // the constructor.
            if (e.Error == IP2ViewModel.IP2Error.INITIALIZE_HDX4IMAGEPROCESSOR2)
            {
                throw new Ralbevel.Exceptions.MissingComponentException("Error code: 1000001", Ralbevel.Exceptions.ActionType.DLL);
            }

            message = TranslationManager.Instance.Translate(GetString(15458)).ToString();
            // The trace line has the form "Error - exception message;HResult", with the message
            // part left empty when Exception is null.
            Trace.WriteLine(e.Error.ToString() + " - " + (e.Exception != null ? e.Exception.Message : "") + ";" + e.HResult.ToString());

            // When a dispatcher comes with the event, the dialog is shown through its Invoke, and
            // the early return keeps it from also being shown directly below.
            if (dispatcher != null)
            {
                dispatcher.Invoke(new Action(() => ShowErrorMessage(message)));
                return;
            }

            ShowErrorMessage(message);
        }
        /// <summary>
        /// Shows one error dialog: modal and owned by the main window when that window is visible,
        /// and modeless otherwise.
        /// </summary>
        static void ShowErrorMessage(string message)
        {
            // A null message shows nothing.
            if (message == null)
                return;

            Window mainWindow = Application.Current.MainWindow;
            // Only a visible window can own a modal dialog, so the modal path is taken only in
            // that case.
            if (mainWindow != null && mainWindow.IsVisible)
            {
                // While a modal error box is open, later messages are dropped rather than stacked.
                if (errorMessageBox != null)
                    return;
                errorMessageBox = new TorsaVan.View.MessageBox();
                errorMessageBox.SetMessage(message);
                errorMessageBox.Owner = mainWindow;
                errorMessageBox.ShowDialog();
                // ShowDialog blocks until the box closes, so clearing the field here allows the
                // next error to be shown.
                errorMessageBox = null;
            }
            else
            {
                // With no visible main window, the box is shown without an owner and does not
                // block.
                errorMessageBox = new TorsaVan.View.MessageBox();
                errorMessageBox.SetMessage(message);
                // Show returns at once, so the field is cleared by the Closed event instead of
                // after the call.
                errorMessageBox.Closed += (sender, args) => errorMessageBox = null;
                errorMessageBox.Show();
            }
        }
        /// <summary>
        /// Static access to the last constructed view model, assigned in the constructor.
        /// </summary>
        public static MainViewModel Instance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return instance;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// Replacing the images model raises a notification but does not move the event
        /// subscriptions made in the constructor to the new object.
        /// </summary>
        public ImageProcessor2ViewModel ImagesViewModel
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return imagesViewModel;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                imagesViewModel = value;
                OnPropertyChanged("ImagesViewModel");
            }
        }
        public ImageJobViewModel JobViewModel
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return jobViewModel;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                jobViewModel = value;
                OnPropertyChanged("JobViewModel");
            }
        }
        double currentValue = 0;
        /// <summary>
        /// Bound progress value for loading and processing, written by the load and processing
        /// handlers.
        /// </summary>
        public double CurrentValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return currentValue;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                currentValue = value;
                OnPropertyChanged("CurrentValue");
            }
        }
        double currentValueTransformation = 0;
        /// <summary>
        /// Progress value for the transformation phase, set from OnTransformationProgress and reset
        /// to zero at processing start, completion and cancel.
        /// </summary>
        public double CurrentValueTransformation
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return currentValueTransformation;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                currentValueTransformation = value;
                OnPropertyChanged("CurrentValueTransformation");
            }
        }
        bool isInPreviewProgress = false;
        /// <summary>
        /// The progress handlers set and clear this together with IsInOriginalProgress; only the
        /// load handlers change the original flag alone.
        /// </summary>
        public bool IsInPreviewProgress
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return isInPreviewProgress;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                isInPreviewProgress = value;
                OnPropertyChanged("IsInPreviewProgress");
            }
        }
        bool isInOriginalProgress = false;
        public bool IsInOriginalProgress
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return isInOriginalProgress;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                isInOriginalProgress = value;
                OnPropertyChanged("IsInOriginalProgress");
            }
        }
        /// <summary>
        /// Returns the current image's preview bitmap when one exists, and otherwise a bitmap built
        /// from the looked-up placeholder URI. Reading it also updates ImageIsLoaded, so the getter
        /// has a side effect.
        /// </summary>
        public System.Windows.Media.Imaging.WriteableBitmap PreviewImage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                // ImageIsLoaded is set to true before returning the current image's preview.
                if (ImagesViewModel != null && ImagesViewModel.CurrentImage != null)
                {
                    ImageIsLoaded = true;
                    return ImagesViewModel.CurrentImage.PreviewBitmap;
                }
                // When no image is current, a missing or invalid placeholder makes the getter
                // return null instead of throwing. ImageIsLoaded is set to false only after the
                // placeholder has loaded.
                try
                {
                    BitmapImage placeholder = new BitmapImage(new Uri(GetString(14466)));
                    ImageIsLoaded = false;
                    return new WriteableBitmap(placeholder);
                }
                catch
                {
                    return null;
                }
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                // The assigned value is discarded; setting this property only raises the
                // notification, so bindings read the getter again.
                OnPropertyChanged("PreviewImage");
            }
        }
        /// <summary>
        /// Same pattern as PreviewImage, but returns the full bitmap of the current image and uses
        /// a different placeholder URI.
        /// </summary>
        public System.Windows.Media.Imaging.WriteableBitmap OriginalImage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (ImagesViewModel != null && ImagesViewModel.CurrentImage != null)
                {
                    ImageIsLoaded = true;
                    return ImagesViewModel.CurrentImage.Bitmap;
                }
                try
                {
                    BitmapImage placeholder = new BitmapImage(new Uri(GetString(14598)));
                    ImageIsLoaded = false;
                    return new WriteableBitmap(placeholder);
                }
                catch
                {
                    return null;
                }
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                OnPropertyChanged("OriginalImage");
            }
        }
        bool imageIsLoaded = false;
        /// <summary>
        /// Written as a side effect of reading PreviewImage or OriginalImage, so its value follows
        /// whichever of the two the view read last.
        /// </summary>
        public bool ImageIsLoaded
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return imageIsLoaded;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                imageIsLoaded = value;
                OnPropertyChanged("ImageIsLoaded");
            }
        }
        bool isAdvancedSettingsVisible = false;
        public bool IsAdvancedSettingsVisible
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return isAdvancedSettingsVisible;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                isAdvancedSettingsVisible = value;
                OnPropertyChanged("IsAdvancedSettingsVisible");
            }
        }
        /// <summary>
        /// Returns the current file's last write time, formatted with a looked-up format string, or
        /// null when no image is current or the file no longer exists on disk.
        /// </summary>
        public string LastChangedDate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                // The existence check keeps File.GetLastWriteTime from being called on a path that
                // is gone.
                if (ImagesViewModel.CurrentImage != null)
                    if (File.Exists(ImagesViewModel.CurrentImage.File.LocalPath))
                        return File.GetLastWriteTime(ImagesViewModel.CurrentImage.File.LocalPath).ToString(GetString(932));
                return null;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                OnPropertyChanged("LastChangedDate");
            }
        }
        /// <summary>
        /// Each Settings wrapper below saves immediately on set. Its setter also raises
        /// Settings.PropertyChanged and so re-runs OnSettingsPropertyChanged.
        /// </summary>
        public bool SettingsStartMaximized
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return Settings.Default.StartMaximized;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                Settings.Default.StartMaximized = value;
                Settings.Default.Save();
                OnPropertyChanged("SettingsStartMaximized");
            }
        }
        public bool SettingsAutoUpdate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return Settings.Default.AutoUpdate;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                Settings.Default.AutoUpdate = value;
                Settings.Default.Save();
                OnPropertyChanged("SettingsAutoUpdate");
            }
        }
        /// <summary>
        /// Changing the format also updates SaveFileFilterIndex through the settings handler. The
        /// result is Format plus one.
        /// </summary>
        public int SettingsFormat
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return Settings.Default.Format;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                Settings.Default.Format = value;
                Settings.Default.Save();
                OnPropertyChanged("SettingsFormat");
                // A second notification is raised for a name taken from the string table, so a
                // binding that depends on the format is refreshed too.
                OnPropertyChanged(GetString(14980));
            }
        }
        /// <summary>
        /// Through the settings handler, a new quality value becomes CompressionRatio; for example,
        /// 70 becomes 0.7.
        /// </summary>
        public double SettingsQuality
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return Settings.Default.Quality;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                Settings.Default.Quality = value;
                Settings.Default.Save();
                OnPropertyChanged("SettingsQuality");
            }
        }
        /// <summary>
        /// Read-only and derived: true only when SettingsFormat is 1 or 5, so a format of 0 or 2
        /// gives false. It raises no notification of its own.
        /// </summary>
        public bool IsSettingsQualityEnabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return (SettingsFormat == 1) || (SettingsFormat == 5);
            }
        }
        /// <summary>
        /// Turning this on makes the settings handler copy InputDir into SaveDir straight away.
        /// </summary>
        public bool SettingsUseInputAsOutput
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return Settings.Default.UseInputAsOutput;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                Settings.Default.UseInputAsOutput = value;
                Settings.Default.Save();
                OnPropertyChanged("SettingsUseInputAsOutput");
            }
        }
        public IList<CultureInfo> Languages
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get { return TranslationManager.Instance.Languages; }
        }
        /// <summary>
        /// The setter hands the culture to the translation manager, whose LanguageChanged event
        /// runs OnLanguageChanged and refreshes the file filters.
        /// </summary>
        public CultureInfo CurrentLanguage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get { return TranslationManager.Instance.CurrentLanguage; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                TranslationManager.Instance.CurrentLanguage = value;
                OnPropertyChanged("CurrentLanguage");
            }
        }
        ICommand exitCommand;
        /// <summary>
        /// Each command property below builds its RelayCommand on first read and caches it in the
        /// field, so bindings always get the same instance.
        /// </summary>
        public virtual System.Windows.Input.ICommand ExitCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (exitCommand == null)
                {
                    exitCommand = new RelayCommand(ExecuteExit);
                }
                return exitCommand;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ExecuteExit(object parameter)
        {
            Application.Current.MainWindow.Close();
        }
        ICommand showAdvancedSettingsCommand;
        /// <summary>
        /// Can run only while the advanced settings are hidden; ShowMainCommand hides them again.
        /// </summary>
        public virtual System.Windows.Input.ICommand ShowAdvancedSettingsCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (showAdvancedSettingsCommand == null)
                {
                    showAdvancedSettingsCommand = new RelayCommand(ExecuteShowAdvancedSettings, CanExecuteShowAdvancedSettings);
                }
                return showAdvancedSettingsCommand;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ExecuteShowAdvancedSettings(object parameter)
        {
            IsAdvancedSettingsVisible = true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool CanExecuteShowAdvancedSettings(object parameter)
        {
            return IsAdvancedSettingsVisible == false;
        }
        ICommand resetSettingsCommand;
        public virtual System.Windows.Input.ICommand ResetSettingsCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (resetSettingsCommand == null)
                {
                    resetSettingsCommand = new RelayCommand(ExecuteResetSettings);
                }
                return resetSettingsCommand;
            }
        }
        /// <summary>
        /// Restores setting defaults, copies the job-related defaults into the job model, then
        /// re-announces every wrapper property.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ExecuteResetSettings(object parameter)
        {
            Settings.Default.Reset();
            // The job model holds its own copies of these values, so they are written back by hand
            // after Reset.
            JobViewModel.AutoColorIsEnabled = Settings.Default.AutoColor;
            JobViewModel.AutoOptimizeIsEnabled = Settings.Default.AutoOptimize;
            JobViewModel.ColorValue = Settings.Default.ColorValue;
            JobViewModel.OptimizeValue = Settings.Default.OptimizeValue;
            // Builds each notification name as "Settings" plus the setting name, so Quality
            // becomes SettingsQuality and matches the wrapper property. Names without a wrapper
            // produce a notification nothing is bound to.
            foreach (SettingsProperty property in Settings.Default.Properties)
            {
                OnPropertyChanged("Settings" + property.Name);
            }
            OnPropertyChanged(GetString(14980));
        }
        ICommand showMainCommand;
        public virtual System.Windows.Input.ICommand ShowMainCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (showMainCommand == null)
                {
                    showMainCommand = new RelayCommand(ExecuteShowMain);
                }
                return showMainCommand;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ExecuteShowMain(object parameter)
        {
            IsAdvancedSettingsVisible = false;
        }
        ICommand saveFileCommand;
        public System.Windows.Input.ICommand SaveFileCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (saveFileCommand == null)
                {
                    saveFileCommand = new RelayCommand(ExecuteSaveFile, CanExecuteSaveFile);
                }
                return saveFileCommand;
            }
        }
        /// <summary>
        /// Passes the parameter to the images model's own save command, which then raises
        /// OnImageSaved.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ExecuteSaveFile(object parameter)
        {
            ImagesViewModel.SaveFileCommand.Execute(parameter);
        }
        /// <summary>
        /// Enabled only when an image is current and the inner save command also allows it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool CanExecuteSaveFile(object parameter)
        {
            return ((ImagesViewModel.CurrentImage != null)

                   && ImagesViewModel.SaveFileCommand.CanExecute(parameter));
        }
        ICommand photoInformationsCommand;
        public virtual System.Windows.Input.ICommand PhotoInformationsCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (photoInformationsCommand == null)
                {
                    photoInformationsCommand = new RelayCommand(ExecutePhotoInformations, CanExecutePhotoInformations);
                }
                return photoInformationsCommand;
            }
        }
        /// <summary>
        /// The dialog gets this view model as its DataContext, so it binds to properties such as
        /// LastChangedDate, and it is modal over the main window.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ExecutePhotoInformations(object parameter)
        {
            TorsaVan.View.PhotoInformations dialog = new TorsaVan.View.PhotoInformations();
            dialog.Owner = Application.Current.MainWindow;
            dialog.DataContext = this;
            dialog.ShowDialog();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool CanExecutePhotoInformations(object parameter)
        {
            return ImagesViewModel.CurrentImage != null;
        }
        ICommand openFilePathCommand;
        public virtual System.Windows.Input.ICommand OpenFilePathCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (openFilePathCommand == null)
                {
                    openFilePathCommand = new RelayCommand(ExecuteOpenFilePath);
                }
                return openFilePathCommand;
            }
        }
        /// <summary>
        /// Starts explorer.exe with the looked-up argument prefix joined directly to the current
        /// file's local path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ExecuteOpenFilePath(object parameter)
        {
            string arguments = GetString(15172) + ImagesViewModel.CurrentImage.File.LocalPath;
            Process.Start("explorer.exe", arguments);
        }
        /// <summary>
        /// These three visibility properties return fixed values: About is visible, and
        /// Registration and Update are collapsed.
        /// </summary>
        public System.Windows.Visibility AboutCommandVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get { return Visibility.Visible; }
        }
        ICommand aboutCommand;
        public virtual System.Windows.Input.ICommand AboutCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (aboutCommand == null)
                {
                    aboutCommand = new RelayCommand(ExecuteAbout, CanExecuteAbout);
                }
                return aboutCommand;
            }
        }
        /// <summary>
        /// Returns true every time; each query also raises a notification for a looked-up property
        /// name, so a binding on that name refreshes whenever WPF checks the command.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool CanExecuteAbout(object parameter)
        {
            OnPropertyChanged(GetString(15214));

            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ExecuteAbout(object parameter)
        {
            TorsaVan.View.AboutDialog dialog = new TorsaVan.View.AboutDialog();
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
        }
        public System.Windows.Visibility RegistrationCommandVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get { return Visibility.Collapsed; }
        }
        ICommand registrationCommand;
        public virtual System.Windows.Input.ICommand RegistrationCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (registrationCommand == null)
                {
                    registrationCommand = new RelayCommand(ExecuteRegistration, CanExecuteRegistration);
                }
                return registrationCommand;
            }
        }
        /// <summary>
        /// Same pattern as CanExecuteAbout, with a different looked-up property name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool CanExecuteRegistration(object e)
        {
            OnPropertyChanged(GetString(15262));

            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ExecuteRegistration(object e)
        {
            applicationAssembly.ShowRegistrationDialog();
        }
        public System.Windows.Visibility UpdateCommandVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get { return Visibility.Collapsed; }
        }
        ICommand updateCommand;
        public virtual System.Windows.Input.ICommand UpdateCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (updateCommand == null)
                {
                    updateCommand = new RelayCommand(ExecuteUpdate, CanExecuteUpdate);
                }
                return updateCommand;
            }
        }
        /// <summary>
        /// Same pattern again; ExecuteUpdate casts the main window to MainWindow and calls
        /// CheckForUpdate on its wrapper field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool CanExecuteUpdate(object parameter)
        {
            OnPropertyChanged(GetString(15324));

            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ExecuteUpdate(object parameter)
        {
            ((MainWindow)Application.Current.MainWindow).wrapper.CheckForUpdate();
        }
        ICommand rotateLeftCommand;
        public System.Windows.Input.ICommand RotateLeftCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (rotateLeftCommand == null)
                {
                    rotateLeftCommand = new RelayCommand(ExecuteRotateLeft, CanExecuteRotateLeft);
                }
                return rotateLeftCommand;
            }
        }
        /// <summary>
        /// The flag is set before the job's rotate command runs, so the OnProcessingCompleted that
        /// follows can start the transformation of the original.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ExecuteRotateLeft(object parameter)
        {
            rotateRequested = true;
            JobViewModel.RotateLeftCommand.Execute(parameter);
        }
        /// <summary>
        /// Requires a current image and also defers to the job's own rotate-left check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool CanExecuteRotateLeft(object parameter)
        {
            return ((ImagesViewModel.CurrentImage != null)

                   && JobViewModel.RotateLeftCommand.CanExecute(parameter));
        }
        ICommand rotateRightCommand;
        public System.Windows.Input.ICommand RotateRightCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                if (rotateRightCommand == null)
                {
                    rotateRightCommand = new RelayCommand(ExecuteRotateRight, CanExecuteRotateRight);
                }
                return rotateRightCommand;
            }
        }
        /// <summary>
        /// Mirrors ExecuteRotateLeft: it sets the flag, then runs the job's rotate-right command.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ExecuteRotateRight(object parameter)
        {
            rotateRequested = true;
            JobViewModel.RotateRightCommand.Execute(parameter);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool CanExecuteRotateRight(object parameter)
        {
            return ((ImagesViewModel.CurrentImage != null)

                   && JobViewModel.RotateRightCommand.CanExecute(parameter));
        }
        /// <summary>
        /// Closes the main window when registration fails. Otherwise it runs the upgrade notifier
        /// and, when AutoUpdate is on and the update check returns true, closes the window as well.
        /// </summary>
        public void CheckRegistrationAndUpdates()
        {
            bool registered = applicationAssembly.CheckRegistration();
            // Close does not end this method; the separate registered check below stops the
            // upgrade and update steps from running after a failed check.
            if (!registered)
            {
                Application.Current.MainWindow.Close();
            }

            if (registered)
            {
                applicationAssembly.CheckUpgradeNotifier();
                // Short-circuit evaluation means CheckUpdateAsync is not called at all when
                // AutoUpdate is off.
                if (Settings.Default.AutoUpdate && applicationAssembly.CheckUpdateAsync())
                {
                    Application.Current.MainWindow.Close();
                }
            }
        }
    }
}
