/*
 * Wraps a delegate as a WPF command: Execute passes the parameter to the stored action, and
 * CanExecute asks the optional predicate. CanExecuteChanged hooks subscribers to
 * CommandManager.RequerySuggested, so WPF asks CanExecute again whenever it requeries.
 */
using System;
using System.Windows.Input;

namespace PhotoBoost.Commands
{
	internal class RelayCommand : ICommand
	{
		private readonly Action<object> _execute;

		private readonly Predicate<object> _canExecute;

		public RelayCommand(Action<object> execute)
			: this(execute, null)
		{
			RuntimeGuard.Loader.Initialize();
		}

		public RelayCommand(Action<object> execute, Predicate<object> canExecute)
		{
			RuntimeGuard.Loader.Initialize();
			// The action is required, but a null predicate is allowed and makes CanExecute always
			// return true.
			if (execute == null)
			{
				throw new ArgumentNullException(StringTable.Resources.Get(11144));
			}
			_execute = execute;
			_canExecute = canExecute;
		}

		public bool CanExecute(object parameter)
		{
			if (_canExecute == null)
			{
				return true;
			}
			return _canExecute(parameter);
		}

		/// <summary>
		/// Handlers are not kept on this instance but go to the static RequerySuggested event, and
		/// removing one goes through that same static event.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add
			{
				AddRequerySuggested(value);
			}
			remove
			{
				RemoveRequerySuggested(value);
			}
		}

		public void Execute(object parameter)
		{
			_execute(parameter);
		}

		internal static bool AlwaysTrue()
		{
			return true;
		}

		internal static bool AlwaysFalse()
		{
			return false;
		}

		internal static void AddRequerySuggested(object handler)
		{
			CommandManager.RequerySuggested += (EventHandler)handler;
		}

		internal static void RemoveRequerySuggested(object handler)
		{
			CommandManager.RequerySuggested -= (EventHandler)handler;
		}
	}
}
