using System.Windows;

namespace TorsaVan.View
{
    /// <summary>
    /// The program's error box. MainViewModel opens it modal or modeless, so its OK button
    /// closes it instead of setting DialogResult.
    /// </summary>
    public partial class MessageBox : Window
    {
        public MessageBox()
        {
            InitializeComponent();
        }

        public void SetMessage(string message)
        {
            txtMessage.Text = message;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
