/*
 * Base class whose OnPropertyChanged raises PropertyChanged with the given property name, doing
 * nothing when no handler is attached.
 */
using System.ComponentModel;

namespace PhotoBoost
{
	internal class ObservableObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
