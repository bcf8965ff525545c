/*
 * Publishes batch-processing notifications to any number of subscribers. Each event keeps its
 * handler list in its own private delegate field, and the matching On method reads that field and
 * invokes every attached handler synchronously on the caller's thread. Subscribing and
 * unsubscribing update those fields with a compare-and-swap retry loop, so concurrent add and
 * remove calls do not overwrite each other's changes. Most notifications are fire-and-forget. The
 * job-start notification instead returns a result and passes the frame job, output Uri and image
 * format by reference, so listeners can fill in or replace them before the job goes on. A handler
 * only receives raises made after it was added.
 */
using LORRONIX.ImageProcessor2.Interop;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ImageViewModels
{
	internal partial class ImagesViewModel : BaseViewModel
	{
		public event ImagesViewModel.DirectoryChangedEventHandler InputDirChanged
		{
			add
			{
				// Takes a snapshot of the current handler list; the loop below builds the new list
				// from this snapshot and retries if another thread changes the field in between.
				ImagesViewModel.DirectoryChangedEventHandler eventHandler = this.inputDirChanged;
				ImagesViewModel.DirectoryChangedEventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					// Delegates are immutable, so Combine returns a new list and leaves the
					// snapshot untouched; adding null returns the snapshot unchanged.
					ImagesViewModel.DirectoryChangedEventHandler value2 = (ImagesViewModel.DirectoryChangedEventHandler)global::System.Delegate.Combine(eventHandler2, value);
					// The field is written only if it still equals the snapshot, and
					// CompareExchange returns what it actually found. For example, two threads add
					// A and B at once to an empty field: both snapshot null, one stores A, and the
					// other gets A back, sees it differs from null, and retries, storing A+B.
					eventHandler = Interlocked.CompareExchange<ImagesViewModel.DirectoryChangedEventHandler>(ref this.inputDirChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				ImagesViewModel.DirectoryChangedEventHandler eventHandler = this.inputDirChanged;
				ImagesViewModel.DirectoryChangedEventHandler eventHandler2;
				// Same retry loop as add, so a removal racing with an add or another removal is
				// not lost.
				do
				{
					eventHandler2 = eventHandler;
					// Remove drops the last occurrence of the handler; a handler that was never
					// added leaves the list unchanged. Removing the only handler yields null,
					// which the raise method treats as having no subscribers.
					ImagesViewModel.DirectoryChangedEventHandler value2 = (ImagesViewModel.DirectoryChangedEventHandler)global::System.Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<ImagesViewModel.DirectoryChangedEventHandler>(ref this.inputDirChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnInputDirChanged(string value)
		{
			// Raising with no subscribers does nothing.
			if (this.inputDirChanged != null)
			{
				// Sends this instance as sender and the InputDir property value as read at the
				// moment of the call.
				this.inputDirChanged?.Invoke(this, this.InputDir);
			}
		}

		/// <summary>
		/// Backed by its own field with the same add and remove loop as InputDirChanged, so the two
		/// events never share subscribers.
		/// </summary>
		public event ImagesViewModel.DirectoryChangedEventHandler SaveDirChanged
		{
			add
			{
				ImagesViewModel.DirectoryChangedEventHandler eventHandler = this.saveDirChanged;
				ImagesViewModel.DirectoryChangedEventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					ImagesViewModel.DirectoryChangedEventHandler value2 = (ImagesViewModel.DirectoryChangedEventHandler)global::System.Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<ImagesViewModel.DirectoryChangedEventHandler>(ref this.saveDirChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				ImagesViewModel.DirectoryChangedEventHandler eventHandler = this.saveDirChanged;
				ImagesViewModel.DirectoryChangedEventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					ImagesViewModel.DirectoryChangedEventHandler value2 = (ImagesViewModel.DirectoryChangedEventHandler)global::System.Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<ImagesViewModel.DirectoryChangedEventHandler>(ref this.saveDirChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnSaveDirChanged(string value)
		{
			// Raising with no subscribers does nothing.
			if (this.saveDirChanged != null)
			{
				// Listeners receive the SaveDir property value current at the time of the call.
				this.saveDirChanged?.Invoke(this, this.SaveDir);
			}
		}

		/// <summary>
		/// Handlers receive the sender, the image concerned and a string value for that image.
		/// </summary>
		public event ImagesViewModel.LoadingEventHandler FoundAspectRatio
		{
			add
			{
				ImagesViewModel.LoadingEventHandler eventHandler = this.foundAspectRatio;
				ImagesViewModel.LoadingEventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					ImagesViewModel.LoadingEventHandler value2 = (ImagesViewModel.LoadingEventHandler)global::System.Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<ImagesViewModel.LoadingEventHandler>(ref this.foundAspectRatio, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				ImagesViewModel.LoadingEventHandler eventHandler = this.foundAspectRatio;
				ImagesViewModel.LoadingEventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					ImagesViewModel.LoadingEventHandler value2 = (ImagesViewModel.LoadingEventHandler)global::System.Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<ImagesViewModel.LoadingEventHandler>(ref this.foundAspectRatio, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnFoundAspectRatio(ImageFileItem image, string value)
		{
			// Clears the view model's ViewProcessed flag before any listener runs, so handlers
			// already observe it as false; the flag is cleared even when nobody is subscribed.
			if (this.JobViewModel.ViewProcessed)
			{
				this.JobViewModel.ViewProcessed = false;
			}
			// Forwards the image and value unchanged to every subscriber.
			if (this.foundAspectRatio != null)
			{
				this.foundAspectRatio?.Invoke(this, image, value);
			}
		}

		/// <summary>
		/// Raised for each image a batch has written, with the whole image list and its destination.
		/// </summary>
		public event ImagesViewModel.BatchItemEventHandler WillStartRun
		{
			add
			{
				ImagesViewModel.BatchItemEventHandler eventHandler = this.willStartRun;
				ImagesViewModel.BatchItemEventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					ImagesViewModel.BatchItemEventHandler value2 = (ImagesViewModel.BatchItemEventHandler)global::System.Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<ImagesViewModel.BatchItemEventHandler>(ref this.willStartRun, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				ImagesViewModel.BatchItemEventHandler eventHandler = this.willStartRun;
				ImagesViewModel.BatchItemEventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					ImagesViewModel.BatchItemEventHandler value2 = (ImagesViewModel.BatchItemEventHandler)global::System.Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<ImagesViewModel.BatchItemEventHandler>(ref this.willStartRun, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnWillStartRun(IP2ViewModel.IP2BatchType batchType, IList<ImageFileItem> images, ImageFileItem image, Uri uri)
		{
			// Without subscribers the run notification is skipped entirely.
			if (this.willStartRun != null)
			{
				// Passes the batch type, the full image list, a single image and a Uri to each handler
				// in subscription order.
				this.willStartRun?.Invoke(this, batchType, images, image, uri);
			}
		}

		/// <summary>
		/// A handler delegate that returns a bool and takes the frame job, Uri and format by
		/// reference, so listeners can supply these values for the job about to start.
		/// </summary>
		public event ImagesViewModel.BatchApproveEventHandler WillStartJob
		{
			add
			{
				ImagesViewModel.BatchApproveEventHandler eventHandler = this.willStartJob;
				ImagesViewModel.BatchApproveEventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					ImagesViewModel.BatchApproveEventHandler value2 = (ImagesViewModel.BatchApproveEventHandler)global::System.Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<ImagesViewModel.BatchApproveEventHandler>(ref this.willStartJob, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				ImagesViewModel.BatchApproveEventHandler eventHandler = this.willStartJob;
				ImagesViewModel.BatchApproveEventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					ImagesViewModel.BatchApproveEventHandler value2 = (ImagesViewModel.BatchApproveEventHandler)global::System.Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<ImagesViewModel.BatchApproveEventHandler>(ref this.willStartJob, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool OnWillStartJob(IList<ImageFileItem> images, ImageFileItem image, ref IFrameJob frameJob, ref Uri uri, ref ImageFileFormat format)
		{
			// With no subscribers this returns false without touching the ref arguments. Otherwise
			// every handler runs in subscription order on the same ref variables, so a later
			// handler sees what an earlier one assigned. The bool returned is the one from the
			// last handler invoked; earlier results are discarded.
			return this.willStartJob?.Invoke(this, images, image, ref frameJob, ref uri, ref format) == true;
		}

		/// <summary>
		/// Saving-approval event using the same compare-and-swap add and remove pattern as the others,
		/// over its own backing field.
		/// </summary>
		public event ImagesViewModel.ApproveSavingEventHandler ApproveSaving
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				ImagesViewModel.ApproveSavingEventHandler eventHandler = this.approveSaving;
				ImagesViewModel.ApproveSavingEventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					ImagesViewModel.ApproveSavingEventHandler value2 = (ImagesViewModel.ApproveSavingEventHandler)global::System.Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<ImagesViewModel.ApproveSavingEventHandler>(ref this.approveSaving, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			// Removal mirrors add: it retries until the field still holds the snapshot the new
			// list was built from.
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				ImagesViewModel.ApproveSavingEventHandler eventHandler = this.approveSaving;
				ImagesViewModel.ApproveSavingEventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					ImagesViewModel.ApproveSavingEventHandler value2 = (ImagesViewModel.ApproveSavingEventHandler)global::System.Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<ImagesViewModel.ApproveSavingEventHandler>(ref this.approveSaving, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}
	}
}
