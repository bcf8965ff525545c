/*
 * View model for entering an unlock code. The code is checked against the application's AppName by
 * the unlock-key provider, with a translated error kept in PropErrors. The unlock command is
 * enabled only when the code validates, no errors remain and the terms are accepted. Running it
 * registers the program offline on a separate task and then posts "ShowSuccessView"; a fault there
 * is logged as fatal and switches to "ShowFatalErrorView". The other commands return to the online
 * registration view or open a URL passed as a string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.Models;
using AbCommons.ViewModels;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using AbRegistration.Helper;
using AbRegistration.Model.Interfaces;
using AbRegistration.Model.Providers.Interfaces;
using AbRegistration.ViewModel.Interfaces.Pages;
using AbRegistration.ViewModel.Mediator.Interfaces;

namespace AbRegistration.ViewModel.ViewModels.Default.Pages
{
    public class UnlockKeyViewModel : BaseViewModel, IUnlockKeyViewModel
    {
        private AppInformation _appInformation;
        private CultureInfo _cultureInfo;
        private IAbLog _log;
        private IMediator _mediator;
        private IUnlockKeyValidationProvider _unlockKeyValidationProvider;
        private IRegistrationManager _registrationManager;
        private string _contactUrl;
        private bool _termsAccepted;
        private string _unlockCode;
        private bool _isUnlockCodeCommandEnabled;
        private ILanguage _language;


        #region Properties
        
        private string _applicationTitle;

        public bool TermsAccepted
        {
            get => _termsAccepted;
            set
            {
                SetProperty(ref _termsAccepted, value);
                EvaluateStatus();
            }
        }

        public string UnlockCode
        {
            get => _unlockCode;
            set
            {
                ValidateUnlockKey(value);
                SetProperty(ref _unlockCode, value);
                EvaluateStatus();
            }
        }

        public bool IsUnlockCodeCommandEnabled
        {
            get => _isUnlockCodeCommandEnabled;
            set => SetProperty(ref _isUnlockCodeCommandEnabled, value);
        }

        public string ContactUrl
        {
            get => _contactUrl;
            set => SetProperty(ref _contactUrl, value);
        }

        public string ApplicationTitle
        {
            get => _applicationTitle;
            set => SetProperty(ref _applicationTitle, value);
        }
        #endregion
        #region Commands

        public ICommand ShowOnlineRegistrationViewCommand { get; set; }
        public ICommand UnlockCodeCommand { get; set; }
        public ICommand OpenUrlCommand { get; set; }
        #endregion

        public UnlockKeyViewModel(IUnlockKeyValidationProvider unlockKeyValidationProvider, IMediator mediator, IAbLog log, IRegistrationManager registrationManager, AppInformation appInformation, CultureInfo cultureInfo, ILanguage language, String contactUrl)
        {
            // The services and appInformation must be non-null; cultureInfo and contactUrl are not
            // checked.
            Guard.ThrowIfNull(unlockKeyValidationProvider, nameof(unlockKeyValidationProvider));
            Guard.ThrowIfNull(mediator, nameof(mediator));
            Guard.ThrowIfNull(log, nameof(log));
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            Guard.ThrowIfNull(registrationManager, nameof(registrationManager));
            Guard.ThrowIfNull(language, nameof(language));

            // CanExecute reads IsUnlockCodeCommandEnabled, which EvaluateStatus keeps current.
            UnlockCodeCommand = new RelayCommand(UnlockProgram, x => IsUnlockCodeCommandEnabled);
            ShowOnlineRegistrationViewCommand = new RelayCommand(ShowOnlineRegistrationView);
            OpenUrlCommand = new RelayCommand(OpenUrl);
            IsUnlockCodeCommandEnabled = false;
            _language = language;
            _registrationManager = registrationManager;
            _unlockKeyValidationProvider = unlockKeyValidationProvider;
            _mediator = mediator;
            _log = log;
            _appInformation = appInformation;
            _cultureInfo = cultureInfo;
            // The backing field is set directly, so the initial contact URL raises no change
            // notification.
            _contactUrl = contactUrl;
            ApplicationTitle = _appInformation.Title;
        }


        public void OpenUrl(object obj)
        {
            var url = obj as String;
            // A non-string or blank argument is ignored, and launch failures are logged only.
            if (String.IsNullOrWhiteSpace(url))
            {
                return;
            }
            try
            {
                InternetHelper.OpenUrl(url);
            }
            catch (Exception e)
            {
                _log.Error("Error while launching url", e);
            }
        }

        public void UnlockProgram(object obj)
        {
            // Not awaited. The continuation runs only when the offline registration or the success
            // notification throws.
            StartOfflineRegistration().ContinueWith(task =>
            {
                _log.Fatal("Online Registration failed completely", task.Exception);
                _mediator.NotifyColleagues("ShowFatalErrorView");
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private Task StartOfflineRegistration()
        {
            // StartNew schedules on TaskScheduler.Current, normally the thread pool, so the
            // "ShowSuccessView" callbacks may run off the calling thread. Success is posted only
            // after RegisterProgramOffline returns without throwing.
            return Task.Factory.StartNew(() =>
            {
                _registrationManager.RegisterProgramOffline(_appInformation);                
                _mediator.NotifyColleagues("ShowSuccessView");
            });
        }

        public void ShowOnlineRegistrationView(object obj)
        {
            _mediator.NotifyColleagues("ShowOnlineRegistrationView");
        }

        private void EvaluateStatus()
        {
            // The key check is repeated against the stored code, and HasErrors also blocks on
            // errors from any other property. Example: a valid code with TermsAccepted false gives
            // false.
            IsUnlockCodeCommandEnabled = _unlockKeyValidationProvider.ValidateUnlockKey(_appInformation.AppName, UnlockCode) && !HasErrors && TermsAccepted;
        }

        /// <summary>
        /// Clears the property's previous error, adds one translated message if the provider
        /// rejects the key for AppName, and raises ErrorsChanged either way. Throws when no member
        /// name is available.
        /// </summary>
        private bool ValidateUnlockKey(string value, [CallerMemberName] String propertyName = null)
        {
            if (String.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException();
            }

            if (PropErrors.ContainsKey(propertyName))
                PropErrors.Remove(propertyName);
            if (!_unlockKeyValidationProvider.ValidateUnlockKey(_appInformation.AppName, value))
            {
                PropErrors.Add(propertyName, new List<String>() { _language.GetTranslation("AbRegistration", "AbRegistration.ValidateUnlockKey") });
                InvokeErrorsChanged(propertyName);
                return false;
            }
            InvokeErrorsChanged(propertyName);
            return true;
        }
    }
}
