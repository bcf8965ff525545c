/*
 * A user control that shows bought and available license counts with a teaser line. It merges
 * theme resources from the application, sets its labels from TranslationManager, and binds to a
 * LicenseOverviewViewModel initialized from RegSysModel.Current.
 */
using Ralbevel.ApplicationAssembly;
using Ralbevel.Localization;
using Ralbevel.ThemeUtils;
using SyreFen.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace SyreFen.GarneRen
{
    /// <summary>
    /// Interaktionslogik für EMAddonsView.xaml
    /// </summary>
    public partial class EMAddonsView : UserControl
    {
        public EMAddonsView()
        {
            InitializeComponent();
            this.Resources.MergeThemeFromApplication();
            txtBoughtLicenses.Text = TranslationManager.Instance.GetString("IDS_DLG_L0_BOUGHT_LICENSES");
            txtAvailableLicenses.Text = TranslationManager.Instance.GetString("IDS_DLG_L0_AVAILABLE_LICENSES");
            txtTeaserClickNow.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_TEASER_CLICKNOW");
            // Init runs before the view model becomes the DataContext, so the bindings first
            // evaluate against the initialized instance.
            var overview = new LicenseOverviewViewModel();
            overview.Init(RegSysModel.Current);
            DataContext = overview;
        }

        public void SetAdditionalHeader(string sHeaderText)
        {
            // A null or empty header collapses the text block; earlier text stays in Text but is
            // not shown.
            if(!string.IsNullOrEmpty(sHeaderText))
            {
                txtAdditionalHeader.Visibility = Visibility.Visible;
                txtAdditionalHeader.Text = sHeaderText;
            }
            else
            {
                txtAdditionalHeader.Visibility = Visibility.Collapsed;
            }
        }

        private void ListBox_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
    }
}
