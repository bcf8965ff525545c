/*
 * State shared by the framework dialogs: whether the news (messages) panels are shown.
 */
using System.Windows;
using Ralbevel.Mvvm;

namespace SyreFen.ViewModels
{
    public class SyreFenViewModel : ViewModelBase
    {
        public static readonly SyreFenViewModel Instance = new SyreFenViewModel();

        private Visibility messagesVisibility = Visibility.Visible;

        public Visibility MessagesVisibility
        {
            get { return messagesVisibility; }
        }
    }
}
