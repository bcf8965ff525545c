/*
 * Title bar of the borderless framework dialogs: the header text, a drag area (gridHeader) and the
 * minimize and close buttons in stackButtons, which stay collapsed until a dialog shows them. Each
 * dialog attaches its own gridHeader_MouseLeftButtonDown, btnMinimize_Click and btnClose_Click to
 * these parts.
 */
using System.Windows.Controls;

namespace SyreFen.GarneRen
{
    public partial class EMDialogHeaderControl : UserControl
    {
        public EMDialogHeaderControl()
        {
            InitializeComponent();
        }
    }
}
