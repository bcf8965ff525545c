using System.Windows;

namespace TorsaVan.View
{
    /// <summary>
    /// The current image's metadata; MainViewModel opens it with itself as DataContext.
    /// </summary>
    public partial class PhotoInformations : Window
    {
        public PhotoInformations()
        {
            InitializeComponent();
        }
    }
}
