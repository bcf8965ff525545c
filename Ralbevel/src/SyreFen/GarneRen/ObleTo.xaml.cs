/*
 * User control that merges the application's theme into its own resources and forwards image
 * clicks to the license view model's buy and info commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ralbevel.ThemeUtils;

namespace SyreFen.GarneRen
{
    /// <summary>
    /// Interaktionslogik für ObleTo.xaml
    /// </summary>
    public partial class ObleTo : UserControl
    {
        public ObleTo()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so the theme merges into resources the XAML has
            // already loaded.
            ThemeExtensions.MergeThemeFromApplication(this.Resources);
        }

        /// <summary>
        /// The DataContext must be a LicenseViewModel, or the cast throws; the command gets no
        /// parameter.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((ViewModels.LicenseViewModel)DataContext).BuyCommand.Execute(null);
        }

        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            ((ViewModels.LicenseViewModel)DataContext).InfoCommand.Execute(null);
        }

    }
}
