using System.Windows;
using AbDefault.Model.TrialScreen;

namespace AbDefault.View.Controls.TrialScreen
{
    /// <summary>
    /// Shown at each start while the trial runs: the days left of the trial and the price.
    /// It only informs; closing it does not change the trial.
    /// </summary>
    public partial class TrialRunningScreenWindow : Window
    {
        public TrialRunningScreenWindow(TrialScreenParameter parameter)
        {
            InitializeComponent();
            DaysLeftText.Text = string.Format(TryFindResource("AbDefault.TrialScreen.DaysLeft") as string ?? "{0} / {1}", parameter.DaysLeft, parameter.MaxDays);
            PriceText.Text = string.Format(TryFindResource("AbDefault.TrialScreen.Price") as string ?? "{0}", parameter.Price);
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
