/*
 * Connects a host WPF application to shared licensing, language and update services. Initialize
 * must run first: it builds the application information for the chosen program, loads the saved
 * expiry flag, creates the logger, merges resource dictionaries into the application, sets up the
 * language and reads or creates the local registration to compute the trial days left.
 * ShowTrialScreen and ShowLimitationScreen build trial parameters from that state, CheckForUpdate
 * sends an API call whose update events go to CustomUpdateHandler, and SetLanguage switches the
 * language. Initialize, CheckForUpdate and ShowTrialScreen log failures and rethrow them.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AbApi.Helper;
using AbApi.Interfaces;
using AbApi.Models;
using AbCommons;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using AbDefault.Model.AbApi;
using AbDefault.Model.TrialScreen;
using AbDefault.View.Controls.TrialScreen;
using AbDefault.View.Windows;
using AbLanguage;
using AbLog;
using AbLog.Commons.Enumerations;
using AbLog.Commons.Interfaces;
using AbRegistration.Model.Models;
using AbRegistration.Model.Providers;
using AbRegistration.Model.Registration.Local;
using EMWrapper.Model;

namespace EMWrapper
{
    public class Wrapper
    {
        #region Variables

        /// <summary>
        /// Null until Initialize runs; ShowTrialScreen and GetTrialScreenParameter read it without
        /// checks.
        /// </summary>
        private AppInformation _appInformation;
        private Language _language;
        private IAbLog _logger;
        /// <summary>
        /// Holds the saved IsExpired flag, which ShowTrialScreen reads and sets.
        /// </summary>
        private AppSettings _settings;
        /// <summary>
        /// Stays 0 until ComposeRegistration sets it; a value of 0 or less sends ShowTrialScreen
        /// down the trial-over path.
        /// </summary>
        private int _daysLeft = 0;

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the program.
        /// </summary>
        /// <param name="program">Identifier for the program.</param>
        /// <param name="version">The current version.</param>
        /// <param name="lang">Languages code like en-US.</param>
        /// <param name="application">Instance of the current application.</param>
        /// <param name="isLimited">If the features of the program are limited.</param>
        public void Initialize(Program program, double version, string lang, Application application, bool isLimited)
        {
            try {
                _appInformation = GenerateAppInformation(program, version, isLimited);
                _settings = new AppSettings(_appInformation);
                // Settings are loaded before the logger exists, so a failure here is rethrown
                // without being logged.
                _settings.Load();
                _logger = new Log(_appInformation, AbCoreInfo.VersionFormatted, AbLogLevel.Warn);

                // The dictionaries are merged before the language is created and before any window
                // or message box that looks them up is shown.
                AddResources(application);
                _language = new Language(lang, _logger, "EMWrapper");
                // Sets _daysLeft, which every later trial parameter copies.
                ComposeRegistration(_appInformation);
            }
            catch (Exception e) {
                _logger?.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Checks for a new update.
        /// </summary>
        public void CheckForUpdate()
        {
            try {
                string language = _language?.SelectedLanguage?.LanguageName;
                if (string.IsNullOrEmpty(language)) {
                    // Without a selected language, for example before Initialize, the call falls
                    // back to de-DE.
                    language = "de-DE";
                }
                // The default API call is built from the application information, so Initialize
                // must have run.
                AbApiCall apiCall = AbApiDefault.GetDefaultAbApiCall(_appInformation, language);
                // New-update events go to CustomUpdateHandler, which asks the user before opening
                // its url; download-update events go to the library's manual download handler.
                var handlers = new System.Collections.Generic.Dictionary<ApiEventHandler, IAbApiEventHandler>
                {
                    {ApiEventHandler.NewUpdateFound, new CustomUpdateHandler(_logger)},
                    {ApiEventHandler.DownloadUpdate, new DefaultDownloadUpdateManuallyHandler()}
                };
                apiCall.ResponseExecution = new AbApiResponseExecution(handlers);
                // Problems reported once the call finishes are only logged here, not thrown to the
                // caller.
                apiCall.ResponseExecution.ApiCallFinished += delegate (object sender, AbApiCall call)
                {
                    if (!string.IsNullOrEmpty(call.Problems)) {
                        _logger?.Error(@"ApiCall Error: " + call.Problems);
                    }
                };
                apiCall.Call();
            }
            catch (Exception e) {
                _logger?.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Sets the language of the current instance of the Language class.
        /// </summary>
        /// <param name="language">Language code like en-US.</param>
        public void SetLanguage(string language)
        {
            // If Initialize has not run, _language is null and the call does nothing. The
            // continuation runs only on failure and logs each inner exception, and the method
            // returns without waiting for the switch to end.
            _language?.SetLanguage(language).ContinueWith(task =>
            {
                if (task.Exception != null) {
                    foreach (Exception exception in task.Exception.GetInnerExceptions())
                    {
                        _logger?.Error(exception);
                    }
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Shows the trial screen based on the registration time and app information.
        /// </summary>
        /// <param name="parent">The parent window.</param>
        /// <exception cref="NullReferenceException">Thrown when AppInformation.Features.Expires or TrialScreenParameter is null.</exception>
        /// <returns>If trial is running true, otherwise false.</returns>
        public bool ShowTrialScreen(Window parent)
        {
            try {
                // Programs without expiry skip both dialogs and return true.
                if (_appInformation.Features.Expires) {
                    TrialScreenParameter trialScreenParameter = GetTrialScreenParameter();

                    if (trialScreenParameter == null) {
                        throw new NullReferenceException("AppInformation.Features.Expires is true and TrialScreenParameter is null");
                    }

                    // At 0 or fewer days left the trial-over dialog is shown and false is
                    // returned, so the caller can treat the trial as ended.
                    if (trialScreenParameter.DaysLeft <= 0) {
                        // The second argument is true only while the saved flag is still false: on
                        // the first expired start it is true, then IsExpired is set and saved, so
                        // later starts pass false.
                        var trialOverScreenWindow = new TrialOverScreenWindow(trialScreenParameter, !_settings.IsExpired) { Owner = parent, Title = _appInformation.Title };
                        trialOverScreenWindow.ShowDialog();

                        // Setting the property writes the settings file at once.
                        _settings.IsExpired = true;
                        return false;
                    }

                    // With days left, the running-trial dialog is shown modally and the method
                    // still returns true.
                    Window trialRunningScreenWindow = new TrialRunningScreenWindow(trialScreenParameter) { Owner = parent, Title = _appInformation.Title };
                    trialRunningScreenWindow.ShowDialog();
                }

                return true;
            }
            catch (Exception e) {
                _logger?.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Shows the plan window.
        /// </summary>
        /// <param name="parent">The parent window.</param>
        /// <exception cref="NullReferenceException">Thrown when TrialScreenParameter is null.</exception>
        public void ShowLimitationScreen(Window parent)
        {
            // Unlike ShowTrialScreen, this method has no catch, so errors here are not logged.
            TrialScreenParameter trialScreenParameter = GetTrialScreenParameter();

            if (trialScreenParameter == null) {
                throw new NullReferenceException("TrialScreenParameter is null");
            }

            var trialFunctionLimitationScreen = new TrialFunctionLimitationScreenWindow(trialScreenParameter);
            // A null parent leaves the window without an owner instead of failing.
            if (parent != null) {
                trialFunctionLimitationScreen.Owner = parent;
            }

            trialFunctionLimitationScreen.ShowDialog();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the registration for the current application.
        /// </summary>
        /// <param name="information">Information about the application.</param>
        private void ComposeRegistration(AppInformation information)
        {
            // Registrations are kept under the company's local application data folder and looked
            // up by app id and version, so a new version number finds no entry.
            var localRegistrationService = new LocalRegistrationService(new LocalRegistrationEndpoint(ApplicationPathHelper.GetCompanyLocalAppDataPath(information.CompanyName)), new RegistrationTimeProvider());
            ProgramRegistration registration = localRegistrationService.GetProgramRegistration(information.AppId, information.Version);

            // On the first start of a version, a registration marked activated is created and
            // stored, so later starts find it.
            if (registration == null) {
                registration = new ProgramRegistration(information) { IsActivated = true};
                localRegistrationService.AddProgramRegistration(registration);
            }

            var trialCalculationProvider = new TrialCalculationProvider(new RegistrationTimeProvider());
            // The 30 here is the trial length and matches trialRuntimeInDays in
            // GetTrialScreenParameter; changing only one makes MaxDays and DaysLeft disagree.
            _daysLeft = trialCalculationProvider.GetDaysUntilProgramExpires(registration, 30);
        }

        /// <summary>
        /// Gets the current trial screen parameter.
        /// </summary>
        private TrialScreenParameter GetTrialScreenParameter()
        {
            const int trialRuntimeInDays = 30;

            // Each call builds a new parameter from the current state, copying _daysLeft as
            // computed during Initialize.
            var parameter = new TrialScreenParameter
            {
                AppInformation = _appInformation,
                Price = _appInformation.Price,
                Language = _language,
                MaxDays = trialRuntimeInDays,
                DaysLeft = _daysLeft
            };

            // Id 123 is the one GenerateAppInformation gives Photastic, so only that program gets
            // the save-limit feature text and hides the no-limit feature.
            if (_appInformation.AppId == 123) {
                parameter.Feature1Key = "Wrapper.TrialFunctionLimitation.SaveLimit";
                parameter.ShowNoLimitFeature = false;
            }

            return parameter;
        }

        private void AddResources(Application application)
        {
            // Each dictionary is loaded from a pack URI into an assembly's resources. In WPF a key
            // found in a later merged dictionary wins over an earlier one, so order matters: each
            // EMWrapper dictionary is added after its library counterpart and overrides the keys
            // they share.
            var defaultLangRes = new Uri("pack://application:,,,/AbDefault;component/Resources/Languages/Language.xaml", UriKind.RelativeOrAbsolute);
            var defaultLanguageResources = new ResourceDictionary { Source = defaultLangRes };
            application.Resources.MergedDictionaries.Add(defaultLanguageResources);

            var wrapperLangRes = new Uri("pack://application:,,,/EMWrapper;component/Resources/Languages/Language.xaml", UriKind.RelativeOrAbsolute);
            var wrapperLanguageResources = new ResourceDictionary { Source = wrapperLangRes };
            application.Resources.MergedDictionaries.Add(wrapperLanguageResources);

            var localInfoRes = new Uri("pack://application:,,,/AbLanguage;component/Resources/LocalizedInformation/LocalizedInformation.xaml", UriKind.RelativeOrAbsolute);
            var localizedInformation = new ResourceDictionary { Source = localInfoRes };
            application.Resources.MergedDictionaries.Add(localizedInformation);

            // Colors
            var abGuiColorsRes = new ResourceDictionary { Source = new Uri("pack://application:,,,/AbGui;component/Resources/Styles/Colors.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(abGuiColorsRes);
            var wrapperColorsRes = new ResourceDictionary { Source = new Uri("pack://application:,,,/EMWrapper;component/Resources/Styles/Colors.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(wrapperColorsRes);

            // Brushes
            var abGuiBrushesRes = new ResourceDictionary { Source = new Uri("pack://application:,,,/AbGui;component/Resources/Styles/Brushes.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(abGuiBrushesRes);
            var wrapperBrushesRes = new ResourceDictionary { Source = new Uri("pack://application:,,,/EMWrapper;component/Resources/Styles/Brushes.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(wrapperBrushesRes);

            // Text
            var abGuiTextRes = new ResourceDictionary { Source = new Uri("pack://application:,,,/AbGui;component/Resources/Styles/Text.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(abGuiTextRes);
            var wrapperTextRes = new ResourceDictionary { Source = new Uri("pack://application:,,,/EMWrapper;component/Resources/Styles/Text.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(wrapperTextRes);

            // Styles
            var defaultWrapperStyles = new ResourceDictionary { Source = new Uri("pack://application:,,,/EMWrapper;component/Resources/Styles/DefaultStyles.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(defaultWrapperStyles);
            var baseControlStyles = new ResourceDictionary { Source = new Uri("pack://application:,,,/EMWrapper;component/Resources/Styles/BaseControlStyles.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(baseControlStyles);
            var titlebarButtonRes = new ResourceDictionary { Source = new Uri("pack://application:,,,/AbGui;component/Resources/Styles/CustomControls/Bars/AbCoreTitlebarButtonStyles.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(titlebarButtonRes);
            var baseWindowStyleRes = new ResourceDictionary { Source = new Uri("pack://application:,,,/AbGui;component/Resources/Styles/BaseWindowStyle.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(baseWindowStyleRes);

            // The trial screen brushes and styles follow the same library-then-EMWrapper order.
            var defaultTrialScreenBrushesRes = new ResourceDictionary { Source = new Uri("pack://application:,,,/AbDefault;component/Resources/Styles/TrialScreenBrushes.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(defaultTrialScreenBrushesRes);
            var trialScreenBrushesRes = new ResourceDictionary { Source = new Uri("pack://application:,,,/EMWrapper;component/Resources/Styles/TrialScreenBrushes.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(trialScreenBrushesRes);

            var defaultTrialScreenStylesRes = new ResourceDictionary { Source = new Uri("pack://application:,,,/AbDefault;component/Resources/Styles/TrialScreenStyles.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(defaultTrialScreenStylesRes);
            var trialScreenStylesRes = new ResourceDictionary { Source = new Uri("pack://application:,,,/EMWrapper;component/Resources/Styles/TrialScreenStyles.xaml", UriKind.RelativeOrAbsolute) };
            application.Resources.MergedDictionaries.Add(trialScreenStylesRes);
        }

        /// <summary>
        /// Generates the application information based on the specified program.
        /// </summary>
        /// <param name="program">Identifier for the program.</param>
        /// <param name="version">The current version.</param>
        /// <param name="isLimited">If the features of the program are limited.</param>
        /// <returns>Returns the application information.</returns>
        private AppInformation GenerateAppInformation(Program program, double version, bool isLimited)
        {
            var information = new AppInformation();

            // The company name decides the local folder that ComposeRegistration uses for
            // registrations.
            information.CompanyName = "Obrotia";
            information.Version = version;

            // Any value other than Photastic, including PhotoBoost, takes the else branch.
            if (program == Program.Photastic) {
                // GetTrialScreenParameter checks for this id to apply the save limit.
                information.AppId = 123;
                information.AppName = "Photastic";
                information.Title = "Photastic";
                information.Price = 19.9;
                information.PromoTag = "PHT-W";
            } else {
                information.AppId = 122;
                information.AppName = "PhotoBoost";
                information.Title = "PhotoBoost";
                information.Price = 10;
                information.PromoTag = "PHB-W";
            }

            // isLimited decides Features.Expires, which is what makes ShowTrialScreen show any
            // dialog at all.
            if (isLimited) {
                information.Purpose = Purpose.OnlineOffline;
                information.Features.Expires = true;
            } else {
                information.Purpose = Purpose.Merchandise;
                information.Features.Expires = false;
            }

            // These features are off for both programs, whatever isLimited is.
            information.Features.LiteRegistration = false;
            information.Features.Advertisements = false;
            information.Features.TipScreen = false;

            return information;
        }

        #endregion
    }
}
