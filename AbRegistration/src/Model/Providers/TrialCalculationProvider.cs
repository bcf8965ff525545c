using System;
using AbRegistration.Helper;
using AbRegistration.Model.Models;

namespace AbRegistration.Model.Providers
{
    /// <summary>
    /// Counts the days left of a trial from the time its registration record was made.
    /// </summary>
    public class TrialCalculationProvider
    {
        private readonly RegistrationTimeProvider _timeProvider;

        public TrialCalculationProvider(RegistrationTimeProvider timeProvider)
        {
            Guard.ThrowIfNull(timeProvider, nameof(timeProvider));
            _timeProvider = timeProvider;
        }

        /// <summary>
        /// Gets the trial length less the whole days passed since the registration was made.
        /// Zero or less means the trial is over.
        /// </summary>
        /// <param name="registration">The registration of the program version.</param>
        /// <param name="trialDays">Length of the trial in days.</param>
        public int GetDaysUntilProgramExpires(ProgramRegistration registration, int trialDays)
        {
            Guard.ThrowIfNull(registration, nameof(registration));
            TimeSpan sinceRegistration = _timeProvider.GetCurrentTime() - registration.RegistrationDate;
            int wholeDays = (int)Math.Floor(sinceRegistration.TotalDays);
            return trialDays - wholeDays;
        }
    }
}
