using System.Windows;
using AbApi.Models;
using AbCommons.Helper;

namespace AbDefault.Model.AbApi
{
    /// <summary>
    /// Handles a text-message event: shows the event's "text" (with its "title", else the app
    /// name) in a message box.
    /// </summary>
    public class DefaultTextMessageHandler : AbApiEventHandler
    {
        private string _title;
        private string _text;

        public override void Prepare()
        {
            _title = (string)Data.Data["title"] ?? Data.AppName;
            _text = (string)Data.Data["text"];
        }

        public override bool Validate()
        {
            return !string.IsNullOrWhiteSpace(_text);
        }

        public override void ExecuteInternal()
        {
            string title = _title, text = _text;
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                if (Application.Current != null) {
                    MessageBox.Show(text, title, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            });
        }
    }
}
