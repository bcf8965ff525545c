/*
 * View model for the online registration form. Each change to the name, email or terms property
 * recomputes whether the request command is enabled, and the email is checked by the email
 * validation provider, with a translated error kept in PropErrors. Running the command posts
 * "ShowPleaseWaitView", merges the form into the stored User or a new one, and asks the
 * registration manager to register online. If the result is not Registered, it requests an
 * activation link and maps the answer onto mediator tokens for the success, soft-error or
 * fatal-error views. An exception anywhere ends in a fatal log entry and "ShowFatalErrorView".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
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
using AbRegistration.Model.Models;
using AbRegistration.Model.Providers.Interfaces;
using AbRegistration.Model.Registration.Enums;
using AbRegistration.Model.Registration.Remote.Enums;
using AbRegistration.Model.Registration.Remote.Models;
using AbRegistration.ViewModel.Interfaces.Pages;
using AbRegistration.ViewModel.Mediator.Interfaces;

namespace AbRegistration.ViewModel.ViewModels.Default.Pages
{
    public class OnlineRegistrationViewModel : BaseViewModel, IOnlineRegistrationViewModel
    {
        private IRegistrationManager _registrationManager;
        private IEmailValidationProvider _emailValidationProvider;
        private IMediator _mediator;
        private IAbLog _log;
        private AppInformation _appInformation;
        private CultureInfo _cultureInfo;
        /// <summary>
        /// Comes from a source created once in the constructor and passed to both registration
        /// calls; nothing in this class cancels it.
        /// </summary>
        private CancellationToken _cancellationToken;
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Loaded from the registration manager at construction and replaced by the merged user
        /// when registration starts.
        /// </summary>
        private User _user;
        private ILanguage _language;
        

        #region Properties
               
        private string _firstName;

        public string FirstName
        {
            get => _firstName;
            set
            {
                SetProperty(ref _firstName, value);
                // EvaluateStatus runs after the value is stored, so it sees the new state.
                EvaluateStatus();
            }
        }

        private string _lastName;

        public string LastName
        {
            get => _lastName;
            set
            {
                SetProperty(ref _lastName, value);
                EvaluateStatus();
            }
        }

        private string _email;

        public string Email
        {
            get => _email;
            set
            {
                // Validation runs before the value is stored, so HasErrors already reflects the
                // new email when EvaluateStatus runs. CallerMemberName makes the error key
                // "Email".
                ValidateEmail(value);
                SetProperty(ref _email, value);
                EvaluateStatus();
            }
        }

        private void EvaluateStatus()
        {
            IsRequestRegistrationCommandEnabled = !String.IsNullOrWhiteSpace(Email) && !HasErrors && TermsAccepted;
        }

        private string _applicationName;

        public string ApplicationName
        {
            get => _applicationName;
            set => SetProperty(ref _applicationName, value);
        }

        private bool _isRequestRegistrationCommandEnabled;

        public bool IsRequestRegistrationCommandEnabled
        {
            get => _isRequestRegistrationCommandEnabled;
            set => SetProperty(ref _isRequestRegistrationCommandEnabled, value);
        }

        private bool _termsAccepted;

        public bool TermsAccepted
        {
            get => _termsAccepted;
            set
            {
                SetProperty(ref _termsAccepted, value);
                EvaluateStatus();
            }
        }
        #endregion
        #region Commands
        public ICommand RequestRegistrationCommand { get; set; }
        public ICommand OpenUrlCommand { get; set; }
        public ICommand ShowUnlockKeyViewCommand { get; set; }
        #endregion

        public OnlineRegistrationViewModel(IRegistrationManager registrationManager, IEmailValidationProvider emailValidationProvider, IMediator mediator, IAbLog log, AppInformation appInformation, CultureInfo cultureInfo, ILanguage language)
        {
            // CanExecute reads IsRequestRegistrationCommandEnabled, so the flag that
            // EvaluateStatus keeps current gates the command.
            RequestRegistrationCommand = new RelayCommand(RequestRegistration, x => IsRequestRegistrationCommandEnabled);
            ShowUnlockKeyViewCommand = new RelayCommand(ShowUnlockKeyView);
            OpenUrlCommand = new RelayCommand(OpenUrl);
            ApplicationName = appInformation.Title;
            IsRequestRegistrationCommandEnabled = false;
            // The setter runs EvaluateStatus, which reads only Email, HasErrors and TermsAccepted,
            // so it works before the services below are assigned.
            TermsAccepted = false;
            _language = language;
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;
            _log = log;
            _mediator = mediator;
            _registrationManager = registrationManager;
            // Prefill writes the backing fields directly, so the loaded values get no validation,
            // change notification or status check. The command stays disabled until a property is
            // set through its setter.
            _user = _registrationManager.GetUser();
            PrefillUserInformation(_user);
            _emailValidationProvider = emailValidationProvider;
            _cultureInfo = cultureInfo;
            _appInformation = appInformation;
        }

        private void PrefillUserInformation(User _user)
        {
            // Without a stored user, the form fields stay at their defaults.
            if (_user == null) return;
            _email = _user.Email;
            _firstName = _user.FirstName;
            _lastName = _user.LastName;
        }

        private void ShowUnlockKeyView(object obj)
        {
            _mediator.NotifyColleagues("ShowUnlockKeyView");
        }

        private void OpenUrl(object obj)
        {
            // Only a non-blank string parameter is opened; any other argument is ignored. Launch
            // failures are logged and not rethrown.
            var url = obj as String;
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


        public void RequestRegistration(object obj)
        {
            // StartRegistration is not awaited. The continuation runs only when it faults, so
            // exceptions from the manager or the mediator end in a fatal log entry and the
            // fatal-error view.
            StartRegistration().ContinueWith(task =>
            {
                _log.Fatal("Online Registration failed completely", task.Exception);
                _mediator.NotifyColleagues("ShowFatalErrorView");
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private async Task StartRegistration()
        {
            // The please-wait view is posted before any remote call starts.
            _mediator.NotifyColleagues("ShowPleaseWaitView");
             // The merged user is kept in _user so that Success can pass the same instance on with
             // "RefreshUserInstance".
             _user = CreateUserIfNecessary(_user);
            var registrationStatus = await _registrationManager.RegisterProgramOnline(_appInformation, _cultureInfo, _cancellationToken, _user);
            if (registrationStatus == RegistrationStatus.Registered)
            {
                _mediator.NotifyColleagues("ShowSuccessView");
            }
            else
            {
                // Any status other than Registered leads to sending an activation link for the
                // same user.
                SendActivationLinkResponse sendActiVationLinkResponse = await _registrationManager.SendActivationLink(_user, _appInformation, _cultureInfo, _cancellationToken);
                switch (sendActiVationLinkResponse.ActivationLinkStatus)
                {
                    // InvalidInformation goes to the soft-error view with the response. The
                    // access-token, rate-limit and server errors go to the fatal view, and
                    // unlisted values go there with no response attached.
                    case ActivationLinkStatus.InvalidInformation:
                        SoftError(sendActiVationLinkResponse);
                        break;
                    case ActivationLinkStatus.InvalidAccessToken:
                        FatalError(sendActiVationLinkResponse);
                        break;
                    case ActivationLinkStatus.TooManyRequests:
                        FatalError(sendActiVationLinkResponse);
                        break;
                    case ActivationLinkStatus.ServerError:
                        FatalError(sendActiVationLinkResponse);
                        break;
                    case ActivationLinkStatus.Created:
                        Success(sendActiVationLinkResponse);
                        break;
                    default:
                        FatalError(null);
                        break;
                }
            }
        }

        private void Success(SendActivationLinkResponse response)
        {
            // The order matters: the user is shared first so the waiting page can show its email
            // and poll with it, then that page is shown, then polling starts.
            _mediator.NotifyColleagues("RefreshUserInstance", _user);
            _mediator.NotifyColleagues("ShowWaitingForActivation");
            _mediator.NotifyColleagues("StartPollingForActivation");
        }

        private void SoftError(SendActivationLinkResponse response)
        {
            _mediator.NotifyColleagues("ShowSoftErrorView", response); 
        }

        private void FatalError(SendActivationLinkResponse response)
        {
            _mediator.NotifyColleagues("ShowFatalErrorView", response);            
        }

        private User CreateUserIfNecessary(User user)
        {
            // A new User is built from the form only when none was loaded; otherwise the loaded
            // user is updated in place.
            var tempUser = user ?? new User()
            {
                Email = this.Email,
                FirstName = this.FirstName,
                LastName = this.LastName
            };
            // After this step the email always equals the form's Email: a blank or different value
            // is overwritten, and an equal one already matches. The names are always overwritten.
            if (String.IsNullOrWhiteSpace(tempUser.Email) || !String.Equals(Email, tempUser.Email))
            {
                tempUser.Email = this.Email;
            }
            tempUser.FirstName = this.FirstName;
            tempUser.LastName = this.LastName;
            return tempUser;
        }

        /// <summary>
        /// Clears any previous error for the calling property, then adds one translated message if
        /// the provider rejects the value. ErrorsChanged is raised on both paths so bindings
        /// refresh. Throws when no member name is available.
        /// </summary>
        private bool ValidateEmail(string value, [CallerMemberName] String propertyName = null)
        {
            if (String.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException();
            }
            if (PropErrors.ContainsKey(propertyName))
                PropErrors.Remove(propertyName);
            if (!_emailValidationProvider.IsEmailValid(value))
            {
                PropErrors.Add(propertyName, new List<string>() { _language.GetTranslation("AbRegistration", "AbRegistration.ErrorEmail") });
                InvokeErrorsChanged(propertyName);
                return false;
            }
            InvokeErrorsChanged(propertyName);
            return true;
        }

        private bool ValidateTerms(bool value, [CallerMemberName] String propertyName = null)
        {
            if (String.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException();
            }
            if (PropErrors.ContainsKey(propertyName))
                PropErrors.Remove(propertyName);
            if (!value)
            {
                PropErrors.Add(propertyName, new List<string>() { _language.GetTranslation("AbRegistration", "AbRegistration.ErrorTerms") });
                InvokeErrorsChanged(propertyName);
                return false;
            }
            InvokeErrorsChanged(propertyName);
            return true;
        }
    }
}
