using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using AbApi.Helper;
using AbApi.Interfaces;
using AbApi.Models;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using AbDefault.Model.AbApi;
using AbRegistration.Model.Models;
using AbRegistration.Model.Providers;
using AbRegistration.Model.Registration.Local;
using EMWrapper.Model;
using UpdateServer;
using Xunit;

namespace PhotoBoost.Tests
{
    /// <summary>
    /// The trial gate's registration and settings, and the update check, as EMWrapper.Wrapper joins
    /// them. Files go to a company folder of its own under the local app data, removed afterwards.
    /// </summary>
    [Collection("AbApiEndpoint")]
    public class TrialAndUpdateTests : IDisposable
    {
        private const string DownloadUrl = "https://example.com/download";

        private readonly string _company = "PhotoBoostTests-" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            string folder = ApplicationPathHelper.GetCompanyLocalAppDataPath(_company);
            if (Directory.Exists(folder)) {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The app information Wrapper.GenerateAppInformation makes for a limited PhotoBoost.
        /// </summary>
        private AppInformation PhotoBoost(double version = 2.0)
        {
            var information = new AppInformation
            {
                CompanyName = _company, Version = version, AppId = 122, AppName = "PhotoBoost", Title = "PhotoBoost",
                Price = 10, PromoTag = "PHB-W", Purpose = Purpose.OnlineOffline
            };
            information.Features.Expires = true;
            return information;
        }

        [Fact]
        public void FirstStartOfAVersionStoresItsRecord()
        {
            AppInformation app = PhotoBoost();
            var service = new LocalRegistrationService(new LocalRegistrationEndpoint(ApplicationPathHelper.GetCompanyLocalAppDataPath(_company)), new RegistrationTimeProvider());
            Assert.Null(service.GetProgramRegistration(app.AppId, app.Version));

            service.AddProgramRegistration(new ProgramRegistration(app) { IsActivated = true });

            ProgramRegistration stored = service.GetProgramRegistration(app.AppId, app.Version);
            Assert.NotNull(stored);
            // The record is per version: the next version has none yet.
            Assert.Null(service.GetProgramRegistration(app.AppId, 2.1));
        }

        [Theory]
        [InlineData(1, 30)]                 // first day
        [InlineData(29 * 24 + 23, 1)]       // last day
        [InlineData(30 * 24, 0)]            // over
        public void DaysLeftAreTheTrialLessTheWholeDaysSinceTheRecord(int hoursSinceRecord, int daysLeft)
        {
            var registration = new ProgramRegistration(PhotoBoost()) { RegistrationDate = DateTime.UtcNow.AddHours(-hoursSinceRecord) };

            Assert.Equal(daysLeft, new TrialCalculationProvider(new RegistrationTimeProvider()).GetDaysUntilProgramExpires(registration, 30));
        }

        [Fact]
        public void ExpiredFlagSurvivesAReload()
        {
            // The setter saves, as ShowTrialScreen relies on after the over screen.
            new AppSettings(PhotoBoost()) { IsExpired = true };

            var reloaded = new AppSettings(PhotoBoost());
            reloaded.Load();

            Assert.True(reloaded.IsExpired);
        }

        [Fact]
        public void RequestSettingsHoldTheProductInfoParameters()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try {
                var parameters = AbApiDefault.DefaultRequestSettings(PhotoBoost(2.5), "de-DE");

                Assert.Equal("productInfo", parameters["method"]);
                Assert.Equal("PhotoBoost", parameters["appName"]);
                Assert.Equal("122", parameters["appId"]);
                Assert.Equal("2.5", parameters["appVersion"]);
                Assert.Equal("True", parameters["feat_exp"]);
                Assert.Equal("False", parameters["feat_reg"]);
                Assert.Equal("OnlineOffline", parameters["purpose"]);
                Assert.Equal("PHB-W", parameters["promoTag"]);
                Assert.Equal("de-DE", parameters["lang"]);
                Assert.Equal("0", parameters["installtimespan"]);
                Assert.False(string.IsNullOrEmpty(parameters["os"]));
                Assert.Contains(parameters["bit"], new[] { "32", "64" });
                Assert.Null(parameters["build"]);
            }
            finally {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData(null, 2.0, 122, "de-DE", "appInformation")]
        [InlineData("PhotoBoost", 0.0, 122, "de-DE", "appInformation")]
        [InlineData("PhotoBoost", 2.0, 0, "de-DE", "appInformation")]
        [InlineData("PhotoBoost", 2.0, 122, " ", "selectedLanguage")]
        public void RequestSettingsRefuseMissingValues(string appName, double version, int appId, string language, string parameter)
        {
            AppInformation app = PhotoBoost(version);
            app.AppName = appName;
            app.AppId = appId;

            var e = Assert.Throws<ArgumentNullException>(() => AbApiDefault.DefaultRequestSettings(app, language));
            Assert.Equal(parameter, e.ParamName);
        }

        [Theory]
        [InlineData("2.1", true)]
        [InlineData("2", false)]
        public void UpdateCheckHandsANewerVersionToTheUpdateHandler(string newestVersion, bool newer)
        {
            using (ProductInfoServer server = ProductInfoServer.StartOnFreePort(newestVersion, DownloadUrl)) {
                string oldEndpoint = Environment.GetEnvironmentVariable(AbApiCall.EndpointEnvironmentVariable);
                Environment.SetEnvironmentVariable(AbApiCall.EndpointEnvironmentVariable, server.Endpoint);
                try {
                    // As Wrapper.CheckForUpdate builds the call.
                    var handler = new RecordingUpdateHandler();
                    AbApiCall call = AbApiDefault.GetDefaultAbApiCall(PhotoBoost(2.0), "de-DE");
                    call.ResponseExecution = new AbApiResponseExecution(new Dictionary<ApiEventHandler, IAbApiEventHandler>
                    {
                        { ApiEventHandler.NewUpdateFound, handler },
                        { ApiEventHandler.DownloadUpdate, new DefaultDownloadUpdateManuallyHandler() }
                    });
                    var finished = new ManualResetEventSlim();
                    call.ResponseExecution.ApiCallFinished += (sender, finishedCall) => finished.Set();

                    call.Call();

                    Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
                    Assert.Equal("", call.Problems);
                    Assert.Equal(1, server.RequestCount);
                    Assert.Equal(newer, handler.Prepared);
                    if (newer) {
                        Assert.Equal(DownloadUrl, handler.Url);
                        Assert.Equal(newestVersion, handler.Version);
                        Assert.Equal("PhotoBoost", handler.AppName);
                        Assert.True(handler.Valid);
                        Assert.True(handler.Executed);
                    }
                }
                finally {
                    Environment.SetEnvironmentVariable(AbApiCall.EndpointEnvironmentVariable, oldEndpoint);
                }
            }
        }

        /// <summary>
        /// CustomUpdateHandler as it is, except that ExecuteInternal, which shows a WPF message box,
        /// only records that it was reached.
        /// </summary>
        private sealed class RecordingUpdateHandler : CustomUpdateHandler
        {
            public bool Prepared, Valid, Executed;
            public string Url, Version, AppName;

            public RecordingUpdateHandler() : base(null)
            {
            }

            public override void Prepare()
            {
                base.Prepare();
                Prepared = true;
                Url = (string)Data.Data["url"];
                Version = (string)Data.Data["version"];
                AppName = Data.AppName;
            }

            public override bool Validate()
            {
                Valid = base.Validate();
                return Valid;
            }

            public override void ExecuteInternal()
            {
                Executed = true;
            }
        }
    }
}
