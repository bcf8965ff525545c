using System.Windows;
using AbDefault.Model.TrialScreen;

namespace AbDefault.View.Windows
{
    /// <summary>
    /// The plan window: the feature lines of the full version, the days left of the trial and the
    /// price.
    /// </summary>
    public partial class TrialFunctionLimitationScreenWindow : Window
    {
        public TrialFunctionLimitationScreenWindow(TrialScreenParameter parameter)
        {
            InitializeComponent();
            // Feature1Key names a resource string, e.g. Wrapper.TrialFunctionLimitation.SaveLimit.
            if (!string.IsNullOrEmpty(parameter.Feature1Key)) {
                Feature1.Text = TryFindResource(parameter.Feature1Key) as string;
                Feature1.Visibility = Visibility.Visible;
            }
            NoLimitFeature.Visibility = parameter.ShowNoLimitFeature ? Visibility.Visible : Visibility.Collapsed;
            DaysLeftText.Text = string.Format(TryFindResource("AbDefault.TrialScreen.DaysLeft") as string ?? "{0} / {1}", parameter.DaysLeft, parameter.MaxDays);
            PriceText.Text = string.Format(TryFindResource("AbDefault.TrialScreen.Price") as string ?? "{0}", parameter.Price);
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
