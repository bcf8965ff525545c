using System;
using System.Windows;
using AbApi.Models;
using AbCommons.Helper;

namespace AbDefault.Model.AbApi
{
    /// <summary>
    /// Handles a download-update event: reads the update's URL and version, accepts only absolute
    /// http or https URLs, and asks the user whether to open the download page. EMWrapper's
    /// CustomUpdateHandler does the same with its own texts (keys "Wrapper.…").
    /// </summary>
    public class DefaultDownloadUpdateManuallyHandler : AbApiEventHandler
    {
        private string _url;
        private string _version;
        private string _programName;

        public override void Prepare()
        {
            _programName = Data.AppName;
            _url = (string)Data.Data["url"];
            _version = (string)Data.Data["version"];
        }

        public override bool Validate()
        {
            return Uri.TryCreate(_url, UriKind.Absolute, out Uri uriResult) &&
                (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        public override void ExecuteInternal()
        {
            string programName = _programName, url = _url, version = _version;
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                if (Application.Current == null) {
                    return;
                }
                string title = Application.Current.TryFindResource("AbDefault.DefaultDownloadUpdateManuallyHandler.Title") as string;
                string text = string.IsNullOrWhiteSpace(version)
                    ? Application.Current.TryFindResource("AbDefault.DefaultDownloadUpdateManuallyHandler.Text") as string
                    : Application.Current.TryFindResource("AbDefault.DefaultDownloadUpdateManuallyHandler.TextWithVersion") as string;
                // Nothing is shown without the texts, as in CustomUpdateHandler.
                if (string.IsNullOrWhiteSpace(title) || string.IsNullOrWhiteSpace(text)) {
                    return;
                }
                if (!string.IsNullOrWhiteSpace(version)) {
                    text = string.Format(text, version);
                }
                if (MessageBox.Show(text, programName + " - " + title, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes) {
                    InternetHelper.OpenUrl(url);
                }
            });
        }
    }
}
