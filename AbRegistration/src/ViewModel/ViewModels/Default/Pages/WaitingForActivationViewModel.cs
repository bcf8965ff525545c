/*
 * Waits for an emailed activation. It listens on the mediator for "RefreshUserInstance", which
 * stores the User and refreshes UserEmail, and for "StartPollingForActivation" and
 * "StopPollingForActivation". Polling asks the remote service every 3 seconds whether the user's
 * email is in the newsletter, until the answer is no longer NotInNewsletter or the token is
 * cancelled. Cancellation leads to the online registration view, an Ok answer to the success view,
 * and the other answers and any exception to the soft-error view. A user must be refreshed before
 * polling starts, because the loop reads _user.Email.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Models;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using AbRegistration.Model.Interfaces;
using AbRegistration.Model.Models;
using AbRegistration.Model.Registration.Remote.Enums;
using AbRegistration.Model.Registration.Remote.Interfaces;
using AbRegistration.Model.Registration.Remote.Models;
using AbRegistration.ViewModel.Enums;
using AbRegistration.ViewModel.Interfaces.Pages;
using AbRegistration.ViewModel.Mediator.Interfaces;

namespace AbRegistration.ViewModel.ViewModels.Default.Pages
{
    public class WaitingForActivationViewModel : BaseViewModel, IWaitingForActivationViewModel
    {
        private IAbLog _log;
        private IMediator _mediator;
        private IRegistrationManager _registrationManager;
        private AppInformation _appInformation;
        private CultureInfo _cultureInfo;
        private CancellationToken _cancellationToken;
        private CancellationTokenSource _cancellationTokenSource;
        private User _user;
        /// <summary>
        /// Set by Change; each reason is routed to the same view after cancellation.
        /// </summary>
        private ActivationCancelledReason _activationCancelledReason;
        private IRemoteRegistrationService _remoteRegistrationService;
        /// <summary>
        /// Milliseconds to wait after each check (3000 ms = 3 s), passed to Task.Delay.
        /// </summary>
        private const int POLLING_INTERVALL = 3000;
        

        public String UserEmail
        {
            get
            {
                // Returns an empty string while no user is set; the setter ignores writes until
                // one exists.
                if (_user == null)
                {
                    return string.Empty;
                }

                return _user.Email;
            }
            set
            {
                if (_user != null)
                {
                    _user.Email = value;
                    InvokePropertyChanged(nameof(UserEmail));
                }
            }
        }


        public ICommand ChangeCommand { get; set; }
        public ICommand ResendCommand { get; set; }


        public WaitingForActivationViewModel(IAbLog log, IMediator mediator, IRegistrationManager registrationManager, IRemoteRegistrationService remoteRegistrationService, AppInformation appInformation, CultureInfo cultureInfo)
        {
            _log = log;
            _mediator = mediator;
            _registrationManager = registrationManager;
            _appInformation = appInformation;
            _cultureInfo = cultureInfo;
            _activationCancelledReason = ActivationCancelledReason.None;
            _remoteRegistrationService = remoteRegistrationService;
            // Registration happens in the constructor, so this instance must exist before these
            // tokens are posted, or they reach no listener.
            _mediator.Register("RefreshUserInstance", RefreshUserInstance);
            _mediator.Register("StartPollingForActivation", StartPollingHandler);
            _mediator.Register("StopPollingForActivation", StopPollingHandler);
            ChangeCommand = new RelayCommand(Change);
            ResendCommand = new RelayCommand(Resend);
        }

        private void RefreshUserInstance(Object obj)
        {
            _user = obj as User;
            if (_user != null)
            {
                InvokePropertyChanged(nameof(UserEmail));
            }
        }

        private void StopPollingHandler(object obj)
        {
            StopPolling(null);
        }

        private void StartPollingHandler(object obj)
        {
            // Fire-and-forget: only faults that escape StartPolling are logged.
            StartPolling().ContinueWith(result => { _log?.Error(result.Exception); },
                TaskContinuationOptions.OnlyOnFaulted);
        }

        private void StopPolling(object obj)
        {
            // The null check covers a stop that arrives before any polling has created a source.
            _cancellationTokenSource?.Cancel();
        }


        private async Task StartPolling()
        {
            // Each start creates a new source, so Change and StopPolling cancel only the latest
            // loop. The token field is also what Resend passes on.
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;
            IsUserInNewsletterResponse newsletterResponse;
            do
            {
                try
                {
                    newsletterResponse = await _remoteRegistrationService.IsUserInNewsletter(_user.Email, _appInformation,
                        _cultureInfo, _cancellationToken);
                    try
                    {
                        // Cancellation during the delay is caught here so that the loop condition
                        // ends polling and control reaches the cancellation branch instead of the
                        // outer catch.
                        await Task.Delay(POLLING_INTERVALL, _cancellationToken);
                    }
                    catch (TaskCanceledException e)
                    {
                        _log.Info("Task got cancelled by user.", e);
                    }
                }
                catch (Exception e)
                {
                    // Any other failure, including cancellation raised inside IsUserInNewsletter,
                    // ends polling with the soft-error view and skips the routing below.
                    _log.Error("Error while checking RegistrationStatus", e);
                    _mediator.NotifyColleagues("ShowSoftErrorView");
                    return;
                }
            } while (newsletterResponse.UserInNewsletterStatus == UserInNewsletterStatus.NotInNewsletter && !_cancellationToken.IsCancellationRequested);

            // The loop ends when the answer differs from NotInNewsletter or cancellation was
            // requested. Cancellation is checked first, so a cancel wins even if the last answer
            // was Ok.
            if (_cancellationTokenSource.IsCancellationRequested)
            {
                switch (_activationCancelledReason)
                {
                    case ActivationCancelledReason.None:
                        _mediator.NotifyColleagues("ShowOnlineRegistrationView");
                        break;
                    case ActivationCancelledReason.ChangeEmailAddress:
                        _mediator.NotifyColleagues("ShowOnlineRegistrationView");
                        break;
                    case ActivationCancelledReason.ResendEmail:
                        _mediator.NotifyColleagues("ShowOnlineRegistrationView");
                        break;
                    case ActivationCancelledReason.Error:
                        _mediator.NotifyColleagues("ShowOnlineRegistrationView");
                        break;
                    default:
                        _mediator.NotifyColleagues("ShowOnlineRegistrationView");
                        break;
                }
            }
            else
            {
                // Only Ok leads to success. Each listed failure status posts the soft-error view,
                // and a status not listed posts nothing.
                switch (newsletterResponse.UserInNewsletterStatus)
                {
                    case UserInNewsletterStatus.InvalidInformation:
                        _mediator.NotifyColleagues("ShowSoftErrorView");
                        break;
                    case UserInNewsletterStatus.InvalidAccessToken:
                        _mediator.NotifyColleagues("ShowSoftErrorView");
                        break;
                    case UserInNewsletterStatus.EmailBlacklisted:
                        _mediator.NotifyColleagues("ShowSoftErrorView");
                        break;
                    case UserInNewsletterStatus.NotInNewsletter:
                        _mediator.NotifyColleagues("ShowSoftErrorView");
                        break;
                    case UserInNewsletterStatus.TooManyRequests:
                        _mediator.NotifyColleagues("ShowSoftErrorView");
                        break;
                    case UserInNewsletterStatus.ServerError:
                        _mediator.NotifyColleagues("ShowSoftErrorView");
                        break;
                    case UserInNewsletterStatus.Ok:
                        _mediator.NotifyColleagues("ShowSuccessView");
                        break;
                }
            }
        }


        public void Change(object obj)
        {
            _activationCancelledReason = ActivationCancelledReason.ChangeEmailAddress;
            // Cancels the running loop, which then shows the online registration view.
            _cancellationTokenSource.Cancel();
        }


        public void Resend(object obj)
        {
            // The returned task is not awaited or observed, and it receives the current polling
            // token.
            _registrationManager.SendActivationLink(_user, _appInformation, _cultureInfo, _cancellationToken);
        }
    }
}
