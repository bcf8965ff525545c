/*
 * Checks whether a newer application version exists and, on request, downloads and launches its
 * installer, with a small news panel alongside. The constructor works out the installed version
 * from install.xml, then the registry, then the entry assembly. On load, a BackgroundWorker
 * fetches update XML from RegSys or RegSys4, unless the caller supplied a version or URL.
 * bgUpdater_Done then parses that XML, compares versions through VersionCheck and
 * ConvertVersionToInt, and decides which buttons show. Update Now downloads through
 * HttpFtpWebClient into a temp file, and UpdateFileCompletedCallback either reports an error and
 * resets the buttons or starts the installer and shuts the application down.
 */
using Ralbevel.ApplicationUtils;
using Ralbevel.Localization;
using Ralbevel.InternetUtils;
using Ralbevel.Registration.RegSys;
using Ralbevel.Registration.RegSys4;
using SyreFen.ViewModels;
using Ralbevel.ThemeUtils;
using SyreFenAssembly;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using WF = System.Windows.Forms;

namespace Ralbevel.ApplicationAssembly
{
    /// <summary>
    /// EMUpdateDialog class
    /// </summary>
    public partial class EMUpdateDialog : Window
    {
        /// <summary>
        /// Set only by the IntPtr constructor; later methods test it for null to pick the owner of
        /// error messages and to choose between a WinForms exit and a WPF shutdown.
        /// </summary>
        private WindowInteropHelper helper;
        private BackgroundWorker bgUpdater;
        /// <summary>
        /// Version on offer. It comes from the caller or, once a server check has succeeded, from
        /// the UpdateInfo XML; bgUpdater_Done clears it before parsing.
        /// </summary>
        private string sVersion;
        private string sUrl;
        private string sChangeLogUrl;
        private string sUpgradeCode;
        /// <summary>
        /// Raw XML from the background check. It stays null when the check was skipped or failed,
        /// and then bgUpdater_Done keeps the caller's values.
        /// </summary>
        private string updateInfoXML;
        /// <summary>
        /// Full path of the installer in the user's temp folder, set in Window_Loaded. It is both
        /// the download target and the file RunUpdate starts.
        /// </summary>
        private string tempUpdatePath;
        /// <summary>
        /// A new client is created on each Update Now click; Window_Closing and the cancel button
        /// use it to abort a running download.
        /// </summary>
        private HttpFtpWebClient wClient;
        /// <summary>
        /// Sampled once in the constructor; when false, both the update query and the news load are
        /// skipped.
        /// </summary>
        private bool isConnected;
        private int demoDays = 2;
        private int trialDays = 5;

        #region EMUpdateDialog Constructors
        /// <summary>
        /// EMUpdateDialog
        /// </summary>
        /// <param name="owner">owner window</param>
        public EMUpdateDialog(IntPtr owner, int demodays, int trialdays, string sVersion = null, string sUrl = null, string sChangeLogUrl = null)
            : this(owner: null, demodays: demodays, trialdays: trialdays, sVersion: null, sUrl: null, sChangeLogUrl: null)
        {
            // Chains to the Window constructor with a null WPF owner and then attaches the native
            // handle as owner through WindowInteropHelper. The version and URL values are assigned
            // here because the chained call received null for them.
            this.helper = new WindowInteropHelper(this);
            this.helper.Owner = owner;
            this.sVersion = sVersion;
            this.sUrl = sUrl;
            this.sChangeLogUrl = sChangeLogUrl;
        }

