/*
 * Page view model with one command. Done posts "CloseOnlineRegistrationWindow" through the
 * mediator with RegistrationStatus.Registered as the argument, and whichever listener holds that
 * token acts on it.
 */
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbRegistration.Model.Registration.Enums;
using AbRegistration.ViewModel.Interfaces.Pages;
using AbRegistration.ViewModel.Mediator.Interfaces;

namespace AbRegistration.ViewModel.ViewModels.Default.Pages
{
    public class SuccessViewModel : BaseViewModel, ISuccessViewModel
    {
        private IMediator _mediator;

        #region Commands

        public ICommand DoneCommand { get; set; }

        #endregion

        public SuccessViewModel(IMediator mediator)
        {
            _mediator = mediator;
            DoneCommand = new RelayCommand(Done);
        }

        private void Done(object obj)
        {
            _mediator.NotifyColleagues("CloseOnlineRegistrationWindow", RegistrationStatus.Registered);
        }
    }
}
