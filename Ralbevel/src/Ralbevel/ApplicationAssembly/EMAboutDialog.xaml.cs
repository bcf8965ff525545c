using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Reflection;
using System.Xml;

using Ralbevel.ApplicationUtils;
using Ralbevel.Localization;
using Ralbevel.ThemeUtils;

namespace Ralbevel.ApplicationAssembly
{
    /// <summary>
    /// Interaction logic for EMAboutDialog.xaml
    /// </summary>
    public partial class EMAboutDialog : Window
    {

        /// <summary>
        /// Kept after the native-owner constructor runs, so the Win32 owner link is tied to this
        /// dialog's helper.
        /// </summary>
        private WindowInteropHelper helper;

        /// <summary>
        /// For owners that exist only as a native window handle: the Window constructor runs with a
        /// null WPF owner, then the handle is set as owner through WindowInteropHelper.
        /// </summary>
        public EMAboutDialog(IntPtr owner, int demodays, int trialdays)
            : this(null, demodays, trialdays)
        {
            this.helper = new WindowInteropHelper(this);
            this.helper.Owner = owner;
        }

        public EMAboutDialog(Window owner, int demodays, int trialdays)
        {
            InitializeComponent();
            ucHeader.gridHeader.MouseLeftButtonDown += gridHeader_MouseLeftButtonDown;
            ucHeader.btnMinimize.Click += btnMinimize_Click;
            ucHeader.btnClose.Click += btnClose_Click;

            ThemeExtensions.MergeThemeFromApplication(this.Resources);

            this.Owner = owner;

            ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_INFO");

            txtAboutProduct.Text = AppHelper.Instance.ProductTitle;

            string setupversion = null;
            // Resolved against the application base directory, not the current working directory.
            string xmlstring = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "install.xml");
            // A missing file, malformed XML or a missing SetupVersion node all throw; the catch
            // turns each of them into null, so the registry fallback runs.
            try
            {
                var doc = new XmlDocument();
                doc.Load(xmlstring);
                setupversion = doc.DocumentElement.SelectSingleNode("/InstallData/SetupVersion/@Value").Value;
            }
            catch
            {
                setupversion = null;
            }

            if (string.IsNullOrEmpty(setupversion))
            {
                setupversion = AppHelper.Instance.GetRegistryString("", "InstallVersion", null,
                                                                    new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
            }
            if (string.IsNullOrEmpty(setupversion))
            {
                // Last fallback; it is reached only when both install.xml and the registry give
                // null or an empty string.
                setupversion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            }

            this.txtProductVersion.Text = setupversion;
            this.txtAboutCopyright.Text = AppHelper.Instance.ProductCopyright;
            this.txtAboutCompany.Text = AppHelper.Instance.ProductTrademark;

			// Starting height matches the 520 set on LayoutRoot and shadow in the markup. Each
			// collapsed button removes 20, so two missing URLs give 480 and a window height of
			// 530.
			double butHeight = 520;
			string license = AppHelper.Instance.GetRegistryString("", "LicenseURL", null,
                                                               new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
            var visi = Visibility.Collapsed;
            if (string.IsNullOrEmpty(license))
            {
				btnEula.Visibility = visi;
                butHeight -= 20;
            }
			string privacy = AppHelper.Instance.GetRegistryString("", "PrivacyPolicyURL", null,
															   new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
			if (string.IsNullOrEmpty(privacy))
			{
				btnPrivacyPolicy.Visibility = visi;
				butHeight -= 20;
			}
			string cancellation = AppHelper.Instance.GetRegistryString("", "CancellationPolicyURL", null,
														   new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
				if (string.IsNullOrEmpty(cancellation))
			{
				btnCancellationPolicy.Visibility = visi;
				butHeight -= 20;
			}
			string custom = AppHelper.Instance.GetRegistryString("", "HowToUninstallURL", null,
														   new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
			if (string.IsNullOrEmpty(custom))
			{
				btnHowToUninstall.Visibility = visi;
				butHeight -= 20;
			}
			// The window is 50 taller than its content grid, the same 570 to 520 ratio as the
			// markup.
			this.Height = butHeight + 50;
			this.LayoutRoot.Height = butHeight;
			this.shadow.Height = butHeight;
		}

        ~EMAboutDialog()
        {
        }

        /// <summary>
        /// DragMove throws when the left button is no longer pressed; the exception is discarded so
        /// the drag attempt simply ends.
        /// </summary>
        private void gridHeader_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try { this.DragMove(); }
            catch (System.Exception) { };
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // A DialogResult that is already set is kept; assigning one closes a dialog that was
            // shown modally.
            if (!this.DialogResult.HasValue)
            {
                this.DialogResult = false;
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = this.WindowState = WindowState.Minimized;
            // The owner is minimized together with this dialog.
            if (this.Owner != null)
            {
                this.Owner.WindowState = WindowState.Minimized;
            }
        }

        private void btnEula_Click(object sender, RoutedEventArgs e)
        {
            string content = AppHelper.Instance.GetRegistryString("",
                                                                  "LicenseURL", null,
                                                                  new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
            // Only a null value is skipped here. The button is visible only when the constructor
            // found a non-empty value.
            if (content != null)
            {
                System.Diagnostics.Process.Start(content);
            }
        }

		private void btnPrivacyPolicy_Click(object sender, RoutedEventArgs e)
		{
			string content = AppHelper.Instance.GetRegistryString("",
																  "PrivacyPolicyURL", null,
																  new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
			if (content != null)
			{
				System.Diagnostics.Process.Start(content);
			}
		}

		private void btnHowToUninstall_Click(object sender, RoutedEventArgs e)
		{
			string content = AppHelper.Instance.GetRegistryString("",
																  "HowToUninstallURL", null,
																  new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
			if (content != null)
			{
				System.Diagnostics.Process.Start(content);
			}
		}
		private void btnCancellationPolicy_Click(object sender, RoutedEventArgs e)
		{
			string content = AppHelper.Instance.GetRegistryString("",
																  "CancellationPolicyURL", null,
																  new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser });
			if (content != null)
			{
				System.Diagnostics.Process.Start(content);
			}
		}

		private void btnCloseAbout_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtAboutCompany_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The trademark string shown as the company text is also the target handed to
            // Process.Start, and an empty one is ignored.
            string link = AppHelper.Instance.ProductTrademark;
            if (link != null && link.Length > 0)
            {
                System.Diagnostics.Process.Start(link);
            }
        }
    }
}
