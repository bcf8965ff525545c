using Ralbevel.ApplicationUtils;
using Ralbevel.Exceptions;
using Ralbevel.Localization;
using TorsaVan.ViewModel;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;


namespace TorsaVan
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static Mutex m_Mutex = null;

        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                // Single instance code from here : http://stackoverflow.com/questions/184084/how-to-force-c-sharp-net-app-to-run-only-one-instance-in-windows
                // Mutex must be created in Main method to run with stylesheets and command line arguments / command line method specified in Main method            
                bool ok = false;
                // Owning a named mutex for the whole process keeps a second copy from starting,
                // and the static field keeps it alive until exit.
                m_Mutex = new System.Threading.Mutex(true, "PhotoBoost", out ok);
                // The second instance ends quietly without showing a window.
                if (!ok)
                {
                    // One instance of App already running - suppresses error message on shutdown with error code "Cannot run more than one instance of a ..."
                    return;
                }

                // Run normally
                App app = new App();
                app.InitializeComponent();
                app.Run();
            }
            catch (Exception ex)
            {
                // Report error
                var errorMessageBox = new EMExceptionReporter(ex);

            }

        }

        public App()
        {
            // Catch exceptions coming from the UI thread.
            this.DispatcherUnhandledException += OnApplicationException;

            // Catch exceptions coming from all threads (including the UI thread). 
            AppDomain.CurrentDomain.UnhandledException += OnAppDomainException;
        }

        #region Convert version number for sorting
        /// <summary>
        /// Convert a four part version number to a sortable number
        /// </summary>
        /// <param name="s">Version number</param>
        /// <returns>Processed version number for sorting</returns>
        public static double ConvertVersionNumber(string s)
        {
            string sVersion = "0.0";
            double convertedVersion = 0.0;

            // Strip out first and second digits, pad 3rd and 4th digit
            if (!string.IsNullOrWhiteSpace(s))
            {
                string[] versionDigits = s.Split('.');
                if (versionDigits.Length == 4)
                {
                    sVersion = string.Format("{0}.{1}", versionDigits[2], versionDigits[3].PadLeft(4,'0'));
                }

                // Convert string to double
                double.TryParse(sVersion.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out convertedVersion);
            }

            return convertedVersion;
        }
        #endregion

        #region Exception Handling
        private void OnApplicationException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Report error
            var errorMessageBox = new EMExceptionReporter(e.Exception);

            // Stop further processing within the scope of this delegate. This tells the DispatcherUnhandledException routine ignore the exception.  
            e.Handled = true;

            // A failure before the main window is shown (e.g. no image engine) leaves nothing to
            // go on with; ending frees the single-instance mutex for the next start.
            if (MainWindow == null || !MainWindow.IsVisible)
                Shutdown();
        }

        // Catch exceptions coming in from all threads
        private void OnAppDomainException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;

            // ExceptionObject may not be an Exception, and then nothing is reported.
            if (null != ex)
            {
                EMExceptionReporter exceptionReport = new EMExceptionReporter(ex);
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var errorMessageBox = new EMExceptionReporter(e.ExceptionObject as Exception);
        }
        #endregion

        /// <summary>
        /// Application startup
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            SplashScreen splash = new SplashScreen("Images/Splash/PhotoBoost.png");
            // Passing true lets the splash close itself once the main window has loaded.
            splash.Show(true);

            // Preload current language
            var currentLanguage = TranslationManager.Instance.CurrentLanguage;

            var mainWindow = new MainWindow();
            mainWindow.DataContext = new MainViewModel();
            Application.Current.MainWindow = mainWindow;

            try
            {
                // The theme is merged before the window is shown so its styles apply the first
                // time the window is drawn.
                Uri dict_uri = new Uri("pack://application:,,,/EMTheme_Obrotia.xaml", UriKind.RelativeOrAbsolute);
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = dict_uri });

                Application.Current.MainWindow.Show();
            }
            catch (Exception exception)
            {
                // Report error
                throw exception;
            }
        }

        /// <summary>
        /// Start application - search command line arguments for help file
        /// </summary>
        /// <param name="e">Startup parameters</param>
        protected override void OnStartup(StartupEventArgs e)
        {

            // Only the first argument is checked; "/help" opens help and exits without creating
            // the main window.
            if (e.Args.Length > 0 && e.Args.GetValue(0).ToString() == "/help")
            {
                // Preload current language
                var currentLanguage = TranslationManager.Instance.CurrentLanguage;

                // Call help file and exit
                AppHelper.Instance.CallHelp(null,"Help");

                // Shutdown is called instead of base.OnStartup, so the Startup event and
                // Application_Startup never run.
                Application.Current.Shutdown(); // calls Application_Exit
            }
            else
            {
                base.OnStartup(e);
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Handles final close of application

        }
    }
}
