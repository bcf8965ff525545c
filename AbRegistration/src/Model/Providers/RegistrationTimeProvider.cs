using System;

namespace AbRegistration.Model.Providers
{
    /// <summary>
    /// The source of "now" that the registration store and the trial calculation share.
    /// </summary>
    public class RegistrationTimeProvider
    {
        /// <summary>
        /// Gets the current time in UTC, so a change of time zone does not move the trial.
        /// </summary>
        public DateTime GetCurrentTime()
        {
            return DateTime.UtcNow;
        }
    }
}
