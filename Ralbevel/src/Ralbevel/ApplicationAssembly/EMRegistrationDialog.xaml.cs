/*
 * Runs the licence registration window: it reads registry-configured URLs to pick which
 * get-licence and buy buttons appear, checks a five-part licence key against the licence engine
 * and shows the news entries fetched from it. The constructors wire the header and add-on panel
 * buttons and may pre-fill a key; the Loaded handler then sets the registration type before the
 * first refresh, so the URL fields are filled before any button handler uses them. The start
 * panel, the key entry panel and the add-on overview swap visibility, and only one of them takes
 * input at a time. The key boxes, the clipboard button and paste share the same pattern check and
 * split.
 */
namespace Ralbevel.ApplicationAssembly
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Runtime.Versioning;
	using System.Text.RegularExpressions;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Interop;
	using System.Xml.Linq;
	using Ralbevel.ApplicationUtils;
	using Ralbevel.InternetUtils;
	using Ralbevel.Registration.RegSys;
	using Ralbevel.Registration.RegSys4;
	using Ralbevel.ThemeUtils;
	using SyreFen.ViewModels;
	using Localization;
	using Microsoft.Win32;

	/// <summary>
	/// The registration dialog.
	/// </summary>
	public partial class EMRegistrationDialog
	{
		/// <summary>
		/// Set only by the handle-based constructor; when it is non-null, message boxes are
		/// parented to the native owner handle instead of the Owner window.
		/// </summary>
		private System.Windows.Interop.WindowInteropHelper windowOwnerHelper;

		/// <summary>
		/// Chosen by InitRegistrationType from the registry; it decides which get-licence and buy
		/// buttons the start panel shows.
		/// </summary>
		private RegistrationType registerType = RegistrationType.e_NOT_DEFINED;

		/// <summary>
		/// Day counts passed by the caller; the constructor always overwrites these defaults.
		/// </summary>
		private int demoDays = 2;
		private int trialDays = 5;
		private bool isConnected;
		/// <summary>
		/// When false, the header's extra buttons are shown and the close button ends the dialog
		/// with a false result.
		/// </summary>
		private bool closeAble;
		/// <summary>
		/// When true, the add-on overview opens on load and its close button closes the whole
		/// dialog instead of going back.
		/// </summary>
		private bool showInitialLicenseOverview;
		private string sAdditionalMessage;
		/// <summary>
		/// Registry-read targets for the free, trial and buy buttons and the email registration;
		/// null means the entry was not found.
		/// </summary>
		private string sRegisterEmailForFreeSerialTypeKey;
		private string sRegisterEmailForFreeSerialKey;
		private string sRegisterEmailForExistingSerialKey;
		private string sTrialKey;
		private string sBuyKey;
		private string sFreeKey;

		/// <summary>
		/// Constructor used by assemblies showing the licenserename Dialog!!
		/// </summary>
		/// <param name="owner">the main application window</param>
		public EMRegistrationDialog(Window owner, int demodays, int trialdays, string serial = null, bool closeAble = true, bool showInitialLicenseOverview = false, string sAdditionalMessage = "")
		{
			// Header and add-on button events are attached in code after the XAML tree exists,
			// then the application theme is merged so the dialog matches the main window.
			this.InitializeComponent();
			this.ucHeader.gridHeader.MouseLeftButtonDown += this.gridHeader_MouseLeftButtonDown;
			this.ucHeader.btnMinimize.Click += this.btnMinimize_Click;
			this.ucHeader.btnClose.Click += this.btnClose_Click;
			this.ucAddons.btnCloseLicense.Click += this.btnCloseAddons_Click;
			this.Resources.MergeThemeFromApplication();
			this.showInitialLicenseOverview = showInitialLicenseOverview;
			this.sAdditionalMessage = sAdditionalMessage;
			this.closeAble = closeAble;
			this.Owner = owner;
			this.demoDays = demodays;
			this.trialDays = trialdays;

			ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_REGISTRATION_AND_NEWS");
			this.dockKeyInfo.Visibility = Visibility.Collapsed;
			this.isConnected = NetworkStatus.IsConnectedToInternet;

			// A serial such as "ab12cd-..." is matched case-insensitively and upper-cased; one
			// that does not hold a full key leaves the dialog in its normal state, since the early
			// returns only skip the pre-fill.
			if (serial != null && serial.Length > 0)
			{
				string sKey = Regex.Match(serial, "[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}", RegexOptions.IgnoreCase).Value.ToUpper();
				if (string.IsNullOrEmpty(sKey))
				{
					return;
				}

				// A key is five groups of six characters joined by four dashes, 5 × 6 + 4 = 34
				// characters.
				if (sKey.Length != 34)
				{
					return;
				}

				string[] sKeys = sKey.Split(new char[] { '-' });
				if (sKeys.Length != 5)
				{
					return;
				}

				txtKey1.Text = sKeys[0];
				txtKey2.Text = sKeys[1];
				txtKey3.Text = sKeys[2];
				txtKey4.Text = sKeys[3];
				txtKey5.Text = sKeys[4];

				// A given serial opens the key entry panel at once and locks the boxes and the
				// clipboard button, so the user can only check that key.
				this.btnEnterLicenseKey_Click(this.btnEnterLicenseKey, null);
				this.RegisterHeaderText.Text = TranslationManager.Instance.Translate("IDS_DLG_T0_YOUR_LICENSEKEY").ToString();
				this.btnCopyFromClipboard.IsEnabled = false;
				this.txtKey1.IsReadOnly = true;
				this.txtKey2.IsReadOnly = true;
				this.txtKey3.IsReadOnly = true;
				this.txtKey4.IsReadOnly = true;
				this.txtKey5.IsReadOnly = true;
			}
		}

		/// <summary>
		/// Constructor used by unmanaged, potentially multi-windows-hosting applications
		/// (i.e., external application's Dialog-Main-Window)
		/// </summary>
		/// <param name="owner">the externally running 'main' application window</param>
		public EMRegistrationDialog(IntPtr owner, int demodays, int trialdays, string serial = null, bool closeAble = true, bool showInitialLicenseOverview = false, string sAdditionalMessage = "")
			: this((Window)null, demodays, trialdays, serial, closeAble, showInitialLicenseOverview, sAdditionalMessage)
		{
			// The dialog is first built with no WPF owner, then the native handle is set as owner
			// so it stays above the external window.
			this.windowOwnerHelper = new WindowInteropHelper(this);
			this.windowOwnerHelper.Owner = owner;
		}

		/// <summary>
		/// The numeric values are fixed, with -1 meaning no URL or email setting matched.
		/// </summary>
		private enum RegistrationType
		{
			e_NOT_DEFINED = -1,
			e_FREE_VERSION = 0,
			e_FULL_WITH_DEMO = 1,
			e_FULL_WITHOUT_DEMO = 2,
		}

		#region UI Event Handler
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.btnMessage.Visibility = Visibility.Visible;
			this.gridMessages.Visibility = Visibility.Visible;
			// The header's extra button row is shown only for a dialog that may not simply be
			// closed.
			if (!this.closeAble)
			{
				this.ucHeader.stackButtons.Visibility = Visibility.Visible;
			}

			// InitRegistrationType must run first: it fills sFreeKey and the other URLs that the
			// refresh and the free-licence call below rely on.
			InitRegistrationType();
			RefreshRegistrationDialog();
			try
			{
				if (isConnected)
				{
					// try to get the news panel (visible)
					if (SyreFenViewModel.Instance.MessagesVisibility == Visibility.Visible)
					{
						// One News element with TEXT and URL per message, as EMUpdateDialog reads them;
						// the first three fill the news buttons, the others stay hidden.
						XElement[] news = XElement.Parse(RegSysModel.IsVersion4 ? RegSys4.Instance.GetNewsXML() : RegSys.Instance.GetNewsXML()).Descendants("News").Where(n => n.Element("TEXT") != null).ToArray();
						TextBlock[] newsTexts = { this.txtNews1, this.txtNews2, this.txtNews3 };
						Button[] newsButtons = { this.btnNews1, this.btnNews2, this.btnNews3 };
						for (int i = 0; i < newsButtons.Length; i++)
						{
							// Buttons beyond the number of news entries are collapsed and cleared;
							// for example two entries show buttons 1 and 2, hide button 3, and the
							// count reads "(2)".
							newsButtons[i].Visibility = i < news.Length ? Visibility.Visible : Visibility.Collapsed;
							newsTexts[i].Text = i < news.Length ? (string)news[i].Element("TEXT") : null;
							// The URL is kept in Tag, where the news click handlers read it.
							newsButtons[i].Tag = i < news.Length ? (string)news[i].Element("URL") : null;
						}
						this.txtNewsCount.Text = string.Format("{0} ({1})", TranslationManager.Instance.GetString("IDS_DLG_T0_NEWS"), news.Length);
					}
				}
			}
			catch (Exception ex)
			{
				// A failed download or bad XML only loses the news; the dialog stays usable.
				Trace.WriteLine(string.Format("Couldn't get the news: {0}", ex.Message), typeof(EMRegistrationDialog).FullName);
			}

			string sRegisteredEmailForFreeSerial = AppHelper.Instance.GetRegistryString("", "EmailRegistration_Email", null, null);
			// With no stored email registration, the free-licence target is opened straight away
			// on load.
			if (sRegisteredEmailForFreeSerial == null || sRegisteredEmailForFreeSerial.Length == 0)
			{
				btnGetFreeLicense_Click(sender, e);
			}

			if (showInitialLicenseOverview)
			{
				ShowLicenseOverview();
			}

			// Only the first key box gets the paste handler, so a whole key pasted there is spread
			// over all five boxes.
			DataObject.AddPastingHandler(this.txtKey1, new DataObjectPastingEventHandler(this.TextBoxPaste));
		}

		private void TextBoxPaste(object sender, DataObjectPastingEventArgs e)
		{
			// Anything that is not text is left to the default paste.
			if (!Clipboard.GetDataObject().GetDataPresent(System.Windows.DataFormats.Text))
			{
				return;
			}

			string sKey = Regex.Match(e.DataObject.GetData(typeof(string)) as string, "[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}", RegexOptions.IgnoreCase).Value.ToUpper();
			if (string.IsNullOrEmpty(sKey))
			{
				return;
			}

			if (sKey.Length != 34)
			{
				return;
			}

			string[] sKeys = sKey.Split(new char[] { '-' });
			if (sKeys.Length != 5)
			{
				return;
			}

			txtKey1.Text = sKeys[0];
			txtKey2.Text = sKeys[1];
			txtKey3.Text = sKeys[2];
			txtKey4.Text = sKeys[3];
			txtKey5.Text = sKeys[4];
			// Cancelling stops the default paste, which would otherwise put the full 34-character
			// text into the first box; text without a key pastes normally.
			e.CancelCommand();
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void gridHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// DragMove throws when the left button is no longer pressed; the exception is
				// ignored so a stray click does nothing.
				DragMove();
			}
			catch (Exception)
			{
			}
		}

		private void btnMinimize_Click(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Minimized;
			// The owner is minimized too, so a hidden dialog cannot leave the main window on
			// screen waiting.
			if (this.Owner != null)
			{
				this.Owner.WindowState = WindowState.Minimized;
			}
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			// Only a dialog that is not closeAble gets a result here, which ends a dialog shown
			// with ShowDialog.
			if (this.closeAble == false)
			{
				this.DialogResult = false;
			}
		}
		#endregion

		private void InitRegistrationType()
		{
			// Every button except key entry starts hidden; the switch below and
			// RefreshRegistrationDialog decide which ones reappear.
			this.btnEnterLicenseKey.Visibility = Visibility.Visible;

			this.btnStartDemoVersion.Visibility = Visibility.Collapsed;
			this.btnGetDemoLicense.Visibility = Visibility.Collapsed;
			this.btnBuyFullVersion.Visibility = Visibility.Collapsed;
			this.btnGetFreeLicense.Visibility = Visibility.Collapsed;
			this.btnStartFullVersion.Visibility = Visibility.Collapsed;

			this.sFreeKey = AppHelper.Instance.GetRegistryString("", "FreeURL", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
			this.sTrialKey = AppHelper.Instance.GetRegistryString("", "TrialURL", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
			this.sRegisterEmailForFreeSerialKey = AppHelper.Instance.GetRegistryString("", "RegisterEmailForFreeSerialURL", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
			this.sRegisterEmailForFreeSerialTypeKey = AppHelper.Instance.GetRegistryString("", "RegisterEmailForFreeSerialType", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
			// The buy URL comes from its own registry path rather than from AppHelper.
			this.sBuyKey = CheckDigitalRiverBuyNow();
			// These checks run in order and the last one that applies wins: a trial URL overrides
			// a buy URL, which overrides a free URL.
			if (this.sFreeKey != null)
			{
				this.registerType = RegistrationType.e_FREE_VERSION;
			}
			if (this.sBuyKey != null)
			{
				this.registerType = RegistrationType.e_FULL_WITHOUT_DEMO;
			}
			if (this.sTrialKey != null)
			{
				this.registerType = RegistrationType.e_FULL_WITH_DEMO;
			}

			// A non-empty email-registration URL lets its type override the URL-based choice; for
			// example FreeURL and TrialURL both set give e_FULL_WITH_DEMO, but type "FULL" then
			// turns it into e_FULL_WITHOUT_DEMO. Any other type keeps the earlier result.
			if (this.sRegisterEmailForFreeSerialKey != null && this.sRegisterEmailForFreeSerialKey.Length > 0)
			{
				if (this.sRegisterEmailForFreeSerialTypeKey != null && this.sRegisterEmailForFreeSerialTypeKey == "REGISTERED_DEMO")
				{
					this.registerType = RegistrationType.e_FULL_WITH_DEMO;
				}
				else if (this.sRegisterEmailForFreeSerialTypeKey != null && this.sRegisterEmailForFreeSerialTypeKey == "FREE_FULL")
				{
					this.registerType = RegistrationType.e_FREE_VERSION;
				}
				else if (this.sRegisterEmailForFreeSerialTypeKey != null && this.sRegisterEmailForFreeSerialTypeKey == "FULL")
				{
					this.registerType = RegistrationType.e_FULL_WITHOUT_DEMO;
				}
			}

			// e_NOT_DEFINED shows no get or buy button, leaving only key entry.
			switch (this.registerType)
			{
				case RegistrationType.e_FREE_VERSION:
					this.btnGetFreeLicense.Visibility = Visibility.Visible;
					break;

				case RegistrationType.e_FULL_WITHOUT_DEMO:
					this.btnBuyFullVersion.Visibility = Visibility.Visible;
					break;

				case RegistrationType.e_FULL_WITH_DEMO:
					this.btnGetDemoLicense.Visibility = Visibility.Visible;
					this.btnBuyFullVersion.Visibility = Visibility.Visible;
					break;

				default:
					break;
			}
		}

		private string CheckDigitalRiverBuyNow()
		{
			string sTemp = null;

			// The result is the path Software\Digital River\SoftwarePassport\Ralbevel Media
			// GmbH\<ProductTitle>\0. The first hive holding a string BuyURL wins. GetValueKind
			// throws when the value is missing, so that case is logged and the next hive is tried.
			string[] keyRoot = new string[] { "Software", "Digital River", "SoftwarePassport", "Ralbevel Media GmbH" };
			// Path.Combine joins with backslashes on Windows, which is the separator registry
			// subkey paths use.
			string keyPath = Path.Combine(keyRoot);
			keyPath = Path.Combine(keyPath, AppHelper.Instance.ProductTitle, "0");

			foreach (RegistryKey root in new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser })
			{
				try
				{
					using (RegistryKey key = root.OpenSubKey(keyPath))
					{
						if (key != null)
						{
							// A BuyURL of any other kind, such as a DWORD, is skipped and the next
							// hive is tried.
							if (key.GetValueKind("BuyURL") == RegistryValueKind.String)
							{
								sTemp = (string)(key.GetValue("BuyURL"));
								break;
							}
						}
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message, string.Format("{0} {1}", typeof(EMRegistrationDialog).FullName, Path.Combine(keyPath, "BuyURL")));
				}
			}

			// Null when neither hive holds a string BuyURL, which leaves registerType unchanged by
			// the buy check.
			return sTemp;
		}

		private void btnEnterLicenseKey_Click(object sender, RoutedEventArgs e)
		{
			// The start panel is disabled rather than hidden, so it stays visible behind the key
			// entry panel; btnCloseLicense_Click reverses all three changes.
			this.borderLicense.Visibility = Visibility.Visible;
			this.borderStart.IsEnabled = false;
			this.btnMessage.Visibility = Visibility.Collapsed;
		}

		private void btnGetFreeLicense_Click(object sender, RoutedEventArgs e)
		{
			// The free target may be a web address or a local file; a path is launched only when
			// the file exists, while the trial and buy handlers launch a valid path without that
			// check.
			if (this.sFreeKey.IsValidUrl())
			{
				Process.Start(this.sFreeKey);
			}
			else if (this.sFreeKey.IsValidPath() &&
					File.Exists(this.sFreeKey))
			{
				Process.Start(this.sFreeKey);
			}
			else
			{
				Trace.WriteLine(string.Format("FreeKey URL '{0}' is not a valid URL!", this.sFreeKey), typeof(EMRegistrationDialog).FullName);
			}
		}

		private void btnGetDemoLicense_Click(object sender, RoutedEventArgs e)
		{
			if (sTrialKey.IsValidUrl())
			{
				Process.Start(sTrialKey);
			}
			else if (sTrialKey.IsValidPath())
			{
				Process.Start(sTrialKey);
			}
			else
			{
				Trace.WriteLine(string.Format("Trial URL '{0}' is not a valid URL!", this.sTrialKey), typeof(EMRegistrationDialog).FullName);
			}
		}

		private void btnBuyFullVersion_Click(object sender, RoutedEventArgs e)
		{
			if (this.sBuyKey.IsValidUrl())
			{
				Process.Start(this.sBuyKey);
			}
			else if (this.sBuyKey.IsValidPath())
			{
				Process.Start(this.sBuyKey);
			}
			else
			{
				Trace.WriteLine(string.Format("Buy URL '{0}' is not a valid URL!", this.sBuyKey), typeof(EMRegistrationDialog).FullName);
			}
		}

		private void btnStartDemoVersion_Click(object sender, RoutedEventArgs e)
		{
			// Both start buttons end the dialog with true; RefreshRegistrationDialog shows them
			// only for a matching licence state.
			this.DialogResult = true;
		}

		private void btnStartFullVersion_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void btnCopyFromClipboard_Click(object sender, RoutedEventArgs e)
		{
			if (!Clipboard.GetDataObject().GetDataPresent(System.Windows.DataFormats.Text))
			{
				return;
			}

			// Uses the same pattern and checks as the constructor and the paste handler, but
			// leaves the boxes unchanged when no key is found.
			string sKey = Regex.Match(Clipboard.GetDataObject().GetData(System.Windows.DataFormats.Text).ToString(), "[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}", RegexOptions.IgnoreCase).Value.ToUpper();
			if (string.IsNullOrEmpty(sKey))
			{
				return;
			}

			if (sKey.Length != 34)
			{
				return;
			}

			string[] sKeys = sKey.Split(new char[] { '-' });
			if (sKeys.Length != 5)
			{
				return;
			}

			txtKey1.Text = sKeys[0];
			txtKey2.Text = sKeys[1];
			txtKey3.Text = sKeys[2];
			txtKey4.Text = sKeys[3];
			txtKey5.Text = sKeys[4];
		}

		private void SendEmailRequestForExistingSerial(string sSerial, string sEmail)
		{
			string sURL = this.sRegisterEmailForExistingSerialKey;
			// The email and serial are added as query parameters to the configured URL.
			string sURLPackage = "&email=" + sEmail + "&serial=" + sSerial;
			sURL += sURLPackage;

			string sResult = "";
			try
			{
				var webClient = new WebClient();
				webClient.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
				Stream strm = webClient.OpenRead(sURL);
				var sr = new StreamReader(strm);
				sResult = sr.ReadToEnd();
			}
			catch (Exception exc)
			{
				AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Critical, 0, exc.Message);
				// Any failure in the request is treated like a server answer of "0" and shows the
				// error message.
				sResult = "0";
			}

			// Clears the wait cursor set by the caller before any message box appears.
			Mouse.OverrideCursor = null;

			// The service is read as "1" for sent and "0" for failed; every answer, including an
			// unknown one, ends the dialog with false, and only the last case shows no message.
			if (sResult == "0")
			{
				// error
				if (this.windowOwnerHelper == null)
				{
					EMMessageDialog msg = new EMMessageDialog(this.Owner, TranslationManager.Instance.Translate("IDS_DLG_T0_REGISTRATION_EMAIL_ERROR").ToString(), SyreFenAssembly.EMMessageDialogButtons.ButtonOk, SyreFenAssembly.EMMessageBoxImage.Error);
					msg.ShowDialog();
				}
				else
				{
					EMMessageDialog msg = new EMMessageDialog(this.windowOwnerHelper.Handle, TranslationManager.Instance.Translate("IDS_DLG_T0_REGISTRATION_EMAIL_ERROR").ToString(), SyreFenAssembly.EMMessageDialogButtons.ButtonOk, SyreFenAssembly.EMMessageBoxImage.Error);
					msg.ShowDialog();
				}

				this.DialogResult = false;
			}
			else if (sResult == "1")
			{
				// perfect
				if (this.windowOwnerHelper == null)
				{
					EMMessageDialog msg = new EMMessageDialog(this.Owner, TranslationManager.Instance.Translate("IDS_DLG_T0_REGISTRATION_EMAIL_SEND").ToString(), SyreFenAssembly.EMMessageDialogButtons.ButtonOk, SyreFenAssembly.EMMessageBoxImage.Information);
					msg.ShowDialog();
				}
				else
				{
					EMMessageDialog msg = new EMMessageDialog(this.windowOwnerHelper.Handle, TranslationManager.Instance.Translate("IDS_DLG_T0_REGISTRATION_EMAIL_SEND").ToString(), SyreFenAssembly.EMMessageDialogButtons.ButtonOk, SyreFenAssembly.EMMessageBoxImage.Information);
					msg.ShowDialog();
				}

				this.DialogResult = false;
			}
			else
			{
				// error
				this.DialogResult = false;
			}
		}

		private void btnCheckKey_Click(object sender, RoutedEventArgs e)
		{
			// The wait cursor is cleared on the invalid-key return below and in
			// RefreshRegistrationDialog at the end.
			Mouse.OverrideCursor = Cursors.Wait;

			// The boxes are joined with dashes and matched like a pasted key, so lower-case input
			// is accepted and upper-cased; any box holding fewer than six valid characters gives
			// no match.
			string sKey = Regex.Match(this.txtKey1.Text + "-" + this.txtKey2.Text + "-" + this.txtKey3.Text + "-" + this.txtKey4.Text + "-" + this.txtKey5.Text, "[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}-[0-9A-Z]{6}", RegexOptions.IgnoreCase).Value.ToUpper();
			if (string.IsNullOrEmpty(sKey))
			{
				this.imgKeyInfo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SyreFen;component/GarneRen/Images/key_invalid.png"));
				this.txtKeyInfo.Text = TranslationManager.Instance.GetString("IDS_MSG_T0_INVALIDKEY");
				this.dockKeyInfo.Visibility = Visibility.Visible;
				Mouse.OverrideCursor = null;
				return;
			}

			// The key goes to the licence engine of the entry assembly's model and its answer is
			// shown beside the key; the refresh then shows the start button the new state allows.
			// Without the engine the registration throws, so the key is refused as invalid.
			string sResultKey = "IDS_MSG_T0_INVALIDKEY";
			try
			{
				if (RegSysModel.IsVersion4)
				{
					RegSys4.Instance.RegisterSerial(sKey);
					sResultKey = "IDS_MSG_T0_KEY_REGISTERED";
				}
				else
				{
					// A key type not listed here keeps the invalid message.
					switch (RegSys.Instance.registerSerial(sKey))
					{
						case RegSys.KeyType.DEMOKEY: sResultKey = "IDS_MSG_T0_DEMOKEY"; break;
						case RegSys.KeyType.FULLKEY: sResultKey = "IDS_MSG_T0_FULLKEY"; break;
						case RegSys.KeyType.ALREADYDEMO: sResultKey = "IDS_MSG_T0_ALREADY_DEMO"; break;
						case RegSys.KeyType.PLUGINKEY: sResultKey = "IDS_MSG_T0_PLUGINKEY"; break;
						case RegSys.KeyType.UNKOWN_BECAUSE_OFFLINE: sResultKey = "IDS_MSG_T0_REGISTER_NO_INTERNET"; break;
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("The key could not be registered: {0}", ex.Message), typeof(EMRegistrationDialog).FullName);
			}

			// Demo, full, plugin and version 4 registrations count as accepted and show no icon;
			// invalid, already-demo and offline results show the invalid-key image. For example
			// ALREADYDEMO shows the image with the already-demo text.
			bool bAccepted = sResultKey != "IDS_MSG_T0_INVALIDKEY" && sResultKey != "IDS_MSG_T0_ALREADY_DEMO" && sResultKey != "IDS_MSG_T0_REGISTER_NO_INTERNET";
			this.imgKeyInfo.Source = bAccepted ? null : new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SyreFen;component/GarneRen/Images/key_invalid.png"));
			this.txtKeyInfo.Text = TranslationManager.Instance.GetString(sResultKey);
			this.dockKeyInfo.Visibility = Visibility.Visible;
			this.RefreshRegistrationDialog();
		}

		private void btnCloseLicense_Click(object sender, RoutedEventArgs e)
		{
			this.borderLicense.Visibility = Visibility.Collapsed;
			this.borderStart.IsEnabled = true;
			this.btnMessage.Visibility = Visibility.Visible;
		}

		public void RefreshRegistrationDialog()
		{
			// Resets any wait cursor left by btnCheckKey_Click.
			Mouse.OverrideCursor = null;
			this.txtLICENSETypeLabel.Visibility = Visibility.Visible;

			// A running demo or trial may start the demo version and a full licence the full
			// version; an expired, missing or unreadable state (no licence engine) starts nothing.
			string sState = "NOT_REGISTERED";
			try
			{
				sState = RegSysModel.LicenseState;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("Couldn't get the licence state: {0}", ex.Message), typeof(EMRegistrationDialog).FullName);
			}

			this.btnStartDemoVersion.Visibility = sState == "DEMOLICENSE" ? Visibility.Visible : Visibility.Collapsed;
			this.btnStartFullVersion.Visibility = sState == "FULLVERSION" ? Visibility.Visible : Visibility.Collapsed;
			// The state name is part of the resource key; "FULLVERSION", for example, reads
			// IDS_DLG_T1_REGISTRATION_FULLVERSION and IDS_DLG_T0_REGISTRATION_FULLVERSION.
			this.txtRegisterStatus.Text = TranslationManager.Instance.GetString("IDS_DLG_T1_REGISTRATION_" + sState);
			this.txtLICENSEType.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_REGISTRATION_" + sState);
		}

		#region News

		private void btnNews1_Click(object sender, RoutedEventArgs e)
		{
			// Tag holds the URL set in Window_Loaded; a hidden or URL-less news button does
			// nothing.
			if (string.IsNullOrEmpty((string)this.btnNews1.Tag) == true)
			{
				return;
			}

			Process.Start((string)this.btnNews1.Tag);
		}

		private void btnNews2_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty((string)this.btnNews2.Tag) == true)
			{
				return;
			}

			Process.Start((string)this.btnNews2.Tag);
		}

		private void btnNews3_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty((string)this.btnNews3.Tag) == true)
			{
				return;
			}

			Process.Start((string)this.btnNews3.Tag);
		}

		#endregion

		#region KEY

		private void borderLicense_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Only the left Ctrl key is checked, so Ctrl+V with the right Ctrl key is not routed
			// here.
			if (Keyboard.IsKeyDown(Key.LeftCtrl))
			{
				if (e.Key == Key.V)
				{
					// Ctrl+V anywhere in the key panel runs the clipboard fill, even when focus is
					// not in the first box.
					this.btnCopyFromClipboard_Click(this, new RoutedEventArgs());
				}
			}
		}

		private void txtKey_KeyDown(object sender, KeyEventArgs e)
		{
			TextBox prevTextBox = null;
			TextBox nextTextBox = null;

			var textBox = (TextBox)sender;

			if (e.Key == Key.Back)
			{
				if (textBox == this.txtKey5)
				{
					prevTextBox = this.txtKey4;
				}
				else if (textBox == this.txtKey4)
				{
					prevTextBox = this.txtKey3;
				}
				else if (textBox == this.txtKey3)
				{
					prevTextBox = this.txtKey2;
				}
				else if (textBox == this.txtKey2)
				{
					prevTextBox = this.txtKey1;
				}

				// Backspace moves back only when the caret is at the start of a box, placing it
				// after the last character of the previous box; txtKey1 has no previous box.
				if (prevTextBox != null && textBox.SelectionStart == 0)
				{
					prevTextBox.Focus();
					prevTextBox.Select(prevTextBox.Text.Length, 0);
				}
			}
			else if (e.Key == Key.Return)
			{
				// Return checks the key from the last box or the email box; from other boxes it
				// does nothing.
				if (textBox == this.txtKey5 || textBox == this.txtEmailForExistingSerialText)
				{
					this.btnCheckKey_Click(sender, e);
				}
			}
			else
			{
				if (textBox == this.txtKey4)
				{
					nextTextBox = this.txtKey5;
				}
				else if (textBox == this.txtKey3)
				{
					nextTextBox = this.txtKey4;
				}
				else if (textBox == this.txtKey2)
				{
					nextTextBox = this.txtKey3;
				}
				else if (textBox == this.txtKey1)
				{
					nextTextBox = this.txtKey2;
				}

				// When the caret is at position 6, a full group, any other key moves focus to the
				// start of the next box; txtKey5 has no next box.
				if (nextTextBox != null && textBox.SelectionStart == 6)
				{
					nextTextBox.Focus();
					nextTextBox.Select(0, 0);
				}
			}
		}

		#endregion

		public void ShowLicenseOverview()
		{
			// Public entry point, also used on load when showInitialLicenseOverview is set.
			this.btnEnterAddons_Click(this, new RoutedEventArgs());
		}

		private void btnEnterAddons_Click(object sender, RoutedEventArgs e)
		{
			this.btnMessage.Visibility = Visibility.Collapsed;
			this.btnKey.Visibility = Visibility.Collapsed;
			// The start panel is hidden, not just disabled, while the add-on overview is shown.
			this.borderStart.Visibility = Visibility.Collapsed;
			this.btnKeyAddons.Visibility = Visibility.Visible;
			this.ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.Translate("IDS_DLG_T0_ADDONS").ToString();
			this.ucAddons.SetAdditionalHeader(this.sAdditionalMessage);
			this.ucAddons.Visibility = Visibility.Visible;

			// The button reads Close when the dialog opened in the overview, matching
			// btnCloseAddons_Click, and Back otherwise.
			if (this.showInitialLicenseOverview)
			{
				this.ucAddons.btnCloseLicenseText.Text = TranslationManager.Instance.GetString("IDS_BTN_T0_CLOSE");
			}
			else
			{
				this.ucAddons.btnCloseLicenseText.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_BACK");
			}
		}

		private void btnCloseAddons_Click(object sender, RoutedEventArgs e)
		{
			// Opened straight into the overview, the button closes the dialog; otherwise it leads
			// back to the start panel.
			if (this.showInitialLicenseOverview)
			{
				this.Close();
				return;
			}

			// Restores the start panel and header text that btnEnterAddons_Click replaced.
			this.ucAddons.Visibility = Visibility.Collapsed;
			this.btnKeyAddons.Visibility = Visibility.Collapsed;
			this.borderStart.Visibility = Visibility.Visible;
			this.btnKey.Visibility = Visibility.Visible;
			this.btnMessage.Visibility = Visibility.Visible;
			this.ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_REGISTRATION_AND_NEWS");
		}
	}
}
