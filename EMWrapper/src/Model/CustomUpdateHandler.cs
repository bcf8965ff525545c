/*
 * Handles an update notice from the API. Prepare copies the program name and the url and version
 * fields of the event's JSON data into fields. Validate accepts only an absolute http or https
 * url, and ExecuteInternal asks the user on the GUI thread whether to open that url.
 * ShowUpdateAvailable is public and static, so it can also be called directly with any name, url
 * and optional version.
 */
using AbApi.Models;
using AbCommons.Helper;
using AbLog.Commons.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;

namespace EMWrapper.Model
{
    public class CustomUpdateHandler : AbApiEventHandler
    {
        #region Variables

        private string _url;
        private string _version;
        private string _programName;
        private IAbLog _logger;

        #endregion

        public CustomUpdateHandler(IAbLog logger)
        {
            _logger = logger;
        }

        public override void Prepare()
        {
            var json = Data.Data;
            _programName = Data.AppName;
            // A missing key gives null here, and a null url then fails Validate.
            _url = (string)json["url"];
            _version = (string)json["version"];
        }

        public override bool Validate()
        {
            return Uri.TryCreate(_url, UriKind.Absolute, out Uri uriResult) && 
                (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        public override void ExecuteInternal()
        {
            ShowUpdateAvailable(_programName, _url, _version, _logger);
        }

        public static void ShowUpdateAvailable(string programName, string url, string version = null, IAbLog logger = null)
        {
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                if (Application.Current == null) {
                    return;
                }
                string downloadNewVersionText;

                string title = Application.Current.TryFindResource("Wrapper.DefaultDownloadUpdateManuallyHandler.Title") as string;
                // With program name PhotoBoost and a found title Update, the caption becomes
                // "PhotoBoost - Update"; a missing title stays null and stops the dialog below.
                title = string.IsNullOrWhiteSpace(title) ? null : programName + " - " + title;
                if (string.IsNullOrWhiteSpace(version)) {
                    downloadNewVersionText = Application.Current.TryFindResource("Wrapper.DefaultDownloadUpdateManuallyHandler.Text") as string;
                }
                else {
                    downloadNewVersionText = Application.Current.TryFindResource("Wrapper.DefaultDownloadUpdateManuallyHandler.TextWithVersion") as string;
                    if (!string.IsNullOrWhiteSpace(downloadNewVersionText)) {
                        // The found text is used as a format string with the version as its only
                        // argument.
                        downloadNewVersionText = string.Format(downloadNewVersionText, version);
                    }
                }

                // No dialog is shown unless both texts were found, and in that case the url is not
                // opened.
                if (string.IsNullOrWhiteSpace(title) || string.IsNullOrWhiteSpace(downloadNewVersionText)) {
                    logger?.Error("Error showing ManualUpdateAvailable message box. Could not find translations.");
                    return;
                }

                var result = MessageBox.Show(downloadNewVersionText, title, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (result == MessageBoxResult.Yes) {
                    InternetHelper.OpenUrl(url);
                }
            });
        }
    }
}
