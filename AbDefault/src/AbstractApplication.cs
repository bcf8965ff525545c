/*
 * A WPF application base class that runs a fixed startup sequence and keeps shared state in static
 * properties. The Startup handler proceeds in this order: single-instance check, app information,
 * logger, bug reporter, settings, language, command-line modes, registration, analytics, and the
 * cobi check. After those it shows the splash screen, runs the subclass initialisation, shows the
 * main window, and starts a background API call. Subclasses must supply CreateAppInformation,
 * CreateMainWindow and AppInitialization, and may override the virtual hooks. Main-window events
 * restore and store the window geometry and show the trial and tip screens. On Exit the settings
 * are saved and the logger is shut down. Later steps read the statics set by earlier ones, so
 * their order matters.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AbAnalytics;
using AbApi.Helper;
using AbApi.Interfaces;
using AbApi.Models;
using AbBugReporter;
using AbBugReporter.Interfaces;
using AbCommons;
using AbCommons.Helper;
using AbCommons.Interfaces;
using AbCommons.Models;
using AbDefault.Model.CobiRegistration;
using AbDefault.Model.TipScreen;
using AbDefault.Model.TrialScreen;
using AbDefault.View.Controls.TipScreen;
using AbDefault.View.Controls.TrialScreen;
using AbDefault.ViewModel.Commands;
using AbLanguage;
using AbLanguage.Model;
using AbLog;
using AbLog.Commons.Enumerations;
using AbLog.Commons.Interfaces;
using AbRegistration;
using SingleInstance = AbCommons.Models.SingleInstance;

namespace AbDefault
{
    public abstract class AbstractApplication : Application
    {
        /// <summary>
        /// Stays null unless ShowSplashScreen created a screen, which makes HideSplashScreen a
        /// no-op in that case.
        /// </summary>
        private SplashScreen _splashScreen;
        
        /// <summary>
        /// Arguments are matched exactly and case-sensitively against these strings in
        /// EvaluateCommandLineParameters.
        /// </summary>
        public static readonly string InstallParameter = "-install";
        public static readonly string SilentParameter = "-silent";
        public static readonly string MinimizedParameter = "-minimized";
        public static readonly string UninstallParameter = "-uninstall";
        public static readonly string TestParameter = "-test";
        public static readonly string BugReporterParameter = "-bugreporter";


        /// <summary>
        ///  Installation will be executed
        /// </summary>
        public static bool InstallMode { get; protected set; }
        /// <summary>
        ///  Uninstallation will be executed
        /// </summary>
        public static bool UninstallMode { get; protected set; }
        /// <summary>
        ///  Automatisch, no user interactions allowed (e.g. silent update)
        /// </summary>
        public static bool SilentMode { get; protected set; }
        /// <summary>
        ///  Start app minimized (e.g. Autostart)
        /// </summary>
        public static bool MinimizedMode { get; protected set; }
        /// <summary>
        ///  Development mode
        /// </summary>
        public static bool TestMode { get; protected set; }

        /// <summary>
        /// comes at bugs reports from the users
        /// </summary>
        public static bool BugReporterMode { get; protected set; }

        /// <summary>
        /// Global log object
        /// </summary>
        public static IAbLog Log { get; protected set; }

        /// <summary>
        /// Gloabl language object
        /// </summary>
        public static Language Language { get; protected set; }

        /// <summary>
        /// Global appInformation object
        /// </summary>
        public static AppInformation AppInformation { get; protected set; }

        /// <summary>
        /// Global settings object
        /// </summary>
        public static ISettings Settings { get; protected set; }

        /// <summary>
        /// Hooking Startup in the constructor guarantees the sequence runs as soon as WPF raises
        /// the event for the derived application.
        /// </summary>
        protected AbstractApplication()
        {
            Startup += AbstractApplication_Startup;
            Exit += OnExit;
        }



        /// <summary>
        /// Being async void, the method hands control back to WPF at the await on
        /// CheckRegistration, and the remaining steps resume later on the dispatcher.
        /// </summary>
        protected virtual async void AbstractApplication_Startup(object sender, StartupEventArgs e)
        {



            try
            {
                //Initialize single instance
                if (!InitializeSingleInstance())
                {

                    // Another instance holds the registration, so this process ends before a
                    // logger exists; nothing is logged on this path.
                    Shutdown();
                    return;
                }

                //Initialize appInformation
                AppInformation = CreateAppInformation();

                //Initialize logger
                InitializeLogger(AppInformation);
            }
            catch (Exception ex)
            {
                // FailFast ends the process at once without running Exit handlers, because every
                // later step writes to Log unconditionally.
                Environment.FailFast("Error initializing logger", ex);
            }


            Log.Info("Logger initialized");


            try
            {
                //Initialize bug reporter
                InitializeBugReporter();
            }
            catch (Exception ex)
            {

                // A bug reporter failure is only logged; startup continues without those exception
                // hooks.
                Log.Error(ex);
            }

            Log.Info("BugReporter initialized");

            //Initialize settings
            Settings = InitializeSettings(AppInformation);
            // Settings and language setup sit outside any try block, so a failure there escapes
            // the async void handler.
            Log.Info("Settings initialized");

            //Initialize language
            InitializeLanguage(Settings.Language, Log);
            Log.Info("Language initialized");


            //Evaluate command line parameters (install, silent, ...)
            if (!EvaluateCommandLineParameters())
            {

                // Install, uninstall and bug reporter modes have already requested Shutdown, so
                // nothing else runs.
                return;
            }

            // With explicit shutdown, closing a window shown before the main window does not end
            // the process; ShowMainWindow later switches to OnMainWindowClose.
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Log.Info("CommandLine parameters evaluated!");

            //Start in silent mode
            if (SilentMode)
            {
                Log.Info("Started in SilentMode.");
                // No window is shown in silent mode and the shutdown mode is explicit, so the
                // process keeps running until some code calls Shutdown.
                return;
            }

            //Check registration within current application
            if (await CheckRegistration(AppInformation))
            {
                Log.Info("Registration checked");
                //Query analytics rest api (visiting user account)
                CallAnalytics();
                Log.Info("Analytics called");

                //Check registration with cobi
                if (CheckCobiRegistration(AppInformation))
                {
                    Log.Info("CheckCobiRegistration called");
                    //Show splash screen (if sets as activate)
                    ShowSplashScreen();
                    Log.Info("ShowSplashScreen called");

                    //Abstract way to initialize app (e.g. load settings, prepare main window, call api, load unknown messages)
                    AppInitialization();
                    Log.Info("App initialized");

                    //Show main window
                    ShowMainWindow();
                    Log.Info("MainWindow shown");

                    //Abstract way to hide splash screen on application close
                    HideSplashScreen();
                    Log.Info("HideSplashScreen called");

                    //Perform API call for updates/unknown messages etc async
                    ThreadPool.QueueUserWorkItem(d =>
                    {
                        PerformApiCall(Settings.IsAutomaticUpdateEnabled);
                        Log.Info("Api call performed");
                    });
                }
                else
                {
                    // Exit code 1 marks a failed cobi check; the one below marks a failed
                    // registration check.
                    Shutdown(1);
                }
            }
            else
            {
                Shutdown(1);
            }
        }

        /// <summary>
        /// Analytics runs only when a user email is known, and failures are logged instead of
        /// aborting startup.
        /// </summary>
        protected virtual void CallAnalytics()
        {
            if (!string.IsNullOrEmpty(AbRegistrationFacade.GetUserEmail()))
            {
                try
                {
                    AbAnalyticsFacade.Compose(AppInformation, AbRegistrationFacade.GetUserEmail(), AbRegistrationFacade.GetUserId(),
                        Language, Log);
                    // Call TrackPromoTag last because it waits 2 seconds before sending an event
                    TaskHelper.RunAsyncMethodAndLogErrors(AbAnalyticsFacade.TrackPromoTag, Log);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Geometry is restored on Loaded, after the window exists but before the user sees it.
        /// </summary>
        protected virtual void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            RestoreWindowSizeAndPosition(sender as Window);
        }

        protected virtual void StoreWindowSizeAndPosition(Window window)
        {
            if (window == null || Settings == null || AppInformation == null)
            {
                return;
            }

            // Minimized or hidden windows are skipped, so the last visible geometry is the one
            // stored.
            if (window.WindowState == WindowState.Minimized || window.Visibility != Visibility.Visible)
            {
                return;
            }

            Settings.IsMainWindowMaximized = window.WindowState == WindowState.Maximized;
            Settings.MainWindowLeft = window.Left;
            Settings.MainWindowTop = window.Top;
            Settings.MainWindowHeight = window.Height;
            Settings.MainWindowWidth = window.Width;
        }

        protected virtual void RestoreWindowSizeAndPosition(Window window)
        {
            if (window == null || Settings == null)
            {
                return;
            }

            // All four values must be stored; on a first run nothing is set and the window keeps
            // its own defaults.
            if (!Settings.MainWindowLeft.HasValue || !Settings.MainWindowTop.HasValue || !Settings.MainWindowWidth.HasValue || !Settings.MainWindowHeight.HasValue)
            {
                return;
            }

            double left = Settings.MainWindowLeft.Value;
            double top = Settings.MainWindowTop.Value;
            double width = Settings.MainWindowWidth.Value;
            double height = Settings.MainWindowHeight.Value;

            // The centre decides the monitor, e.g. left 1800 and width 400 give centerX 2000, so
            // the window belongs to whichever monitor contains x = 2000.
            var centerX = left + width / 2;
            var centerY = top + height / 2;

            var monitors = MonitorHelper.GetAllMonitors();
            var monitor = MonitorHelper.GetMonitorFromPoint(monitors, centerX, centerY);
            // The centre lies on no current monitor, for example after a display was removed, so
            // the window is centred on the primary monitor; if no primary is found, it keeps its
            // defaults.
            if (monitor == null)
            {
                var primary = monitors.Find(p => p.IsPrimary);
                if(primary != null)
                {
                    var centered = MonitorHelper.GetCenteredAppRectInMonitor(primary, width, height);
                    if (centered.HasValue)
                    {
                        window.Left = centered.Value.Left;
                        window.Top = centered.Value.Top;
                        window.Width = centered.Value.Width;
                        window.Height = centered.Value.Height;
                    }
                }
            }
            else if (MonitorHelper.IsRectangleCompletelyInMonitor(monitor, new Rect(left, top, width, height)))
            {
                window.Left = left;
                window.Top = top;
                window.Width = width;
                window.Height = height;
            }
            else
            {
                // A window hanging partly off its monitor is recentred on that monitor; a null
                // result leaves the window unchanged.
                var centered = MonitorHelper.GetCenteredAppRectInMonitor(monitor, width, height);
                if (centered.HasValue)
                {
                    window.Left = centered.Value.Left;
                    window.Top = centered.Value.Top;
                    window.Width = centered.Value.Width;
                    window.Height = centered.Value.Height;
                }
            }

            // Maximizing after the bounds are set means restoring down later returns to the stored
            // geometry.
            if (Settings.IsMainWindowMaximized)
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        protected virtual void MainWindow_Rendered(object sender, EventArgs e)
        {
            // ContentRendered fires after the first render, so the trial dialog opens over a
            // visible owner window.
            ShowTrialScreen();
        }

        protected virtual void OnExit(object sender, ExitEventArgs e)
        {
            try
            {
                if (Settings != null)
                {
                    // The stored version is overwritten with the running version on every exit.
                    Settings.Version = AppInformation.Version;
                    Settings.Save();
                }
            }
            catch (Exception exception)
            {
                Log?.Error(exception);
            }
            finally
            {
                // The logger is shut down in finally, so this happens even when saving the
                // settings throws.
                Log?.Shutdown();
            }
        }

        protected virtual void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            StoreWindowSizeAndPosition(sender as Window);

            // The tip dialog is modal inside Closing, so the main window stays open until the
            // dialog is dismissed; the close is never cancelled.
            if (AppInformation.Features.TipScreen)
            {
                ShowTipScreen();
            }
        }

        #region AbstractApplication Methods

        protected abstract AppInformation CreateAppInformation();

        /// <summary>
        /// The default false means no splash screen appears unless a subclass overrides this.
        /// </summary>
        protected virtual bool IsSplashScreenEnabled => false;

        protected virtual string GetSplashScreenResourcePath()
        {
            return null;
        }

        protected virtual TipScreenParameter GetTipScreenParameter()
        {
            //Load parameter from AppInformation and selected Language
            return new TipScreenParameter()
            {
                AppInformation = AppInformation,
                Price = AppInformation.Price,
                Language = Language
            };
        }

        protected virtual TrialScreenParameter GetTrialScreenParameter()
        {
            // The trial length is fixed at 30 days here; DaysLeft counts down from it.
            var maxDays = 30;

            return new TrialScreenParameter()
            {
                AppInformation = AppInformation,
                Price = AppInformation.Price,
                Language = Language,
                MaxDays = maxDays,
                DaysLeft = AbRegistrationFacade.TrialDaysLeft(maxDays)
            };
        }

        protected abstract Window CreateMainWindow();

        protected abstract void AppInitialization();

        /// <summary>
        /// Method should execute on install mode (default registry installation, add file extensions etc.)
        /// </summary>
        protected virtual void OnInstallMode()
        {
        }

        /// <summary>
        /// Method should execute on uninstallation (remove registry entries, file extensions etc.)
        /// Uninstaller should call this method by executing program with parameter "-uninstall"
        /// </summary>
        protected virtual void OnUninstallMode()
        {
        }

        /// <summary>
        /// Method should execute on silent mode [No user interaction] (e.g. import settings, update app version etc.)
        /// </summary>
        protected virtual void OnSilentMode()
        {
        }

        /// <summary>
        /// Method should execute on minimized mode (minimize app after start, no splash screen)
        /// </summary>
        protected virtual void OnMinimizedMode()
        {
        }

        /// <summary>
        /// Method should execute on test mode (Development enviroment)
        /// </summary>
        protected virtual void OnTestMode()
        {
            // The value is non-zero, so it still passes the version check in
            // AbApiDefault.ValidateDefaultRequestSettings.
            AppInformation.Version = 0.0000001;
        }

        protected virtual void OnBugReporterMode()
        {
            try
            {
                // The exception is thrown and caught deliberately so that HandleException receives
                // a real exception with a stack trace.
                throw new ApplicationException("This is a bug reporter test!");
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        /// <summary>
        /// Method should check application single instance (the process name is used as unique key)
        /// </summary>
        /// <returns></returns>
        protected virtual bool InitializeSingleInstance()
        {
            // The process name is the key, so any two processes with the same executable name
            // count as one instance.
            return SingleInstance.Register(System.Diagnostics.Process.GetCurrentProcess().ProcessName, new ShowApplicationCommand(), true);
        }

        /// <summary>
        /// Method should evaluate the command line parameter (-install, -silent, etc.)
        /// </summary>
        /// <returns>false if you want to stop application execution (e.g. install mode), true if you want to continue Startup Events</returns>
        protected virtual bool EvaluateCommandLineParameters()
        {
            // Each flag scans every argument independently, so several modes can be set together;
            // install then uninstall then bug reporter take precedence, and the test, silent and
            // minimized hooks can all run.
            InstallMode = Environment.GetCommandLineArgs().Any(arg => arg == InstallParameter);
            UninstallMode = Environment.GetCommandLineArgs().Any(arg => arg == UninstallParameter);

            SilentMode = Environment.GetCommandLineArgs().Any(arg => arg == SilentParameter);
            MinimizedMode = Environment.GetCommandLineArgs().Any(arg => arg == MinimizedParameter);
            TestMode = Environment.GetCommandLineArgs().Any(arg => arg == TestParameter);

            BugReporterMode = Environment.GetCommandLineArgs().Any(arg => arg == BugReporterParameter);

            //This instance should performing setup and should shuted down
            if (InstallMode)
            {
                OnInstallMode();
                // Shutdown takes effect once the Startup handler returns, and the false return
                // stops the sequence.
                Current.Shutdown();
                return false;
            }

            //This instance should performing uninstalltion and should shuted down
            if (UninstallMode)
            {
                OnUninstallMode();
                Current.Shutdown();
                return false;
            }

            if (BugReporterMode)
            {
                OnBugReporterMode();
                Current.Shutdown();
                return false;
            }

            if (TestMode)
            {
                OnTestMode();
            }

            if (SilentMode)
            {
                OnSilentMode();
            }

            if (MinimizedMode)
            {
                OnMinimizedMode();
            }


            return true;
        }

        /// <summary>
        /// Shows splash screen if enabled
        /// </summary>
        protected virtual void ShowSplashScreen()
        {
            // A minimized start skips the splash screen even when it is enabled.
            if (IsSplashScreenEnabled && !MinimizedMode)
            {
                var resourcePath = GetSplashScreenResourcePath();
                if (string.IsNullOrEmpty(resourcePath))
                {
                    // Without an override, the image is loaded from this fixed resource path in
                    // the entry assembly.
                    _splashScreen = new SplashScreen(Assembly.GetEntryAssembly(), "/Resources/Images/SplashScreen.png");
                }
                else
                {
                    _splashScreen = new SplashScreen(Assembly.GetEntryAssembly(), resourcePath);
                }

                // Show(false) turns off auto-close, so the splash stays up until HideSplashScreen
                // closes it.
                _splashScreen?.Show(false);
            }
        }

        protected virtual void HideSplashScreen()
        {
            // A zero TimeSpan closes the splash screen immediately, with no fade.
            _splashScreen?.Close(new TimeSpan());
        }

        /// <summary>
        /// Shows default tip screen
        /// </summary>
        protected virtual void ShowTipScreen()
        {
            var parameter = GetTipScreenParameter();
            // An override may return a parameter without app information, so the static
            // AppInformation is filled in.
            if (parameter.AppInformation == null) parameter.AppInformation = AppInformation;

            var tipScreen = new TipScreenWindow(parameter)
            {
                Owner = MainWindow,
                Title = AppInformation.Title
            };
            tipScreen.ShowDialog();
        }

        /// <summary>
        /// Shows default trial screen
        /// </summary>
        protected virtual void ShowTrialScreen()
        {
            // Apps without the Expires feature never see a trial screen.
            if (AppInformation.Features.Expires)
            {
                var parameter = GetTrialScreenParameter();
                if (parameter == null)
                {
                    throw new NullReferenceException("AppInformation.Features.Expires is true and TrialScreenParameter is null");
                }

                // Zero or fewer days left counts as expired; the second argument is true only the
                // first time, before IsExpired has been saved.
                if (parameter.DaysLeft <= 0)
                {
                    //Trial ended
                    var trialScreen = new TrialOverScreenWindow(parameter, !Settings.IsExpired)
                    {
                        Owner = MainWindow,
                        Title = AppInformation.Title
                    };
                    trialScreen.ShowDialog();
                    Settings.IsExpired = true;
                    // Only ArgumentException from Save is caught; the app then exits with code 1
                    // whether or not the save succeeded.
                    try
                    {
                        Settings.Save();
                    }
                    catch (ArgumentException e)
                    {
                        Log?.Error(e);
                    }
                    Current.Shutdown(1);
                }
                else
                {
                    //Trial is still running
                    var trialScreen = new TrialRunningScreenWindow(parameter)
                    {
                        Owner = MainWindow,
                        Title = AppInformation.Title
                    };
                    trialScreen.ShowDialog();
                }
            }
        }

        protected virtual void ShowMainWindow()
        {
            var window = CreateMainWindow();
            if (window == null) throw new ApplicationException("MainWindow is null");
            // Current.MainWindow must be set before switching to OnMainWindowClose, because that
            // mode watches this window.
            Current.MainWindow = window;
            window.Closing += MainWindow_Closing;
            window.Loaded += MainWindow_Loaded;
            window.ContentRendered += MainWindow_Rendered;

            if (MinimizedMode)
            {
                Current.MainWindow.WindowState = WindowState.Minimized;
            }

            // From here on, closing the main window ends the application.
            Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            window.Show();
        }

        /// <summary>
        /// Method should initialize the logger object
        /// </summary>
        /// <param name="appInformation"></param>
        protected virtual void InitializeLogger(AppInformation appInformation)
        {
            // Debug mode logs at the Log default level; otherwise only errors are recorded.
            if (AppInformation.DebugMode)
            {
                Log = new Log(appInformation, AbCoreInfo.VersionFormatted);
            }
            else
            {
                Log = new Log(appInformation, AbCoreInfo.VersionFormatted, AbLogLevel.Error);
            }
        }

        /// <summary>
        /// Method should initialize exception handling for bug reporter
        /// </summary>
        protected virtual void InitializeBugReporter()
        {
            // The condition reduces to "not debug mode, or no debugger attached", so the bug
            // reporter is skipped only while debugging under a debugger, where XamlDebugMode
            // selects the debug handler instead.
            if (!AppInformation.DebugMode || (AppInformation.DebugMode && !System.Diagnostics.Debugger.IsAttached))
            {
                AbBugReporterDefault.SetupExceptionHandling(Current, AbBugReporterDefault.GetDefaultExceptionHandler(HandleException));
            }
            else if (AppInformation.XamlDebugMode)
            {
                AbBugReporterDefault.SetupExceptionHandling(Current, new Model.DebugExceptionHandler());
            }
        }

        /// <summary>
        /// Method should initialize the global settings object
        /// </summary>
        /// <param name="appInformation"></param>
        protected virtual ISettings InitializeSettings(AppInformation appInformation)
        {
            string fileName = ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation);

            // These defaults are used when the file is missing or Load returns null; they use the
            // same path, so Save writes back to it.
            ISettings settings = new BaseSettings(fileName);

            if (System.IO.File.Exists(fileName))
            {

                var storedSettings = BaseSettings.Load(fileName);
                settings = storedSettings ?? settings;

            }

            return settings;

        }

        /// <summary>
        /// Method should initialize the global language object
        /// </summary>
        /// <param name="language"></param>
        protected virtual LanguageMeta InitializeLanguage(string language = null, IAbLog logger = null)
        {
            Language = new Language(language, logger);
            return Language.SelectedLanguage;

        }

        /// <summary>
        /// Method should show cobi registraton and check if ei is set or return true
        /// </summary>
        /// <param name="appInformation"></param>
        protected virtual bool CheckCobiRegistration(AppInformation appInformation)
        {
            // Short-circuit evaluation means no cobi check runs at all when the feature is off.
            return !AppInformation.Features.CobiRegstration || CobiRegistration.CheckCobiRegistration(appInformation, AbRegistrationFacade.GetUserEmail(), Log);
        }

        /// <summary>
        /// Method should check user registration
        /// </summary>
        /// <returns></returns>
        protected virtual async Task<bool> CheckRegistration(AppInformation appInformation)
        {
            // Both branches differ only in the registration type passed to Compose.
            if (AppInformation.Features.UseOptionalRegstration)
            {
                AbRegistrationFacade.Compose(appInformation, Language.SelectedLanguage.CultureInfo, Log,
                    AbRegistration.Model.Enums.AbRegistrationTypeEnum.Optional, Language);
                //Check registration within ab registration project
                return await AbRegistrationFacade.StartRegistrationBoolean();
            }
            else
            {
                AbRegistrationFacade.Compose(appInformation, Language.SelectedLanguage.CultureInfo, Log,
                    AbRegistration.Model.Enums.AbRegistrationTypeEnum.Conditional, Language);
                //Check registration within ab registration project
                return await AbRegistrationFacade.StartRegistrationBoolean();
            }
        }

        /// <summary>
        /// Method should perform the update call
        /// </summary>
        /// <param name="isAutomaticUpdateEnabled"></param>
        protected virtual void PerformApiCall(bool isAutomaticUpdateEnabled)
        {
            
            // The update check is disabled exactly when automatic updates are off; user id and
            // email are passed as null, and a null handler map selects the defaults.
            var apiCall = AbApiDefault.GetDefaultAbApiCall(AppInformation, Language?.SelectedLanguage?.LanguageName, null, null, Log, !isAutomaticUpdateEnabled, GetAbApiEventHandlers());
            // The handler is attached before Call so that the finish event cannot be missed.
            apiCall.ResponseExecution.ApiCallFinished += (sender, call) =>
            {
                if (!string.IsNullOrEmpty(call.Problems))
                {
                    Log.Error($"ApiCall Error: {call.Problems}");
                }
            };
            apiCall.Call();
        }

        protected virtual System.Collections.Generic.Dictionary<ApiEventHandler, IAbApiEventHandler> GetAbApiEventHandlers()
        {
            // Returning null makes AbApiDefault fall back to its default handlers.
            return null;
        }
        

        /// <summary>
        /// Each call builds a new object through CreateAppInformation instead of returning the
        /// static instance.
        /// </summary>
        public AppInformation GetAppInformation()
        {
            return CreateAppInformation();
        }

        /// <summary>
        /// Log may still be null if the exception happens very early, hence the null-conditional
        /// calls.
        /// </summary>
        protected virtual async void HandleException(Exception ex)
        {
            Log?.Error("UNHANDLED EXCEPTION: " + ex.ToString());
            await BugReporter.ShowBugReporterPopup(BugReporter.CreateBugReport(AppInformation, ex, Log?.FetchBufferedLogItems(), AbRegistrationFacade.GetUserEmail(), AbRegistrationFacade.GetUserId(), Language?.SelectedLanguage?.LanguageName), Log);
        }

        #endregion
    }
}