        /// <summary>
        /// EMUpdateDialog
        /// </summary>
        /// <param name="owner">owner window</param>
        public EMUpdateDialog(Window owner, int demodays, int trialdays, string sVersion = null, string sUrl = null, string sChangeLogUrl = null)
        {
            this.InitializeComponent();
            // The header user control supplies the title bar, so dragging, minimising and closing
            // are wired here in code.
            this.ucHeader.gridHeader.MouseLeftButtonDown += this.gridHeader_MouseLeftButtonDown;
            this.ucHeader.btnMinimize.Click += this.btnMinimize_Click;
            this.ucHeader.btnClose.Click += this.btnClose_Click;
            // merge themes
            ThemeExtensions.MergeThemeFromApplication(this.Resources);
            this.Owner = owner;
            this.sVersion = sVersion;
            this.sUrl = sUrl;
            this.sChangeLogUrl = sChangeLogUrl;
            this.demoDays = demodays;
            this.trialDays = trialdays;
            // initialize main window
            this.ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_UPDATE_CHECK");
            string version = null;
            //First try using install.xml file to get the application current version
            string installXmlFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "install.xml");
            // Any failure falls to the catch, and the next source is tried. That covers a missing
            // file, bad XML, or an absent node, where SelectSingleNode returns null and .Value
            // throws.
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(installXmlFile);
                version = xmldoc.DocumentElement.SelectSingleNode("/InstallData/SetupVersion/@Value").Value;
            }
            catch
            {
                version = null;
            }
            if (string.IsNullOrEmpty(version))
            {
                //Use registry version information
                version = AppHelper.Instance.GetRegistryString("", "InstallVersion", null, new Microsoft.Win32.RegistryKey[] { Microsoft.Win32.Registry.LocalMachine, Microsoft.Win32.Registry.CurrentUser });
            }
            if (string.IsNullOrEmpty(version))
            {
                //Use assembly version information
                version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
            // Shown to the user, and later read back by bgUpdater_Done as the fallback installed
            // version.
            this.txtProductVersion.Text = version;
            // Connectivity is read once here and is not refreshed when the window loads.
            this.isConnected = NetworkStatus.IsConnectedToInternet;
        }
        #endregion

