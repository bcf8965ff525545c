/*
 * Builds the request parameters and the call object used for the product-info API request.
 * GetDefaultAbApiCall first has DefaultRequestSettings validate the app information and language
 * and fill a NameValueCollection. It then wraps that collection, together with the user id and
 * email, in AbApiRequestSettings. Finally it pairs the settings with either the caller's handler
 * map or the map from GetDefaultAbApiEventHandlers inside a new AbApiCall. The two
 * DefaultRequestSettings overloads chain: the four-argument one delegates to the collection
 * builder and adds the user fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using AbApi.Helper;
using AbApi.Interfaces;
using AbApi.Models;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault.Model.AbApi;
using AbLog.Commons.Interfaces;

namespace AbDefault
{
    public class AbApiDefault
    {
        public static AbApiCall GetDefaultAbApiCall(AppInformation appInformation, string selectedLanguage, string userId = null, string userEmail = null, IAbLog logger = null, bool disableUpdateCheck = false, Dictionary<ApiEventHandler, IAbApiEventHandler> apiHandlers = null)
        {
            var abApiRequestSettings = DefaultRequestSettings(appInformation, userId, userEmail, selectedLanguage);

            // A non-null dictionary replaces the defaults completely; nothing is merged, so any
            // event type missing from it has no handler here.
            var handlers = apiHandlers ?? GetDefaultAbApiEventHandlers();
            var result = new AbApiCall(logger, disableUpdateCheck)
            {
                Settings = abApiRequestSettings,
                ResponseExecution = new AbApiResponseExecution(handlers)
            };

            return result;
        }

        public static Dictionary<ApiEventHandler, IAbApiEventHandler> GetDefaultAbApiEventHandlers()
        {
            Dictionary<ApiEventHandler, IAbApiEventHandler> handlers = new Dictionary<ApiEventHandler, IAbApiEventHandler>
            {
                { ApiEventHandler.DownloadUpdateAutomatically, new DefaultDownloadUpdateHandler() },
                { ApiEventHandler.DownloadUpdateManually, new DefaultDownloadUpdateManuallyHandler() },
                { ApiEventHandler.UnknownMessage, new DefaultUnknownEventHandler() },
                { ApiEventHandler.DisplayTextMessage, new DefaultTextMessageHandler() },
                { ApiEventHandler.DebugInformation, new DefaultDebugInfoHandler() }
            };
            return handlers;
        }

        public static AbApiRequestSettings DefaultRequestSettings(AppInformation appInformation, string userId, string userEmail, string selectedLanguage)
        {
            // No install date is passed on this path, so unless the promo tag is "cd" the
            // installtimespan sent is the elapsed whole days between two DateTime.Now readings,
            // i.e. "0".
            return new AbApiRequestSettings(DefaultRequestSettings(appInformation, selectedLanguage), userId, userEmail);
        }

        public static NameValueCollection DefaultRequestSettings(AppInformation appInformation, string selectedLanguage, DateTime? installDate = null)
        {
            // Validation runs before any property access below, so a null appInformation ends as
            // ArgumentNullException rather than NullReferenceException.
            ValidateDefaultRequestSettings(appInformation,selectedLanguage);

            var requestSettings = new NameValueCollection();
            requestSettings.Add("method", "productInfo");
            requestSettings.Add("appName", appInformation.AppName);
            requestSettings.Add("appId", appInformation.AppId.ToString());
            // G17 with the invariant culture always uses a dot separator and round-trips the
            // double, so 2.5 is sent as "2.5" on any machine locale, while 1.1 becomes
            // "1.1000000000000001".
            requestSettings.Add("appVersion", appInformation.Version.ToString("G17", CultureInfo.InvariantCulture));
            // Boolean.ToString yields "True" or "False", so the four feature flags are sent with
            // that capitalisation.
            requestSettings.Add("feat_adv", appInformation.Features.Advertisements.ToString());
            requestSettings.Add("feat_reg", appInformation.Features.LiteRegistration.ToString());
            requestSettings.Add("feat_tip", appInformation.Features.TipScreen.ToString());
            requestSettings.Add("feat_exp", appInformation.Features.Expires.ToString());
            if (appInformation.Purpose.HasValue)
            {
                if (!string.IsNullOrEmpty(appInformation.Purpose.Value.ToString()))
                    requestSettings.Add("purpose", appInformation.Purpose.ToString());
            }
            requestSettings.Add("year", appInformation.Year.ToString());

            if (!string.IsNullOrEmpty(appInformation.BuildNumber))
                requestSettings.Add("build", appInformation.BuildNumber);

            if (!string.IsNullOrEmpty(appInformation.PromoTag))
            {
                requestSettings.Add("promoTag", appInformation.PromoTag);
            }

            if (!string.IsNullOrEmpty(selectedLanguage))
            {
                requestSettings.Add("lang", selectedLanguage);
            }

            // The tag is compared case-insensitively, so "CD" and "cd" both send the fixed value
            // "100" instead of a computed day count.
            if (appInformation.PromoTag != null && appInformation.PromoTag.ToLowerInvariant() == "cd")
            {
                requestSettings.Add("installtimespan", "100");
            }
            else
            {
                installDate = installDate ?? DateTime.Now;
                var timeSpan = DateTime.Now - installDate.Value;
                // The "%d" custom format writes only the whole-day part, e.g. a span of 3 days 5
                // hours is sent as "3"; a future installDate would give a negative span.
                requestSettings.Add("installtimespan", timeSpan.ToString("%d"));
            }



            requestSettings.Add("os", WindowsVersionHelper.VersionString);
            requestSettings.Add("bit", WindowsVersionHelper.is64bit() ? "64" : "32");
            return requestSettings;
        }

        private static void ValidateDefaultRequestSettings(AppInformation appInformation, string selectedLanguage)
        {
            // Version must be non-zero and AppId positive; all three failures throw the same
            // ArgumentNullException, even when the value is present but invalid.
            if (string.IsNullOrWhiteSpace(appInformation?.AppName) || appInformation.Version == 0 || appInformation.AppId <= 0)
            {
                throw new ArgumentNullException(nameof(appInformation), "No appname, appId or version provided");
            }

            if (string.IsNullOrWhiteSpace(selectedLanguage))
            {
                throw new ArgumentNullException(nameof(selectedLanguage), "No current language provided");
            }
        }
    }
}
