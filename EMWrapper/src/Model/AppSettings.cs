/*
 * Keeps one saved flag, IsExpired, in a JSON file whose path comes from the application
 * information. Load reads that file if it exists and assigns the value through the property, whose
 * setter writes the file again through Save. Both methods take the same lock, which works because
 * a C# lock can be re-entered by the thread that already holds it.
 */
using System.IO;
using AbCommons.Helper;
using AbCommons.Models;

namespace EMWrapper.Model
{
    /// <summary>
    /// Class for managing settings of the application.
    /// </summary>
    internal class AppSettings
    {
        #region Variables

        private bool _isExpired;
        private readonly object _lock = new object();
        private readonly AppInformation _appInformation;

        #endregion

        #region Properties

        public bool IsExpired
        {
            get => _isExpired;
            set
            {
                _isExpired = value;
                // Setting the value on an instance built with null application information writes
                // no file.
                if (_appInformation != null) {
                    Save();
                }
            }
        }

        #endregion

        #region constructors

        public AppSettings(AppInformation appInformation)
        {
            _appInformation = appInformation;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Saves the settings into a file.
        /// </summary>
        public virtual void Save()
        {
            lock (_lock) {
                SerializationHelper.JsonSerializeToFile(this, GetSettingsPath());
            }
        }

        /// <summary>
        /// Loads the settings.
        /// </summary>
        public void Load()
        {
            lock (_lock) {
                string path = GetSettingsPath();
                // With no file yet, IsExpired keeps its default false and nothing is written.
                if (File.Exists(path)) {
                    AppSettings tmp = SerializationHelper.JsonDeserializeFromFile<AppSettings>(path);
                    IsExpired = tmp.IsExpired;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the settings path.
        /// </summary>
        /// <returns>Returns the path to the settings.</returns>
        private string GetSettingsPath()
        {
            return ApplicationPathHelper.GetApplicationJsonSettingsPath(_appInformation);
        }

        #endregion
    }
}
