/*
 * Code-behind for an icon UserControl; constructing it only loads the markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace AbRegistration.Resources.Icons
{
    /// <summary>
    /// Interaktionslogik für SadEmoji.xaml
    /// </summary>
    public partial class SadEmoji : UserControl
    {
        public SadEmoji()
        {
            InitializeComponent();
        }
    }
}