        #region Window & Title Bar Events
        /// <summary>
        /// Window_Loaded
        /// </summary>
        /// <param name="sender">window</param>
        /// <param name="e">event informations</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnMessage.Visibility = Visibility.Collapsed;
            this.gridMessages.Visibility = Visibility.Collapsed;
            // The temp file name comes from ProductTitle, so every download for a product goes to
            // the same fixed path and replaces the previous file.
            string updateFileName = AppHelper.Instance.ProductTitle + " Update.exe";
            this.tempUpdatePath = Path.Combine(Path.GetTempPath(), updateFileName);
            // The worker is created here rather than in the constructor, which is why
            // Window_Closing and the cancel handler check it for null.
            this.bgUpdater = new BackgroundWorker();
            this.bgUpdater.DoWork += bgUpdater_DoWork;
            this.bgUpdater.RunWorkerCompleted += bgUpdater_RunWorkerCompleted;
            // Both buttons start hidden; bgUpdater_Done decides whether to show them.
            this.btnUpdateNow.Visibility = Visibility.Hidden;
            this.btnShowChangeLog.Visibility = Visibility.Hidden;
            // The server is queried only when online and when the caller passed neither a version
            // nor a URL. Otherwise bgUpdater_Done runs at once on the caller's values; with no
            // values at all, it shows the latest-version text.
            if (isConnected && this.sVersion.IsNullOrWhiteSpace() && this.sUrl.IsNullOrWhiteSpace())
            {
                this.bgUpdater.RunWorkerAsync();
            }
            else
            {
                this.bgUpdater_Done();
            }
            // News
            try
            {
                // News is fetched synchronously on the UI thread, and only when the shared view
                // model shows its messages panel. Any exception from it is only traced.
                if (isConnected && SyreFenViewModel.Instance.MessagesVisibility == Visibility.Visible)
                {
                    LoadNews();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("Couldn't get the news: {0}", ex.Message), "Ralbevel.ApplicationAssembly.EMRegistrationDialog");
            }
        }

        /// <summary>
        /// Window_Closing
        /// </summary>
        /// <param name="sender">window</param>
        /// <param name="e">event informations</param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // bgUpdater is never given WorkerSupportsCancellation in this class, so a busy worker
            // takes the Dispose branch here rather than CancelAsync.
            if (bgUpdater != null && bgUpdater.IsBusy)
            {
                if (this.bgUpdater.WorkerSupportsCancellation)
                {
                    this.bgUpdater.CancelAsync();

                }
                else
                {
                    this.bgUpdater.Dispose();
                }
            }
            // Cancelling raises DownloadFileCompleted with Cancelled set, and
            // UpdateFileCompletedCallback returns early on that, so the installer is not started.
            if (this.wClient != null && this.wClient.IsBusy)
            {
                this.wClient.CancelAsync();
            }
        }

        /// <summary>
        /// gridHeader_MouseLeftButtonDown
        /// </summary>
        /// <param name="sender">window</param>
        /// <param name="e">event informations</param>
        private void gridHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove(); // allow the use to drag this window
        }

        /// <summary>
        /// btnMinimize_Click
        /// </summary>
        /// <param name="sender">window</param>
        /// <param name="e">event informations</param>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // The WPF owner is minimised too, if there is one; a native owner set through helper
            // is left as it is.
            this.WindowState = System.Windows.WindowState.Minimized;
            if (this.Owner != null)
            {
                this.Owner.WindowState = System.Windows.WindowState.Minimized;
            }
        }

        /// <summary>
        /// btnClose_Click
        /// </summary>
        /// <param name="sender">window</param>
        /// <param name="e">event informations</param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        /// <summary>
        /// Runs on a worker thread. The returned XML string reaches bgUpdater_RunWorkerCompleted
        /// through e.Result, and any exception arrives there as e.Error.
        /// </summary>
        private void bgUpdater_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = RegSysModel.IsVersion4 ? RegSys4.Instance.GetUpdateInfoXML() : RegSys.Instance.GetUpdateInfoXML();
        }

        private void bgUpdater_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Without the licence engine the check fails and no newer version is offered.
            if (e.Error == null)
            {
                // On error, updateInfoXML keeps its previous value, so bgUpdater_Done works from
                // whatever values it already has.
                this.updateInfoXML = e.Result as string;
            }
            this.bgUpdater_Done();
        }

        /// <summary>
        /// Runs on the UI thread, either directly from Window_Loaded or from RunWorkerCompleted. It
        /// is where the update status text and the update buttons are set.
        /// </summary>
        private void bgUpdater_Done()
        {
            if (updateInfoXML != null)
            {
                // With server XML present, the caller's values are cleared first. A missing
                // UpdateInfo element or a parse error therefore leaves them null, and no update is
                // offered.
                this.sVersion = null;
                this.sUrl = null;
                this.sChangeLogUrl = null;
                this.sUpgradeCode = null;
                try
                {
                    XElement docNode = XElement.Parse(updateInfoXML);
                    // XPathSelectElement looks for UpdateInfo as a child of the root element, so
                    // the expected shape is a root holding UpdateInfo with Version, Url,
                    // ChangeLogUrl and UpgradeCode children. Any missing child becomes an empty
                    // string.
                    XElement updateInfo = docNode.XPathSelectElement("UpdateInfo");
                    if (updateInfo != null)
                    {
                        this.sVersion = updateInfo.Element("Version") != null ? updateInfo.Element("Version").Value : "";
                        this.sUrl = (updateInfo.Element("Url") != null) ? updateInfo.Element("Url").Value : "";
                        this.sChangeLogUrl = (updateInfo.Element("ChangeLogUrl") != null) ? updateInfo.Element("ChangeLogUrl").Value : "";
                        this.sUpgradeCode = (updateInfo.Element("UpgradeCode") != null) ? updateInfo.Element("UpgradeCode").Value : "";
                    }
                }
                catch
                {
                }
            }
            // check for version update
            bool isLatestVersion = false;
            string version = null;
            //First try using install.xml file to get the application current version
            string installXmlFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "install.xml");
            // Same install.xml lookup as in the constructor; if it yields nothing, the
            // constructor's result is taken from txtProductVersion.
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(installXmlFile);
                version = xmldoc.DocumentElement.SelectSingleNode("/InstallData/SetupVersion/@Value").Value;
            }
            catch
            {
                version = null;
            }
            if (string.IsNullOrEmpty(version))
            {
                // Registry or assembly version, as the constructor found it
                version = this.txtProductVersion.Text;
            }
            // isLatestVersion becomes true only when the server version is strictly newer than the
            // installed one, and only when both strings are non-empty.
            if (!string.IsNullOrEmpty(sVersion) && !string.IsNullOrEmpty(version))
            {
                isLatestVersion = this.VersionCheck(version, sVersion);
            }
            // check for url update; the installer is downloaded and run only over https
            if (!string.IsNullOrEmpty(this.sUrl) && this.sUrl.StartsWith("https://") && isLatestVersion)
            {
                this.txtUpdateStatus.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_UPDATE_AVAILABLE");
                this.btnUpdateNow.Visibility = Visibility.Visible;
                this.btnShowChangeLog.Visibility = Visibility.Visible;
                if (!string.IsNullOrEmpty(this.sVersion))
                {
                    this.txtAvailableVersion.Text = this.sVersion;
                }
            }
            else
            {
                this.txtUpdateStatus.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_UPDATE_IS_LATEST");
                this.btnUpdateNow.Visibility = Visibility.Hidden;
                this.btnShowChangeLog.Visibility = Visibility.Hidden;
                // With no update on offer, the available-version field mirrors the installed
                // version.
                this.txtAvailableVersion.Text = this.txtProductVersion.Text;
            }
            // Change-log visibility is decided last and on its own. A valid ChangeLogUrl shows the
            // button even when no update is offered, and an invalid one hides it even when an
            // update is offered.
            if (!this.sChangeLogUrl.IsNullOrWhiteSpace() && this.sChangeLogUrl.IsValidUrl())
            {
                this.btnShowChangeLog.Visibility = Visibility.Visible;
            }
            else
            {
                this.btnShowChangeLog.Visibility = Visibility.Collapsed;
            }
        }

        private bool VersionCheck(string currentversion, string serverversion)
        {
            bool value = false;

            if (currentversion == null || serverversion == null)
            {
                return false;
            }

            int iCurrentServerMajorVersion = 0;
            int iCurrentServerMinorVersion = 0;
            int iCurrentServerYearVersion = 0;
            int iCurrentServerDateVersion = 0;

            this.ConvertVersionToInt(currentversion, out iCurrentServerMajorVersion, out iCurrentServerMinorVersion, out iCurrentServerYearVersion, out iCurrentServerDateVersion);

            int iLatestServerMajorVersion = 0;
            int iLatestServerMinorVersion = 0;
            int iLatestServerYearVersion = 0;
            int iLatestServerDateVersion = 0;

            this.ConvertVersionToInt(serverversion, out iLatestServerMajorVersion, out iLatestServerMinorVersion, out iLatestServerYearVersion, out iLatestServerDateVersion);

            if(iCurrentServerMajorVersion < iLatestServerMajorVersion ||
                ( (iCurrentServerMajorVersion == iLatestServerMajorVersion) && (iCurrentServerMinorVersion < iLatestServerMinorVersion)) ||
                ( (iCurrentServerMajorVersion == iLatestServerMajorVersion) && (iCurrentServerMinorVersion == iLatestServerMinorVersion) && (iCurrentServerYearVersion < iLatestServerYearVersion)) ||
               ((iCurrentServerMajorVersion == iLatestServerMajorVersion) && (iCurrentServerMinorVersion == iLatestServerMinorVersion) && (iCurrentServerYearVersion == iLatestServerYearVersion) && (iCurrentServerDateVersion < iLatestServerDateVersion))
              )
            {
                value = true;
            }
            return value;
        }

        /// <summary>
        /// Splits on '.' or ',' and builds each part digit by digit, re-parsing the accumulated
        /// string after every digit. Parsing stops at the first other character, and any parts
        /// after the fourth are dropped. Examples: "1.12.3-beta" gives 1, 12, 3, 0 and "2,5" gives
        /// 2, 5, 0, 0. For "1..2" the empty second part stays 0 and the 2 lands in the third slot.
        /// </summary>
        private void ConvertVersionToInt(string sVersion, out int iMajorVersion, out int iMinorVersion, out int iYearVersion, out int iDateVersion)
        {
            iMajorVersion = 0;
            iMinorVersion = 0;
            iYearVersion = 0;
            iDateVersion = 0;

            // Part counter starting at 1. Once it passes 4, no branch matches, so later digits are
            // read and ignored.
            int VersionPart = 1;
            int count = 0;
            string sVersionPart = null;

            for (int i = 0; i < sVersion.Length; ++i)
            {
                // a letter or dash (e.g. 2.1-beta) ends the numeric version
                if (!char.IsDigit(sVersion[i]) && sVersion[i] != ',' && sVersion[i] != '.')
                    break;
                if (sVersion[i] != ',' && sVersion[i] != '.')
                {
                    ++count;

                    if (VersionPart == 1)
                    {
                        sVersionPart += sVersion[i].ToString();
                        iMajorVersion = Convert.ToInt32(sVersionPart, 10);
                    }
                    if (VersionPart == 2)
                    {
                        sVersionPart += sVersion[i].ToString();
                        iMinorVersion = Convert.ToInt32(sVersionPart, 10);
                    }
                    if (VersionPart == 3)
                    {
                        sVersionPart += sVersion[i].ToString();
                        iYearVersion = Convert.ToInt32(sVersionPart, 10);
                    }
                    if (VersionPart == 4)
                    {
                        sVersionPart += sVersion[i].ToString();
                        iDateVersion = Convert.ToInt32(sVersionPart, 10);
                    }
                }
                else
                {
                    // A separator moves on to the next part and clears the accumulator, so the
                    // next digit starts a fresh number.
                    ++VersionPart;
                    count = 0;
                    sVersionPart = null;
                }
            }
        }

        /// <summary>
        /// Starts the downloaded installer and returns whether it launched. A start failure is
        /// passed to UpdateFileCompletedCallback as an error, which restores the Update Now button.
        /// The false return keeps the application running.
        /// </summary>
        private bool RunUpdate()
        {
            Process pUpdater = new Process();
            pUpdater.StartInfo.FileName = this.tempUpdatePath;
            try
            {
                pUpdater.Start();
            }
            catch (Exception ex)
            {
                // shown as a failed download: error message, and the dialog stays open
                this.UpdateFileCompletedCallback(this, new AsyncCompletedEventArgs(ex, false, null));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Switches the dialog into download mode, then starts an asynchronous download of sUrl
        /// into tempUpdatePath. Progress and completion come back through the two handlers attached
        /// below.
        /// </summary>
        private void btnUpdateNow_Click(object sender, RoutedEventArgs e)
        {
            this.progressUpdate.Value = 0.0;
            this.gridProgress.Visibility = Visibility.Visible;
            this.btnUpdateNow.Visibility = Visibility.Hidden;
            this.btnCancelUpdate.Visibility = Visibility.Visible;
            Uri url = null;
            try
            {
                // new Uri throws on a null or malformed sUrl. The catch then shows the error under
                // the native owner if helper exists, or else under the WPF owner, and returns
                // before any download starts.
                url = new Uri(this.sUrl);
                this.wClient = new HttpFtpWebClient();
            }
            catch
            {
                if (this.helper == null)
                {
                    EMMessageDialog msgBox = new EMMessageDialog(this.Owner, TranslationManager.Instance.Translate("IDS_MSG_T0_UPDATE_ERROR").ToString(), EMMessageDialogButtons.ButtonOk, EMMessageBoxImage.Error);
                    msgBox.ShowDialog();
                }
                else
                {
                    EMMessageDialog msgBox = new EMMessageDialog(helper.Owner, TranslationManager.Instance.Translate("IDS_MSG_T0_UPDATE_ERROR").ToString(), EMMessageDialogButtons.ButtonOk, EMMessageBoxImage.Error);
                    msgBox.ShowDialog();
                }
                return;
            }

            // Handlers are attached to the new client before the download starts, so no progress
            // or completion event is missed.
            this.wClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(UpdateProgressCallback);
            this.wClient.DownloadFileCompleted += new AsyncCompletedEventHandler(UpdateFileCompletedCallback);
            try
            {
                this.wClient.DownloadFileAsync(url, this.tempUpdatePath);
            }
            catch
            {
                if (this.helper == null)
                {
                    EMMessageDialog msgBox = new EMMessageDialog(this.Owner, TranslationManager.Instance.Translate("IDS_MSG_T0_UPDATE_ERROR").ToString(), EMMessageDialogButtons.ButtonOk, EMMessageBoxImage.Error);
                    msgBox.ShowDialog();
                }
                else
                {
                    EMMessageDialog msgBox = new EMMessageDialog(helper.Owner, TranslationManager.Instance.Translate("IDS_MSG_T0_UPDATE_ERROR").ToString(), EMMessageDialogButtons.ButtonOk, EMMessageBoxImage.Error);
                    msgBox.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Restores the ready-state buttons first, then stops the download; the cancelled
        /// completion event then returns early in UpdateFileCompletedCallback.
        /// </summary>
        private void btnCancelUpdate_Click(object sender, RoutedEventArgs e)
        {
            this.gridProgress.Visibility = Visibility.Hidden;
            this.btnUpdateNow.Visibility = Visibility.Visible;
            this.btnCancelUpdate.Visibility = Visibility.Hidden;
            if (bgUpdater != null && bgUpdater.IsBusy)
            {
                if (this.bgUpdater.WorkerSupportsCancellation)
                {
                    this.bgUpdater.CancelAsync();

                }
                else
                {
                    this.bgUpdater.Dispose();
                }
            }
            if (this.wClient != null && this.wClient.IsBusy)
            {
                this.wClient.CancelAsync();
            }
        }

        private void btnShowChangeLog_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.sChangeLogUrl))
            {
                // Process.Start with a URL hands it to the shell, which normally opens the default
                // browser.
                Process.Start(this.sChangeLogUrl);
            }
        }

        private void btnCloseUpdate_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void UpdateProgressCallback(object sender, DownloadProgressChangedEventArgs e)
        {
            // I am getting call back on non-ui thread
            // Do the dispatcher ui thread hop
            if (this.CheckAccess())
            {
                // Its ui thread now. Update progress
                this.progressUpdate.Minimum = 0;
                // Maximum is reset on every callback from the reported total, so the bar runs in
                // bytes rather than percent.
                this.progressUpdate.Maximum = e.TotalBytesToReceive;
                this.progressUpdate.Value = e.BytesReceived; // Update the progress bar
            }
            else
            {
                // Post the same method to Dispatcher with same priority.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DownloadProgressChangedEventHandler(UpdateProgressCallback), sender, e);
            }
        }

        /// <summary>
        /// Single end point of a download. A cancelled download does nothing; an error shows a
        /// message and returns the dialog to the ready state. Success starts the installer and then
        /// shuts the application down.
        /// </summary>
        private void UpdateFileCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                return;
            }
            if (e.Error != null)
            {
                // The two branches differ only in the message owner: the native handle when the
                // dialog was built from an IntPtr, otherwise the WPF owner.
                if (this.helper == null)
                {
                    EMMessageDialog msgBox = new EMMessageDialog(this.Owner, TranslationManager.Instance.Translate("IDS_MSG_T0_UPDATE_ERROR").ToString(), EMMessageDialogButtons.ButtonOk, EMMessageBoxImage.Error);
                    msgBox.ShowDialog();
                    this.gridProgress.Visibility = Visibility.Hidden;
                    this.btnUpdateNow.Visibility = Visibility.Visible;
                    this.btnCancelUpdate.Visibility = Visibility.Hidden;
                    if (bgUpdater != null && bgUpdater.IsBusy)
                    {
                        if (this.bgUpdater.WorkerSupportsCancellation)
                        {
                            this.bgUpdater.CancelAsync();

                        }
                        else
                        {
                            this.bgUpdater.Dispose();
                        }
                    }
                    if (this.wClient != null && this.wClient.IsBusy)
                    {
                        this.wClient.CancelAsync();
                    }
                }
                else
                {
                    EMMessageDialog msgBox = new EMMessageDialog(helper.Owner, TranslationManager.Instance.Translate("IDS_MSG_T0_UPDATE_ERROR").ToString(), EMMessageDialogButtons.ButtonOk, EMMessageBoxImage.Error);
                    msgBox.ShowDialog();
                    this.gridProgress.Visibility = Visibility.Hidden;
                    this.btnUpdateNow.Visibility = Visibility.Visible;
                    this.btnCancelUpdate.Visibility = Visibility.Hidden;
                    if (bgUpdater != null && bgUpdater.IsBusy)
                    {
                        if (this.bgUpdater.WorkerSupportsCancellation)
                        {
                            this.bgUpdater.CancelAsync();

                        }
                        else
                        {
                            this.bgUpdater.Dispose();
                        }
                    }
                    if (this.wClient != null && this.wClient.IsBusy)
                    {
                        this.wClient.CancelAsync();
                    }
                }
                return;
            }
            if (!this.RunUpdate())
            {
                return;
            }
            // helper is set only by the IntPtr constructor. In that case the application exits
            // through WinForms; otherwise the WPF Application shuts down.
            if (this.helper != null)
            {
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                Application.Current.Shutdown();
            }
            this.Close();
        }

        /// <summary>
        /// Loads some relevant content for the designer newsticker.
        /// </summary>
        private void LoadNews()
        {
            // The panels are shown before the request and hidden again when the response is null
            // or contains E_FAIL.
            this.btnMessage.Visibility = Visibility.Visible;
            this.gridMessages.Visibility = Visibility.Visible;
            // A synchronous server call on the UI thread; any exception propagates to
            // Window_Loaded, which traces it.
            string response = RegSysModel.IsVersion4 ? RegSys4.Instance.GetNewsXML() : RegSys.Instance.GetNewsXML();
            // do nothing when we got an error from server
            if (!response.IsNullOrWhiteSpace() && response.Contains("E_FAIL"))
            {
                this.btnMessage.Visibility = Visibility.Collapsed;
                this.gridMessages.Visibility = Visibility.Collapsed;
            }
            // parse information's
            if (response != null)
            {
                XmlTextReader xmlr = null;
                xmlr = new XmlTextReader(new StringReader(response));
                // External resources referenced by the news XML are not resolved.
                xmlr.XmlResolver = null;
                int iIndex1 = 0;
                string sNewsText = null;
                string sNewsUrl = null;
                // iIndex1 counts the News elements seen so far. After each node is read, the
                // latest TEXT and URL values go to the slot for that count. The first three News
                // entries thus fill txtNews1 to txtNews3 and btnNews1 to btnNews3, and later
                // entries are ignored.
                while (xmlr.Read())
                {
                    if (xmlr.NodeType == XmlNodeType.Element && xmlr.Name == "News")
                    {
                        iIndex1 = iIndex1 + 1;
                    }
                    if (xmlr.NodeType == XmlNodeType.Element && xmlr.Name == "TEXT")
                    {
                        sNewsText = xmlr.ReadElementContentAsString();
                    }
                    // Checked in the same pass as TEXT, so a URL element directly after TEXT is
                    // still caught. ReadElementContentAsString leaves the reader on the following
                    // node.
                    if (xmlr.NodeType == XmlNodeType.Element && xmlr.Name == "URL")
                    {
                        sNewsUrl = xmlr.ReadElementContentAsString();
                    }

                    // news 1 save
                    if (iIndex1 == 1)
                    {
                        this.txtNews1.Text = sNewsText;
                        this.btnNews1.Tag = sNewsUrl;
                    }
                    // news 2 save
                    else if (iIndex1 == 2)
                    {
                        this.txtNews2.Text = sNewsText;
                        this.btnNews2.Tag = sNewsUrl;
                    }
                    // news 3 save
                    else if (iIndex1 == 3)
                    {
                        this.txtNews3.Text = sNewsText;
                        this.btnNews3.Tag = sNewsUrl;
                    }
                }
                xmlr.Close();
            }
            else
            {
                this.btnMessage.Visibility = Visibility.Collapsed;
                this.gridMessages.Visibility = Visibility.Collapsed;
            }
        }

        private void btnNews1_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the URL stored by LoadNews; a news item without one does nothing when
            // clicked.
            if(string.IsNullOrEmpty((string)this.btnNews1.Tag))
            {
                return;
            }
            Process.Start((string)this.btnNews1.Tag);
        }

        private void btnNews2_Click(object sender, RoutedEventArgs e)
        {
            if(string.IsNullOrEmpty((string)this.btnNews2.Tag))
            {
                return;
            }
            Process.Start((string)this.btnNews2.Tag);
        }

        private void btnNews3_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty((string)this.btnNews3.Tag))
            {
                return;
            }

            Process.Start((string)this.btnNews3.Tag);
        }
    }

    /// <summary>
    /// WebClient that puts FTP downloads into active mode. GetWebRequest casts the base request to
    /// FtpWebRequest; for any other scheme the cast throws. The catch then asks the base class for
    /// a new request and returns it as an HttpWebRequest.
    /// </summary>
    class HttpFtpWebClient : System.Net.WebClient
    {

        protected override System.Net.WebRequest GetWebRequest(Uri address)
        {
            try
            {
                var webRequest = (System.Net.FtpWebRequest)base.GetWebRequest(address);

                // With UsePassive false, the FTP server connects back to the client for the data
                // channel.
                webRequest.UsePassive = false;
                return webRequest;
            }
            catch
            {
                return (System.Net.HttpWebRequest)base.GetWebRequest(address);
            }

        }
    }
}
