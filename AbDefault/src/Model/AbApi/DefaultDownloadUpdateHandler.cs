using System;
using AbApi.Models;
using AbCommons.Helper;

namespace AbDefault.Model.AbApi
{
    /// <summary>
    /// Handles an automatic download-update event: opens the update's absolute http or https URL
    /// without asking, so the browser downloads it.
    /// </summary>
    public class DefaultDownloadUpdateHandler : AbApiEventHandler
    {
        private string _url;

        public override void Prepare()
        {
            _url = (string)Data.Data["url"];
        }

        public override bool Validate()
        {
            return Uri.TryCreate(_url, UriKind.Absolute, out Uri uriResult) &&
                (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        public override void ExecuteInternal()
        {
            InternetHelper.OpenUrl(_url);
        }
    }
}
