/*
 * A base class that implements INotifyPropertyChanged for view models. Subscribing and
 * unsubscribing swap the handler field through a lock-free compare-exchange loop.
 * OnPropertyChanged raises the event synchronously, with this object as sender and the given
 * property name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace PhotoBoost.ViewModels
{
	internal partial class NotifyPropertyChangedBase : INotifyPropertyChanged
	{
		private PropertyChangedEventHandler propertyChanged;

		public event PropertyChangedEventHandler PropertyChanged
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
				// Builds the new delegate from a snapshot and publishes it only if the field still
				// holds that snapshot. If another thread changed the field, CompareExchange
				// returns the newer value, which becomes the next snapshot, and the loop retries
				// so no concurrent subscription is lost.
				while (true)
				{
					PropertyChangedEventHandler propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)CombineDelegates(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChanged, value2, propertyChangedEventHandler2);
					if (propertyChangedEventHandler == propertyChangedEventHandler2)
					{
						break;
					}
				}
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
				while (true)
				{
					PropertyChangedEventHandler propertyChangedEventHandler2 = propertyChangedEventHandler;
					// Delegate.Remove returns null once the last handler goes. This leaves the
					// field null, and OnPropertyChanged then does nothing.
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)RemoveDelegate(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChanged, value2, propertyChangedEventHandler2);
					if (propertyChangedEventHandler == propertyChangedEventHandler2)
					{
						break;
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// With no subscribers the event is skipped, so no PropertyChangedEventArgs is
			// allocated.
			if (propertyChanged != null)
			{
				// Each handler in the combined delegate runs in subscription order on the calling
				// thread. An exception from one handler stops the ones after it.
				InvokeHandler((Delegate)propertyChanged, (object)this, new PropertyChangedEventArgs(propertyName));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NotifyPropertyChangedBase()
		{
			InitializeRuntime();
			InitializeInstance(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CombineDelegates(object source, object addition)
		{
			// Delegate.Combine returns the other argument when one is null, so the first
			// subscription stores the handler itself.
			return Delegate.Combine((Delegate)source, (Delegate)addition);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object RemoveDelegate(object source, object removal)
		{
			return Delegate.Remove((Delegate)source, (Delegate)removal);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeHandler(object handler, object sender, object args)
		{
			((PropertyChangedEventHandler)handler).Invoke(sender, (PropertyChangedEventArgs)args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			GIKFNJHBAJEAMHFHOLFIENCBONEGMKKDOHGO.DCJGEECJNPHHHAMBFLFCJNJPDHPNEJNNKOCA.FHAFJJHMPJEIBBCOJDDCDLBOJEFFNFHBOGMH();
		}
	}
}
