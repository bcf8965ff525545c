/*
 * One add-on licence or teaser of the licence overview: its name, price and links, whether it is
 * bought and whether it is shown. Info and Buy open their links in the browser.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Ralbevel.Mvvm;

namespace SyreFen.ViewModels
{
    class LicenseViewModel : ViewModelBase
    {
        public LicenseViewModel(int index, bool isLast)
        {
            Visibility = true;
            InfoCommand = new OpenLinkCommand(() => InfoLink);
            BuyCommand = new OpenLinkCommand(() => BuyLink);
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string InfoLink { get; set; }

        public string BuyLink { get; set; }

        public string Price { get; set; }

        public bool Bought { get; set; }

        public bool Visibility { get; set; }

        public ICommand InfoCommand { get; private set; }

        public ICommand BuyCommand { get; private set; }

        private class OpenLinkCommand : ICommand
        {
            private readonly Func<string> link;

            public OpenLinkCommand(Func<string> link)
            {
                this.link = link;
            }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter)
            {
                return !string.IsNullOrWhiteSpace(link());
            }

            public void Execute(object parameter)
            {
                if (CanExecute(parameter))
                    Process.Start(link());
            }
        }
    }
}
