using System.Windows;
using System.Windows.Controls;
using Ralbevel.ApplicationAssembly;
using SyreFenAssembly;

namespace TorsaVan.View
{
    /// <summary>
    /// The program's error box: the framework's message dialog with an OK button and the error
    /// icon, its text set after construction.
    /// </summary>
    internal class MessageBox : EMMessageDialog
    {
        public MessageBox()
            : base((Window)null, null, EMMessageDialogButtons.ButtonOk, EMMessageBoxImage.Error)
        {
        }

        public void SetMessage(string message)
        {
            ((TextBlock)FindName("txtMessage")).Text = message;
        }
    }
}
