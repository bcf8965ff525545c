using System;
using System.Globalization;
using System.IO;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Commons.Enumerations;
using AbLog.Commons.Interfaces;

namespace AbLog
{
    /// <summary>
    /// Writes one log file per application: %LOCALAPPDATA%\&lt;company&gt;\&lt;app name&gt;\Logs\&lt;app name&gt;.log.
    /// Entries below the minimum level are dropped. A failing write never reaches the caller.
    /// </summary>
    public class Log : IAbLog
    {
        private readonly object _lock = new object();
        private readonly AbLogLevel _minimumLevel;
        private readonly string _filePath;

        public Log(AppInformation appInformation, string coreVersion, AbLogLevel minimumLevel)
        {
            _minimumLevel = minimumLevel;
            _filePath = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation), "Logs", appInformation.AppName + ".log");
            Write(AbLogLevel.Fatal, string.Format(CultureInfo.InvariantCulture, "{0} {1} started (Ab {2}, level {3})", appInformation.AppName, appInformation.Version, coreVersion, minimumLevel), true);
        }

        public void Error(string message) => Write(AbLogLevel.Error, message);

        public void Error(Exception exception) => Write(AbLogLevel.Error, exception?.ToString());

        private void Write(AbLogLevel level, string message, bool header = false)
        {
            if (level < _minimumLevel) {
                return;
            }
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}",
                DateTime.Now, header ? "START" : level.ToString().ToUpperInvariant(), message, Environment.NewLine);
            lock (_lock) {
                try {
                    Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                    File.AppendAllText(_filePath, line);
                }
                catch (IOException) {
                }
                catch (UnauthorizedAccessException) {
                }
            }
        }
    }
}
