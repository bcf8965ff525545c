/*
 * Keeps five handler lists (loading succeeded, canceled and progressed, and transformation
 * succeeded and canceled), each with an add, a remove and an execute method. Add and remove
 * replace the stored delegate through a compare-exchange retry loop instead of a lock. Execute
 * methods call the current list with this view model as sender. Only the loading-succeeded path
 * does more: it may first append the image to Images and raise a property change.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ImageViewModels
{
    internal partial class ImagesViewModel : BaseViewModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddLoadingSucceededHandler(LoadingEventHandler value)
        {
            // Snapshot of the field; the loop retries from whatever value CompareExchange reports
            // until no other thread has swapped the list in between.
            LoadingEventHandler current = loadingSucceeded;
            LoadingEventHandler original;
            do
            {
                original = current;
                // Combine builds a new list with value appended and leaves the old one unchanged,
                // so a thread already invoking it sees a consistent list; on a null list it yields
                // value itself.
                LoadingEventHandler combined = (LoadingEventHandler)Delegate.Combine(original, value);
                // The field is written only if it still holds original, and the value found is
                // returned either way. Example: threads A and B both read list L; A stores L+a
                // first; B's exchange returns L+a, not L, so B loops and builds L+a+b rather than
                // dropping a.
                current = Interlocked.CompareExchange(ref loadingSucceeded, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveLoadingSucceededHandler(LoadingEventHandler value)
        {
            // Same retry pattern as the add path, so a removal racing with an add keeps both
            // changes.
            LoadingEventHandler current = loadingSucceeded;
            LoadingEventHandler original;
            do
            {
                original = current;
                // Remove drops the last occurrence of value; if value is absent the same list
                // returns and the exchange succeeds at once, and removing the only handler leaves
                // null.
                LoadingEventHandler remaining = (LoadingEventHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref loadingSucceeded, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExecuteOnLoadingSucceeded(ImageFileItem image, string text)
        {
            // The helper object carries the image so that its ci method can be handed to Where
            // below.
            ImagesViewModel.d closure = new ImagesViewModel.d();
            closure.imageViewModel = image;
            // The image is added only when both tests pass: Contains finds no equal item, and
            // Where with the helper's predicate yields zero items. Count() walks the whole list
            // instead of stopping at the first match.
            if (!Images.Contains(closure.imageViewModel)
                && Images.Where(new Func<ImageFileItem, bool>(closure.ci)).Count() == 0)
            {
                Images.Add(closure.imageViewModel);
                // Raised only when Images actually grew, so a repeated image causes no
                // notification.
                OnPropertyChanged("");
            }
            // Handlers run whether or not the image was added, and receive the instance passed in.
            loadingSucceeded(this, closure.imageViewModel, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddLoadingCanceledHandler(LoadingEventHandler value)
        {
            // Same compare-exchange loop as the loading-succeeded add, on the canceled list.
            LoadingEventHandler current = loadingCanceled;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler combined = (LoadingEventHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref loadingCanceled, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveLoadingCanceledHandler(LoadingEventHandler value)
        {
            // Removal from the canceled list, retried the same way until no concurrent change
            // intervenes.
            LoadingEventHandler current = loadingCanceled;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler remaining = (LoadingEventHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref loadingCanceled, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExecuteOnLoadingCanceled(ImageFileItem image, string text)
        {
            // Unlike the succeeded path, Images is left untouched; only the handlers run.
            loadingCanceled(this, image, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddLoadingProgressedHandler(ImagesViewModel.ProgressEventHandler value)
        {
            // Progress handlers are a separate list and delegate type, carrying a float rather
            // than text.
            ImagesViewModel.ProgressEventHandler current = loadingProgressed;
            ImagesViewModel.ProgressEventHandler original;
            do
            {
                original = current;
                ImagesViewModel.ProgressEventHandler combined = (ImagesViewModel.ProgressEventHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref loadingProgressed, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveLoadingProgressedHandler(ImagesViewModel.ProgressEventHandler value)
        {
            // Removal from the progress list; an unknown handler leaves the list as it was.
            ImagesViewModel.ProgressEventHandler current = loadingProgressed;
            ImagesViewModel.ProgressEventHandler original;
            do
            {
                original = current;
                ImagesViewModel.ProgressEventHandler remaining = (ImagesViewModel.ProgressEventHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref loadingProgressed, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExecuteOnLoadingProgressed(ImageFileItem image, float amount)
        {
            // amount is passed through unchanged; no range is enforced here.
            loadingProgressed(this, image, amount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddTransformationSucceededHandler(LoadingEventHandler value)
        {
            // Transformation results have their own list, apart from the loading lists.
            LoadingEventHandler current = transformationSucceeded;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler combined = (LoadingEventHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref transformationSucceeded, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveTransformationSucceededHandler(LoadingEventHandler value)
        {
            // Removal from the transformation-succeeded list with the same retry loop.
            LoadingEventHandler current = transformationSucceeded;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler remaining = (LoadingEventHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref transformationSucceeded, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExecuteOnTransformationSucceeded(ImageFileItem image, string text)
        {
            // Images is not changed for transformations; only the handlers run.
            transformationSucceeded(this, image, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddTransformationCanceledHandler(LoadingEventHandler value)
        {
            // Canceled transformations have a list of their own, updated with the same loop.
            LoadingEventHandler current = transformationCanceled;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler combined = (LoadingEventHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref transformationCanceled, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveTransformationCanceledHandler(LoadingEventHandler value)
        {
            // Removal from the transformation-canceled list, retried until the exchange succeeds.
            LoadingEventHandler current = transformationCanceled;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler remaining = (LoadingEventHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref transformationCanceled, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExecuteOnTransformationCanceled(ImageFileItem image, string text)
        {
            // Passes image and text to the handlers exactly as received.
            transformationCanceled(this, image, text);
        }
    }
}
