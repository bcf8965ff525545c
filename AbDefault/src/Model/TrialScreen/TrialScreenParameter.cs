using AbCommons.Models;
using AbLanguage;

namespace AbDefault.Model.TrialScreen
{
    /// <summary>
    /// What the trial windows show: the app, its price, the trial length and the days left, and the
    /// feature lines of the plan window.
    /// </summary>
    public class TrialScreenParameter
    {
        public AppInformation AppInformation { get; set; }

        public double Price { get; set; }

        public Language Language { get; set; }

        public int MaxDays { get; set; }

        public int DaysLeft { get; set; }

        /// <summary>
        /// Resource key of an extra feature line of the plan window; none if null.
        /// </summary>
        public string Feature1Key { get; set; }

        /// <summary>
        /// Whether the plan window shows the "no limits" line.
        /// </summary>
        public bool ShowNoLimitFeature { get; set; } = true;
    }
}
