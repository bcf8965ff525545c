/*
 * Builds and runs a borderless modal message box whose buttons, icon and translated header title
 * are chosen by the caller's flags and image kind. The constructor does all setup, and the click
 * handlers only set DialogResult. Opened with ShowDialog, that closes the window and returns true
 * for Yes, OK or Apply and false for No, Cancel or the header close. The IntPtr constructor first
 * runs the Window constructor with no owner, then attaches a native owner handle.
 */
namespace Ralbevel.ApplicationAssembly
{
	using System;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Interop;
	using SyreFenAssembly;
	using SyreFen.GarneRen;
	using System.Windows.Controls;
	using System.Windows.Media.Imaging;
	using System.Windows.Media.Effects;
	using Ralbevel.ThemeUtils;
	using Ralbevel.Localization;

	public partial class EMMessageDialog : Window
	{
		/// <summary>
		/// Set only by the IntPtr constructor and null otherwise; it carries the native owner
		/// handle for this window.
		/// </summary>
		private WindowInteropHelper helper;

		public EMMessageDialog(IntPtr owner, string message, EMMessageDialogButtons buttonflags, EMMessageBoxImage messageBoxImage)
			: this(null, message, buttonflags, messageBoxImage)
		{
			// Runs after the chained constructor has set Owner to null, so the native handle is
			// the only owner and the minimize handler leaves the owner alone.
			this.helper = new WindowInteropHelper(this);
			this.helper.Owner = owner;
		}

		public EMMessageDialog(Window owner, string message, EMMessageDialogButtons buttonflags, EMMessageBoxImage messageBoxImage)
		{ 
			InitializeComponent();
			ucHeader.gridHeader.MouseLeftButtonDown += gridHeader_MouseLeftButtonDown;
			ucHeader.btnMinimize.Click += btnMinimize_Click;
			ucHeader.btnClose.Click += btnClose_Click;
			this.Resources.MergeThemeFromApplication();
			Owner = owner;
			// Fallback title for the kinds the switch doesn't retitle; for None it stays set but
			// is hidden.
			ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_INFO");
			txtMessage.Text = message;
			// Each flag is tested on its own, so any mix of buttons can show, and with no flags
			// all five collapse.
			if(buttonflags.HasFlag(EMMessageDialogButtons.ButtonYes))
			{
				btnYes.Visibility = Visibility.Visible;
			}
			else
			{
				btnYes.Visibility = Visibility.Collapsed;
			}
			if(buttonflags.HasFlag(EMMessageDialogButtons.ButtonNo))
			{
				btnNo.Visibility = Visibility.Visible;
			}
			else
			{
				btnNo.Visibility = Visibility.Collapsed;
			}
			if(buttonflags.HasFlag(EMMessageDialogButtons.ButtonOk))
			{
				btnOk.Visibility = Visibility.Visible;
			}
			else
			{
				btnOk.Visibility = Visibility.Collapsed;
			}
			if(buttonflags.HasFlag(EMMessageDialogButtons.ButtonCancel))
			{
				btnCancel.Visibility = Visibility.Visible;
			}
			else
			{
				btnCancel.Visibility = Visibility.Collapsed;
			}
			if(buttonflags.HasFlag(EMMessageDialogButtons.ButtonApply))
			{
				btnApply.Visibility = Visibility.Visible;
			}
			else
			{
				btnApply.Visibility = Visibility.Collapsed;
			}
			switch(messageBoxImage)
			{
				case EMMessageBoxImage.None:
					// Hidden rather than Collapsed keeps the icon's 48-pixel column and the header
					// text's space in the layout.
					MessageBoxImage.Visibility = Visibility.Hidden;
					ucHeader.txtHeaderInformation.Visibility = Visibility.Hidden;
					break;
				case EMMessageBoxImage.Error:
					MessageBoxImage.Visibility = Visibility.Visible;
					MessageBoxImage.Source = new BitmapImage(new Uri("pack://application:,,,/SyreFen;component/GarneRen/Images/btn_error.png"));
					ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_ERROR");
					break;
				case EMMessageBoxImage.Question:
					MessageBoxImage.Visibility = Visibility.Visible;
					MessageBoxImage.Source = new BitmapImage(new Uri("pack://application:,,,/SyreFen;component/GarneRen/Images/btn_question.png"));
					ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_QUESTION");
					break;
				case EMMessageBoxImage.Exclamation:
					MessageBoxImage.Visibility = Visibility.Visible;
					MessageBoxImage.Source = new BitmapImage(new Uri("pack://application:,,,/SyreFen;component/GarneRen/Images/btn_warning.png"));
					ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_WARNING");
					break;
				case EMMessageBoxImage.Information:
					MessageBoxImage.Visibility = Visibility.Visible;
					MessageBoxImage.Source = new BitmapImage(new Uri("pack://application:,,,/SyreFen;component/GarneRen/Images/btn_info_blue.png"));
					ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_INFORMATION");
					break;
				default:
					// Reached only for values outside the named kinds; the icon keeps its default
					// visibility and has no source.
					ucHeader.txtHeaderInformation.Text = TranslationManager.Instance.GetString("IDS_DLG_T0_MESSAGE");
					break;
			}
		}
		private void gridHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove needs the left button held down, which this event guarantees.
			this.DragMove();
		}

		private void btnMinimize_Click(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Minimized;
			if (this.Owner != null)
			{
				// The owner is minimized too, so it isn't left on screen while its modal dialog is
				// minimized.
				this.Owner.WindowState = WindowState.Minimized;

			}
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			// Closing from the header counts as a rejection, the same as No or Cancel.
			this.DialogResult = false;
		}

		private void btnYes_Click(object sender, RoutedEventArgs e)
		{
			// Yes, OK and Apply all return true, so the caller can't tell which one was pressed.
			this.DialogResult = true;
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}
		private void btnApply_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void btnNo_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}		
	}
}
