/*
 * Code-behind for a UserControl whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace AbRegistration.Resources.Icons
{
    /// <summary>
    /// Interaktionslogik für ArrowIcon.xaml
    /// </summary>
    public partial class ArrowIcon : UserControl
    {
        public ArrowIcon()
        {
            InitializeComponent();
        }
    }
}
