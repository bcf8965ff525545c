/*
 * Modal dialog that offers an upgrade: it shows a title, an upgrade image and localized text, and
 * on Apply opens the upgrade page through the shell. Closing or cancelling sets DialogResult false
 * and Apply sets it true, so the caller reads the choice from ShowDialog. Setting DialogResult
 * also closes the window. The IntPtr constructor chains to the Window one with a null owner and
 * attaches the native handle as owner instead.
 */
namespace Ralbevel.ApplicationAssembly
{
    using Ralbevel.ApplicationUtils;
    using Ralbevel.ThemeUtils;
    using SyreFenAssembly;
    using Ralbevel.Localization;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;
    using WF = System.Windows.Forms;

    /// <summary>
    /// EMUpgradeDialog class
    /// </summary>
    public partial class EMUpgradeDialog : Window
    {
        /// <summary>
        /// The %%-delimited tokens stay as they are here; btnApply_Click passes the string through
        /// ResolveParameter before opening it.
        /// </summary>
        private const string UPGRADE_URL = @"https://updates.example/upgrade.php?app=%%ProductTitle%%&suc=%%SetupUpgradeCode%%&version=%%SetupVersion%%";
        private WindowInteropHelper helper;
        #region EMUpgradeDialog Constructors
        /// <summary>
        /// EMUpgradeDialog
        /// </summary>
        /// <param name="owner">owner window</param>
        public EMUpgradeDialog(IntPtr owner)
            : this(null)
        {
            // Makes the native window identified by the handle the owner of this dialog.
            this.helper = new WindowInteropHelper(this);
            this.helper.Owner = owner;
        }


        /// <summary>
        /// EMUpgradeDialog
        /// </summary>
        /// <param name="owner">owner window</param>
        public EMUpgradeDialog(Window owner)
        {
            this.InitializeComponent();
            this.ucHeader.gridHeader.MouseLeftButtonDown += this.gridHeader_MouseLeftButtonDown;
            this.ucHeader.btnMinimize.Click += this.btnMinimize_Click;
            this.ucHeader.btnClose.Click += this.btnClose_Click;
            // merge themes
            ThemeExtensions.MergeThemeFromApplication(this.Resources);
            this.Owner = owner;
            // initialize main window
            this.ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_UPGRADE");
            this.MessageBoxImage.Visibility = Visibility.Visible;
            // The image is loaded from the SyreFen assembly's resources through a pack URI, so
            // that assembly must provide the resource at this path.
            this.MessageBoxImage.Source = new BitmapImage(new Uri("pack://application:,,,/SyreFen;component/GarneRen/Images/btn_upgrade_blue.png"));
            // content
            var content = TranslationManager.Instance.GetString("IDS_TXT_T0_UPGRADE");
            // Appends to any text the XAML already gives txtContent, then turns each CRLF pair
            // into Environment.NewLine.
            this.txtContent.Text += content;
            this.txtContent.Text = this.txtContent.Text.Replace("\r\n", Environment.NewLine);
            this.txtContent.Visibility = Visibility.Visible;

        }
        #endregion

        #region Window & Title Bar Events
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
            // Setting DialogResult closes the window, but it is valid only while the window is
            // shown with ShowDialog; otherwise WPF throws InvalidOperationException.
            this.DialogResult = false;
        }

        /// <summary>
        /// btnCancel_Click
        /// </summary>
        /// <param name="sender">window</param>
        /// <param name="e">event informations</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// btnApply_Click
        /// </summary>
        /// <param name="sender">window</param>
        /// <param name="e">event informations</param>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // The upgrade page is opened first; DialogResult true then closes the dialog and tells
            // the caller that the upgrade was chosen.
            Process.Start(UPGRADE_URL.ResolveParameter());
            this.DialogResult = true;
        }
        #endregion
    }
}
