/*
 * Wraps a delegate as an ICommand: Execute passes its parameter to the action, and CanExecute
 * consults the optional predicate.
 */
using System;
using System.Windows.Input;

namespace PhotoBoost
{
	internal class RelayCommand : ICommand
	{
			private readonly Action<object> _execute;
			private readonly Predicate<object> _canExecute;

			public RelayCommand(Action<object> execute)
				: this(execute, null)
			{
			}

			public RelayCommand(Action<object> execute, Predicate<object> canExecute)
			{
				if (execute == null)
				{
					throw new ArgumentNullException(MDKNOLMJIHAOOGKIBPAGIKFJHEMIPPOMFLDL.OBFMIKMJHHLBMPKGNFOFNCICLKNEKPMBHPBE.DNAHBJHLODABAAGAOBNAGFHGEJPDNLFCAIFG(11144));
				}
				this._execute = execute;
				this._canExecute = canExecute;
			}

			/// <summary>
			/// With no predicate supplied, the command is always enabled.
			/// </summary>
			public bool CanExecute(object parameter)
			{
				if (_canExecute == null)
				{
					return true;
				}
				return this._canExecute(parameter);
			}

			/// <summary>
			/// Handlers go to CommandManager.RequerySuggested, so WPF re-queries CanExecute when it
			/// suspects state changed; this class never raises the event itself.
			/// </summary>
			public event EventHandler CanExecuteChanged
			{
				add
				{
					CommandManager.RequerySuggested += value;
				}
				remove
				{
					CommandManager.RequerySuggested -= value;
				}
			}

			public void Execute(object parameter)
			{
				this._execute(parameter);
			}
	}
}
