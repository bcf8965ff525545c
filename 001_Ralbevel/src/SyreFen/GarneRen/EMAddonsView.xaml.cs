using Ralbevel.ThemeUtils;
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
        }

        public void SetAdditionalHeader(string sHeaderText)
        {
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
