using System.Windows.Controls;

namespace TorsaVan.View
{
    /// <summary>
    /// The program's settings, bound to MainViewModel; it shares its cell with ConvertPhotoView.
    /// </summary>
    public partial class AdvancedSettings : UserControl
    {
        public AdvancedSettings()
        {
            InitializeComponent();
        }
    }
}
