/*
 * Code-behind for a borderless, transparent dialog centered on its owner: the constructor loads
 * the markup, merges the application theme into the window's resources and sets the localized
 * header text, and the handlers let the user drag, minimize or close the dialog.
 */
namespace Ralbevel.ApplicationAssembly
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>Interaction logic for EMProfilesDialog.xaml</summary>
    public partial class EMProfilesDialog
        : Window
    {
        public EMProfilesDialog(Window owner, int demodays, int trialdays)
        {
            this.InitializeComponent();
            this.ucHeader.gridHeader.MouseLeftButtonDown += this.gridHeader_MouseLeftButtonDown;
            this.ucHeader.btnMinimize.Click += this.btnMinimize_Click;
            this.ucHeader.btnClose.Click += this.btnClose_Click;

            Ralbevel.ThemeUtils.ThemeExtensions.MergeThemeFromApplication(this.Resources);
            this.Owner = owner;

            this.ucHeader.txtHeaderInformation.Text = Ralbevel.Localization.TranslationManager.Instance.GetString("IDS_DLG_T0_INFO");
        }

        private void gridHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left mouse button is down, so it has to be called from
            // a left-button-down event.
            this.DragMove();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
            if (this.Owner != null)
            {
                this.Owner.WindowState = WindowState.Minimized;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
