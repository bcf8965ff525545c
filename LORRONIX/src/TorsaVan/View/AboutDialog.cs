using System.Windows;
using Ralbevel.ApplicationAssembly;

namespace TorsaVan.View
{
    /// <summary>
    /// The program's About box is the framework's; its demo and trial days are not shown.
    /// </summary>
    internal class AboutDialog
    {
        public Window Owner { get; set; }

        public bool? ShowDialog()
        {
            return new EMAboutDialog(Owner, 0, 0).ShowDialog();
        }
    }
}
