using AbRegistration.Helper;
using AbRegistration.Model.Models;
using AbRegistration.Model.Providers;

namespace AbRegistration.Model.Registration.Local
{
    /// <summary>
    /// Looks up and stores the local registration of a program version.
    /// </summary>
    public class LocalRegistrationService
    {
        private readonly LocalRegistrationEndpoint _endpoint;
        private readonly RegistrationTimeProvider _timeProvider;

        public LocalRegistrationService(LocalRegistrationEndpoint endpoint, RegistrationTimeProvider timeProvider)
        {
            Guard.ThrowIfNull(endpoint, nameof(endpoint));
            Guard.ThrowIfNull(timeProvider, nameof(timeProvider));
            _endpoint = endpoint;
            _timeProvider = timeProvider;
        }

        /// <summary>
        /// Gets the registration of the given app and version; null if none was stored.
        /// </summary>
        public ProgramRegistration GetProgramRegistration(int appId, double version)
        {
            return _endpoint.Read(appId, version);
        }

        /// <summary>
        /// Stores the registration, dated now: the trial of its version starts here.
        /// </summary>
        public void AddProgramRegistration(ProgramRegistration registration)
        {
            Guard.ThrowIfNull(registration, nameof(registration));
            registration.RegistrationDate = _timeProvider.GetCurrentTime();
            _endpoint.Write(registration);
        }
    }
}
