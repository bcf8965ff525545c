using System.Windows;
using AbDefault.Model.TrialScreen;

namespace AbDefault.View.Controls.TrialScreen
{
    /// <summary>
    /// Shown when the trial has ended: its length and the price of the full version. The caller
    /// ends the program afterwards; closing the window does not change that.
    /// </summary>
    public partial class TrialOverScreenWindow : Window
    {
        /// <param name="parameter">What the window shows.</param>
        /// <param name="firstShowSinceExpiry">True the first time the window is shown after the trial ended.</param>
        public TrialOverScreenWindow(TrialScreenParameter parameter, bool firstShowSinceExpiry)
        {
            InitializeComponent();
            HeaderText.Text = TryFindResource(firstShowSinceExpiry ? "AbDefault.TrialScreen.Over.HeaderFirstTime" : "AbDefault.TrialScreen.Over.Header") as string;
            TrialEndedText.Text = string.Format(TryFindResource("AbDefault.TrialScreen.Over.Text") as string ?? "{0}", parameter.MaxDays);
            PriceText.Text = string.Format(TryFindResource("AbDefault.TrialScreen.Price") as string ?? "{0}", parameter.Price);
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
