/*
 * Implements IRegistrationViewModel with fixed values and no side effects, and keeps no state, so
 * its members can be called in any order. SelectedView always reports "OnlineRegistrationView",
 * the close and Show methods do nothing, and Register completes with
 * RegistrationStatus.Registered.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using AbRegistration.Model.Registration.Enums;
using AbRegistration.ViewModel.Interfaces;

namespace AbRegistration.ViewModel.DesignTime
{
    public class DesignTimeRegistrationViewModel : IRegistrationViewModel
    {
        #region Properties

        public String SelectedView
        {
            // Writes through the empty setter are discarded, so the getter keeps returning the
            // same view name.
            get
            {
                return "OnlineRegistrationView";
            }
            set
            {
               
            }
        }

        #endregion

        #region Events

        #pragma warning disable CS0067
        public event EventHandler<RegistrationStatus> CloseRegistrationWindowHandler = (s, e) => { };
        #pragma warning restore CS0067
        #endregion

        public void CloseRegistration()
        {
            
        }

        public Task<RegistrationStatus> GetRegistrationStatus(CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }

        public async Task<RegistrationStatus> Register(CultureInfo cultureInfo)
        {
            // The source is completed before it is awaited, so the await finishes synchronously
            // and Register returns a task that has already completed with Registered.
            var tcs = new TaskCompletionSource<RegistrationStatus>();
            tcs.SetResult(RegistrationStatus.Registered);
            RegistrationStatus result = await tcs.Task;
            return result;
        }

        public void SetViewBasedOnRegistrationStatus(RegistrationStatus status)
        {
            
        }

        public void ShowFatalError(object obj)
        {
         
        }

        public void ShowOnlineRegistrationView(object obj)
        {
            
        }

        public void ShowPleaseWaitView(object obj)
        {
            
        }

        public void ShowSoftError(object obj)
        {
            
        }

        public void ShowSuccessView(object obj)
        {
            
        }

        public void ShowUnlockKeyView(object obj)
        {
            
        }

        public void ShowWaitingForActivation(object obj)
        {
            
        }

        public void ShowWaitingForActivationView(object obj)
        {
            
        }
    }
}
