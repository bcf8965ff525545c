/*
 * Shows a modal form that collects first name, last name and e-mail plus a newsletter choice. It
 * sends them as query parameters to a registration URL read from the registry, and returns a
 * serial key through SERIAL. The constructors pick the header and message from the registry's
 * registration type, and Window_Loaded refills the fields from earlier saved entries. Apply, or
 * Return in the e-mail box, runs applyCheckEmailKey, which validates the address, builds the
 * request URL, downloads the reply and maps it to a message box and a DialogResult. Message boxes
 * are parented either to the WPF owner or, when helper is set, to a native window handle.
 */
using Ralbevel.ApplicationUtils;
using Ralbevel.InternetUtils;
using Ralbevel.Localization;
using Ralbevel.ThemeUtils;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Ralbevel.ApplicationAssembly
{
    public partial class EMRegistrationEmailDialog : Window
    {
        // Methods
        public EMRegistrationEmailDialog(IntPtr owner, string message, bool bForceMessage = false) : this(null, message, bForceMessage)
        {
            // The chained constructor has already run with a null WPF owner. The native handle is
            // set through the interop helper, and a non-null helper is what later switches every
            // message box to the handle-based EMMessageDialog constructor.
            this.helper = new WindowInteropHelper(this);
            this.helper.Owner = owner;
        }

        /// <summary>
        /// Builds the dialog for a WPF owner and chooses header and body text. With a registration
        /// URL, the registry type selects the wording; without one, the caller's message is shown,
        /// and bForceMessage can let that message win anyway.
        /// </summary>
        public EMRegistrationEmailDialog(Window owner, string message, bool bForceMessage = false)
        {
            this.InitializeComponent();
            this.ucHeader.gridHeader.MouseLeftButtonDown += this.gridHeader_MouseLeftButtonDown;
            this.ucHeader.btnMinimize.Click += this.btnMinimize_Click;
            this.ucHeader.btnClose.Click += this.btnClose_Click;
            this.Resources.MergeThemeFromApplication();
            base.Owner = owner;
            this.MessageBoxImage.Visibility = Visibility.Visible;
            this.MessageBoxImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SyreFen;component/GarneRen/Images/btn_letter_blue.png"));
            // The URL is looked up with both the LocalMachine and CurrentUser roots passed; it
            // stays unchanged in the field, and each submission works on a copy.
            this.sRegisterEmailForFreeSerialKey = AppHelper.Instance.GetRegistryString("", "RegisterEmailForFreeSerialURL", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
            string registryString = AppHelper.Instance.GetRegistryString("", "RegisterEmailForFreeSerialType", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
            // The registered-demo header is the default; only the FREE_FULL type replaces it
            // below.
            this.ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_C0_REGISTRATION_EMAIL_GET_REGISTERED_DEMO");
            if ((this.sRegisterEmailForFreeSerialKey != null) && (this.sRegisterEmailForFreeSerialKey.Length > 0))
            {
                // If a URL exists but the type is missing or neither REGISTERED_DEMO nor
                // FREE_FULL, txtContent is left without text.
                if ((registryString != null) && (registryString == "REGISTERED_DEMO"))
                {
                    this.txtContent.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_REGISTRATION_EMAIL_GET_REGISTERED_DEMO");
                }
                else if ((registryString != null) && (registryString == "FREE_FULL"))
                {
                    this.ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_C0_REGISTRATION_EMAIL_GET_FREE_FULLVERSION");
                    this.txtContent.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_REGISTRATION_EMAIL_GET_FREE_FULLVERSION");
                }
            }
            else
            {
                this.txtContent.Text = message;
            }
            // The forced message applies only when it is longer than 10 characters and does not
            // start with an apostrophe. For example, a 12-character message overrides the registry
            // wording, while a 9-character one does not.
            if (bForceMessage && ((message.Length > 10) && !message.StartsWith("'")))
            {
                this.txtContent.Text = message;
            }
        }

        /// <summary>
        /// Runs on Apply or Return. Every path that reaches the download ends by setting
        /// DialogResult, which closes the dialog. An invalid address or no connection only shows a
        /// message and leaves the form open for another try.
        /// </summary>
        private void applyCheckEmailKey()
        {
            // The wait cursor is global, so each branch resets it to null before any message box
            // appears.
            Mouse.OverrideCursor = Cursors.Wait;
            if (NetworkStatus.IsConnectedToInternet)
            {
                // A local copy, so use_abo rewriting and appended parameters never touch the
                // field, and a retry starts again from the registry URL.
                string sRegisterEmailForFreeSerialKey = this.sRegisterEmailForFreeSerialKey;
                // Empty text is rejected before the regex. The pattern is anchored at both ends,
                // so the whole text must be one address, matched case-insensitively.
                if ((((this.txtEmail.Text == null) || (this.txtEmail.Text.Length == 0)) || !Regex.IsMatch(this.txtEmail.Text, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase)))
                {
                    Mouse.OverrideCursor = null;
                    if (this.helper == null)
                    {
                        new EMMessageDialog(this.Owner, TranslationManager.Instance.Translate("IDS_DLG_T0_REGISTRATION_EMAIL_INVALID").ToString(), SyreFenAssembly.EMMessageDialogButtons.ButtonOk, SyreFenAssembly.EMMessageBoxImage.Error).ShowDialog();
                    }
                    else
                    {
                        new EMMessageDialog(this.helper.Handle, TranslationManager.Instance.Translate("IDS_DLG_T0_REGISTRATION_EMAIL_INVALID").ToString(), SyreFenAssembly.EMMessageDialogButtons.ButtonOk, SyreFenAssembly.EMMessageBoxImage.Error).ShowDialog();
                    }
                }
                else
                {
                    // str2 is the last name and str3 the first name; the same pairing is used when
                    // they are saved to the registry.
                    string str2 = this.txtLastname.Text;
                    string str3 = this.txtFirstname.Text;
                    string str4 = this.txtEmail.Text;
                    bool flag = this.chkNewsletter.IsChecked.GetValueOrDefault();
                    string extension = "";
                    // Blank or whitespace-only names are left out entirely; the e-mail is always
                    // sent because it passed validation.
                    if (!str3.IsNullOrWhiteSpace())
                    {
                        extension = extension + "&firstname=" + str3;
                    }
                    if (!str2.IsNullOrWhiteSpace())
                    {
                        extension = extension + "&lastname=" + str2;
                    }

                    extension = extension + "&email=" + str4;
                    if (TranslationManager.Instance.CurrentLanguage != null)
                    {
                        // Hyphens become underscores, e.g. en-US becomes en_US; no lang parameter
                        // is added when no language is current.
                        string name = TranslationManager.Instance.CurrentLanguage.Name;
                        name = name.Replace("-", "_");
                        extension = extension + "&lang=" + name;
                    }
                    // A use_abo flag already in the registry URL is rewritten in place to match
                    // the newsletter box, so the query never carries two values; only when the URL
                    // has none is one appended.
                    if (sRegisterEmailForFreeSerialKey.Contains("use_abo=1"))
                    {
                        if (!flag)
                        {
                            sRegisterEmailForFreeSerialKey = sRegisterEmailForFreeSerialKey.Replace("use_abo=1", "use_abo=0");
                        }
                    }
                    else if (sRegisterEmailForFreeSerialKey.Contains("use_abo=0"))
                    {
                        if (flag)
                        {
                            sRegisterEmailForFreeSerialKey = sRegisterEmailForFreeSerialKey.Replace("use_abo=0", "use_abo=1");
                        }
                    }
                    else
                    {
                        extension = extension + "&use_abo=" + (flag ? "1" : "0");
                    }
                    sRegisterEmailForFreeSerialKey = sRegisterEmailForFreeSerialKey + extension;
                    string str5 = "";
                    try
                    {
                        WebClient client = new WebClient();
                        // Caching is disabled both by the client policy and by header, so each
                        // request asks the server for a fresh reply.
                        client.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                        client.Headers.Add("Cache-Control", "no-cache");
                        client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
                        // The whole reply body is read as one string and compared as is, without
                        // trimming, so the server's exact text decides the branch.
                        str5 = new StreamReader(client.OpenRead(sRegisterEmailForFreeSerialKey)).ReadToEnd();
                    }
                    catch (Exception exception)
                    {
                        // Any failure while opening or reading is logged as critical and turned
                        // into "0", so it is handled exactly like that reply from the server.
                        AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Critical, 0, exception.Message);
                        str5 = "0";
                    }
                    Mouse.OverrideCursor = null;
                    // Reply mapping: "0" shows an error and returns false. "1" saves the entries,
                    // shows a sent message and returns false, since no key came back. Anything
                    // over 5 characters is taken as the serial and returns true. Any other reply
                    // of at most 5 characters, including an empty one, closes with false and no
                    // message.
                    if (str5 == "0")
                    {
                        if (this.helper == null)
                        {
                            new EMMessageDialog(this.Owner, TranslationManager.Instance.Translate("IDS_DLG_T0_REGISTRATION_EMAIL_ERROR").ToString(), SyreFenAssembly.EMMessageDialogButtons.ButtonOk, SyreFenAssembly.EMMessageBoxImage.Error).ShowDialog();
                        }
                        else
                        {
                            new EMMessageDialog(this.helper.Handle, TranslationManager.Instance.Translate("IDS_DLG_T0_REGISTRATION_EMAIL_ERROR").ToString(), SyreFenAssembly.EMMessageDialogButtons.ButtonOk, SyreFenAssembly.EMMessageBoxImage.Error).ShowDialog();
                        }
                        base.DialogResult = false;
                    }
                    else if (str5 == "1")
                    {
                        // Entries are stored only after a successful reply, so Window_Loaded can
                        // prefill the next opening.
                        AppHelper.Instance.SetRegistryString("", "EmailRegistration_Email", str4);
                        AppHelper.Instance.SetRegistryString("", "EmailRegistration_Name", str2);
                        AppHelper.Instance.SetRegistryString("", "EmailRegistration_Firstname", str3);
                        if (this.helper == null)
                        {
                            new EMMessageDialog(this.Owner, TranslationManager.Instance.Translate("IDS_DLG_T0_REGISTRATION_EMAIL_SEND").ToString(), SyreFenAssembly.EMMessageDialogButtons.ButtonOk, SyreFenAssembly.EMMessageBoxImage.Information).ShowDialog();
                        }
                        else
                        {
                            new EMMessageDialog(this.helper.Handle, TranslationManager.Instance.Translate("IDS_DLG_T0_REGISTRATION_EMAIL_SEND").ToString(), SyreFenAssembly.EMMessageDialogButtons.ButtonOk, SyreFenAssembly.EMMessageBoxImage.Information).ShowDialog();
                        }
                        base.DialogResult = false;
                    }
                    else if (str5.Length > 5)
                    {
                        AppHelper.Instance.SetRegistryString("", "EmailRegistration_Email", str4);
                        AppHelper.Instance.SetRegistryString("", "EmailRegistration_Name", str2);
                        AppHelper.Instance.SetRegistryString("", "EmailRegistration_Firstname", str3);
                        // The reply text itself becomes SERIAL, which the caller reads once
                        // ShowDialog returns true.
                        this.SERIAL = str5;
                        base.DialogResult = true;
                    }
                    else
                    {
                        base.DialogResult = false;
                    }
                }
            }
            else
            {
                // With no connection, only a message is shown and the dialog stays open.
                Mouse.OverrideCursor = null;
                if (this.helper == null)
                {
                    new EMMessageDialog(this.Owner, TranslationManager.Instance.Translate("IDS_DLG_T0_NO_INTERNET").ToString(), SyreFenAssembly.EMMessageDialogButtons.ButtonOk, SyreFenAssembly.EMMessageBoxImage.Error).ShowDialog();
                }
                else
                {
                    new EMMessageDialog(this.helper.Handle, TranslationManager.Instance.Translate("IDS_DLG_T0_NO_INTERNET").ToString(), SyreFenAssembly.EMMessageDialogButtons.ButtonOk, SyreFenAssembly.EMMessageBoxImage.Error).ShowDialog();
                }
            }
        }

        // Events Handlers
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            this.applyCheckEmailKey();
        }

        /// <summary>
        /// Cancel returns false, leaving SERIAL unset.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
        }

        /// <summary>
        /// Also minimizes the owning window when there is one; with a native owner, Owner is null
        /// and only this window minimizes.
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            base.WindowState = WindowState.Minimized;
            if (base.Owner != null)
            {
                base.Owner.WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// DragMove needs the left button held, which is why it hangs off MouseLeftButtonDown; it
        /// lets the borderless window be moved without a title bar.
        /// </summary>
        private void gridHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.DragMove();
        }

        private void txtEmail_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return submits only when the newsletter box is visible and ticked; otherwise the
                // key does nothing here and Apply must be used.
                if (this.chkNewsletter.IsVisible && this.chkNewsletter.IsChecked.GetValueOrDefault())
                {
                    this.applyCheckEmailKey();
                }
            }
        }

        /// <summary>
        /// Return moves focus down the form, from first name to last name to e-mail, with the caret
        /// at the start.
        /// </summary>
        private void txtFirstname_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.txtLastname.Focus();
                this.txtLastname.Select(0, 0);
            }
        }

        private void txtLastname_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.txtEmail.Focus();
                this.txtEmail.Select(0, 0);
            }
        }

        /// <summary>
        /// Prefills from the last successful registration. Names are restored only when a saved
        /// e-mail exists, and an empty saved name keeps whatever the field already holds.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string registryString = AppHelper.Instance.GetRegistryString("", "EmailRegistration_Email", null, null);
            if ((registryString != null) && (registryString.Length > 0))
            {
                this.txtEmail.Text = registryString;
                string str2 = AppHelper.Instance.GetRegistryString("", "EmailRegistration_Name", null, null);
                string str3 = AppHelper.Instance.GetRegistryString("", "EmailRegistration_Firstname", null, null);
                this.txtLastname.Text = ((str2 != null) && (str2.Length > 0)) ? str2 : this.txtLastname.Text;
                this.txtFirstname.Text = ((str3 != null) && (str3.Length > 0)) ? str3 : this.txtFirstname.Text;
            }
        }

        // Fields
        public string SERIAL;
        /// <summary>
        /// Null when the WPF-owner constructor is used; set only by the IntPtr constructor and
        /// tested before every message box.
        /// </summary>
        private WindowInteropHelper helper;
        private string sRegisterEmailForFreeSerialKey;
    }
}
