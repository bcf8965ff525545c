using System;
using AbCommons.Models;
using AbRegistration.Helper;

namespace AbRegistration.Model.Models
{
    /// <summary>
    /// The local registration record of one program version: which app and version it belongs to
    /// and when it was made, which is the first start of that version and so the start of its trial.
    /// </summary>
    public class ProgramRegistration
    {
        #region Properties

        public int AppId { get; set; }

        public double Version { get; set; }

        public bool IsActivated { get; set; }

        /// <summary>
        /// UTC time the record was made; LocalRegistrationService.AddProgramRegistration sets it.
        /// </summary>
        public DateTime RegistrationDate { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Used when a stored record is read back.
        /// </summary>
        public ProgramRegistration()
        {
        }

        public ProgramRegistration(AppInformation appInformation)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            AppId = appInformation.AppId;
            Version = appInformation.Version;
        }

        #endregion
    }
}
