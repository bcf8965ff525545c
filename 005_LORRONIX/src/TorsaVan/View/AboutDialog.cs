using System.Windows;
using Ralbevel.ApplicationAssembly;

namespace TorsaVan.View
{
    /// <summary>
    /// The program's About box is the framework's; its demo and trial days are not shown.
    /// </summary>
    internal class AboutDialog : EMAboutDialog
    {
        public AboutDialog()
            : base((Window)null, 0, 0)
        {
        }
    }
}
