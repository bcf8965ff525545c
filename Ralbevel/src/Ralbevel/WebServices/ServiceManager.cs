/*
 * Keeps one shared instance that stores the demo and trial day limits passed to Init. When a
 * background request finishes with a web or FTP address as its result, that address opens in a
 * modal WebWindow.
 */
namespace Ralbevel.WebServices
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;

    internal class ServiceManager
    {
        public static readonly ServiceManager Instance = new ServiceManager();

        private int maxDemoDays;

        private int maxTrialDays;

        private BackgroundWorker requestBackgroundWorker = new BackgroundWorker();

        private Queue requestQueue = new Queue();

        private ServiceManager()
        {
        }

        /// <summary>
        /// Always returns true, because it only stores the two limits.
        /// </summary>
        public bool Init(int iMaxDemoDays, int iMaxTrialDays)
        {
            this.maxDemoDays = iMaxDemoDays;
            this.maxTrialDays = iMaxTrialDays;

            return true;
        }

        public void CheckForService()
        {
        }

        public void CheckForUpgrade()
        {
        }

        public void CheckForPlugin()
        {
        }

        private void requestBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private void requestBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // An error is only traced; the result of a failed request is not read.
            if (e.Error != null)
            {
                Trace.WriteLine(e.Error.Message);
                return;
            }

            if (e.Result is string url && !string.IsNullOrEmpty(url))
            {
                // This prefix test is case-sensitive, so "https" and "ftps" pass through "http"
                // and "ftp", while "HTTP" fails.
                if (url.StartsWith("http") || url.StartsWith("ftp"))
                {
                    WebWindow webWindow = new WebWindow();

                    // ShowDialog blocks this handler until the notice window closes.
                    webWindow.ShowDialog(url);
                }
                else
                {
                    Trace.WriteLine(string.Format("no valid url found"), "Ralbevel.Common.ServiceManager");
                }
            }
        }
    }
}
