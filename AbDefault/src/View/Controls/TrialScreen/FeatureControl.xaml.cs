/*
 * A user control that exposes Text and CheckMarkBrush as dependency properties and binds its inner
 * content to itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AbDefault.View.Controls.TrialScreen
{
    /// <summary>
    /// Interaction logic for FeatureControl.xaml
    /// </summary>
    public partial class FeatureControl : UserControl
    {
        /// <summary>
        /// No metadata is given, so Text defaults to null.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(FeatureControl));

        /// <summary>
        /// The check mark brush defaults to green when none is set.
        /// </summary>
        public static readonly DependencyProperty CheckMarkBrushProperty =
            DependencyProperty.Register("CheckMarkBrush", typeof(Brush), typeof(FeatureControl), new UIPropertyMetadata(Brushes.Green));
        public FeatureControl()
        {
            // Setting the DataContext on the inner content rather than on the control keeps any
            // DataContext inherited from the parent for bindings placed on the control itself.
            InitializeComponent();
            ((FrameworkElement) Content).DataContext = this;
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Brush CheckMarkBrush
        {
            get => (Brush) GetValue(CheckMarkBrushProperty);
            set => SetValue(CheckMarkBrushProperty, value);
        }
    }
}
