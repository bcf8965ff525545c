/*
 * Publishes a processing job's notifications to listeners through six events: per-item progress,
 * item completion, item failure, overall progress, newly received items and job completion. Each
 * event keeps its handlers in its own delegate field. Every add and remove accessor updates that
 * field with a compare-and-swap retry loop rather than a lock, so threads that attach or detach
 * handlers at the same time cannot overwrite one another's changes. The On methods are what the
 * job calls as it works; each reads its field once and runs the handlers synchronously on the
 * calling thread. OnProgressChanged also records the value in Progress before it notifies anyone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ImageViewModels
{
    internal partial class ImagesViewModel : BaseViewModel
    {
        /// <summary>
        /// Handlers receive the sender, the item and a float for that single item's progress; the
        /// value is passed straight through and not stored anywhere.
        /// </summary>
        public event ProgressEventHandler ItemProgressChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Takes a snapshot of the current handler list; delegates are immutable, so this
                // snapshot cannot change while the new list is being built from it.
                ProgressEventHandler eventHandler = itemProgressChanged;
                ProgressEventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    // Combine returns a new delegate and leaves the snapshot untouched. Adding a
                    // null value gives back the same list, and adding a handler that is already
                    // present makes it run twice per notification.
                    ProgressEventHandler value2 = (ProgressEventHandler)Delegate.Combine(eventHandler2, value);
                    // CompareExchange writes value2 only if the field still holds the snapshot,
                    // and it returns whatever the field actually held. For example, if this thread
                    // read list A while another thread installed list B, the call returns B, B
                    // differs from A, and the loop retries by combining onto B, so neither
                    // subscription is lost.
                    eventHandler = Interlocked.CompareExchange(ref itemProgressChanged, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                ProgressEventHandler eventHandler = itemProgressChanged;
                ProgressEventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    // Remove takes out only the last occurrence of value. If value is absent, the
                    // list comes back unchanged, and removing the only handler leaves null, which
                    // the raise method then treats as having no listeners.
                    ProgressEventHandler value2 = (ProgressEventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref itemProgressChanged, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnItemProgressChanged(ImageFileItem image, float progress)
        {
            // The null-conditional reads the field once, so a concurrent removal of the last
            // handler cannot cause a NullReferenceException between the check and the call. If a
            // handler throws, the exception reaches the caller and any handlers after it in the
            // list do not run.
            itemProgressChanged?.Invoke(this, image, progress);
        }

        /// <summary>
        /// Shares its delegate type with ItemFailed but keeps its own field, so completion handlers
        /// and failure handlers are never mixed.
        /// </summary>
        public event LoadingEventHandler ItemCompleted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                LoadingEventHandler eventHandler = itemCompleted;
                LoadingEventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    LoadingEventHandler value2 = (LoadingEventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref itemCompleted, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                LoadingEventHandler eventHandler = itemCompleted;
                LoadingEventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    LoadingEventHandler value2 = (LoadingEventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref itemCompleted, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnItemCompleted(ImageFileItem image, string text)
        {
            // The text is handed to every handler unchanged. With no subscribers, the call does
            // nothing.
            itemCompleted?.Invoke(this, image, text);
        }

        /// <summary>
        /// Fires with the same arguments as ItemCompleted (sender, item, text) but reaches only the
        /// handlers added here.
        /// </summary>
        public event LoadingEventHandler ItemFailed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                LoadingEventHandler eventHandler = itemFailed;
                LoadingEventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    LoadingEventHandler value2 = (LoadingEventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref itemFailed, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                LoadingEventHandler eventHandler = itemFailed;
                LoadingEventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    LoadingEventHandler value2 = (LoadingEventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref itemFailed, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnItemFailed(ImageFileItem image, string text)
        {
            // Like the other raise methods, this runs the handlers on whichever thread reports the
            // failure, so handlers that touch UI controls must marshal the call themselves.
            itemFailed?.Invoke(this, image, text);
        }

        /// <summary>
        /// Uses the same delegate type as ItemProgressChanged, but the float here is the whole
        /// job's progress rather than a single item's.
        /// </summary>
        public event ProgressEventHandler ProgressChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                ProgressEventHandler eventHandler = progressChanged;
                ProgressEventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    ProgressEventHandler value2 = (ProgressEventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref progressChanged, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                ProgressEventHandler eventHandler = progressChanged;
                ProgressEventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    ProgressEventHandler value2 = (ProgressEventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref progressChanged, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnProgressChanged(ImageFileItem image, float progress)
        {
            // Progress is assigned before the handlers run, so a handler that reads Progress sees
            // the value it was just passed. The value is stored even when no handler is attached.
            Progress = progress;
            progressChanged?.Invoke(this, image, progress);
        }

        /// <summary>
        /// Handlers receive the sender and the list of items that just arrived.
        /// </summary>
        public event ImagesEventHandler ItemsReceived
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                ImagesEventHandler eventHandler = itemsReceived;
                ImagesEventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    ImagesEventHandler value2 = (ImagesEventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref itemsReceived, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                ImagesEventHandler eventHandler = itemsReceived;
                ImagesEventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    ImagesEventHandler value2 = (ImagesEventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref itemsReceived, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnItemsReceived(IList<ImageFileItem> items)
        {
            // Every handler gets the same list instance, so a change one handler makes to the list
            // is visible to the handlers that run after it and to the caller.
            itemsReceived?.Invoke(this, items);
        }

        /// <summary>
        /// Job-completion handlers live in their own field and are updated with the same lock-free
        /// retry as the other events.
        /// </summary>
        public event ImagesProcessedEventHandler Completed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                ImagesProcessedEventHandler eventHandler = imagesProcessed;
                ImagesProcessedEventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    ImagesProcessedEventHandler value2 = (ImagesProcessedEventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref imagesProcessed, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            remove
            {
                ImagesProcessedEventHandler eventHandler = imagesProcessed;
                ImagesProcessedEventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    ImagesProcessedEventHandler value2 = (ImagesProcessedEventHandler)Delegate.Remove(eventHandler2, value);
                    // If another thread changed the field after the snapshot was taken, the
                    // returned value differs, and the loop retries the removal against the newer
                    // list.
                    eventHandler = Interlocked.CompareExchange(ref imagesProcessed, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }
    }
}
