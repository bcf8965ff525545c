/*
 * Manages the subscriber lists for this view model's image events and raises those events. Each
 * Add/Remove pair updates one delegate field with a lock-free compare-and-swap loop. The matching
 * On method reads that field once and invokes it if anything is subscribed. Progress reports first
 * add an image to Images if it is not already listed, then notify subscribers. Error reports are
 * filtered so the default and warning result codes are not passed to subscribers. A few static
 * helpers refresh WPF command state, return fixed booleans or run a static routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using LORRONIX.ImageProcessor2.Interop;

namespace ImageViewModels
{
  internal partial class ImagesViewModel : BaseViewModel
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddImagesProcessedHandler(ImagesProcessedEventHandler handler)
    {
      // Snapshot the field, build the new delegate from that snapshot, and publish it only if the
      // field still holds the snapshot, so a subscription made concurrently by another thread is
      // not overwritten.
      ImagesProcessedEventHandler current = this.imagesProcessed;
      ImagesProcessedEventHandler comparand;
      do
      {
        comparand = current;
        ImagesProcessedEventHandler combined = (ImagesProcessedEventHandler) kk((object) comparand, (object) handler);
        // CompareExchange returns the value the field held before the call. If that differs from
        // comparand, another thread won the race and the loop retries against the newer value. For
        // example, two threads both read null, one swaps in its handler, and the other sees a
        // non-null return and rebuilds from it.
        current = Interlocked.CompareExchange<ImagesProcessedEventHandler>(ref this.imagesProcessed, combined, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnImagesProcessed(IList<ImageFileItem> images)
    {
      // Copying the field into a local means a concurrent Remove that clears it between the null
      // check and the call cannot cause a null invocation.
      ImagesProcessedEventHandler imagesProcessed = this.imagesProcessed;
      if (imagesProcessed == null)
        return;
      imagesProcessed((object) this, images);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveProcessingFinishedHandler(ImagesEventHandler handler)
    {
      // Uses the same retry loop as the add methods, with kj producing the value to publish.
      ImagesEventHandler current = this.processingFinished;
      ImagesEventHandler comparand;
      do
      {
        comparand = current;
        ImagesEventHandler remaining = (ImagesEventHandler) kj((object) comparand, (object) handler);
        current = Interlocked.CompareExchange<ImagesEventHandler>(ref this.processingFinished, remaining, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddProcessingFinishedHandler(ImagesEventHandler handler)
    {
      ImagesEventHandler current = this.processingFinished;
      ImagesEventHandler comparand;
      do
      {
        comparand = current;
        ImagesEventHandler combined = (ImagesEventHandler) kk((object) comparand, (object) handler);
        current = Interlocked.CompareExchange<ImagesEventHandler>(ref this.processingFinished, combined, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnProcessingFinished(IList<ImageFileItem> images)
    {
      // Uses the same local-copy pattern as OnImagesProcessed, so the check and the call see the
      // same delegate.
      ImagesEventHandler processingFinished = this.processingFinished;
      if (processingFinished == null)
        return;
      processingFinished((object) this, images);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveProcessingAsyncFinishedHandler(ImagesEventHandler handler)
    {
      ImagesEventHandler current = this.processingAsyncFinished;
      ImagesEventHandler comparand;
      do
      {
        comparand = current;
        ImagesEventHandler remaining = (ImagesEventHandler) kj((object) comparand, (object) handler);
        current = Interlocked.CompareExchange<ImagesEventHandler>(ref this.processingAsyncFinished, remaining, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddProcessingAsyncFinishedHandler(ImagesEventHandler handler)
    {
      ImagesEventHandler current = this.processingAsyncFinished;
      ImagesEventHandler comparand;
      do
      {
        comparand = current;
        ImagesEventHandler combined = (ImagesEventHandler) kk((object) comparand, (object) handler);
        current = Interlocked.CompareExchange<ImagesEventHandler>(ref this.processingAsyncFinished, combined, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnProcessingAsyncFinished(IList<ImageFileItem> images)
    {
      ImagesEventHandler eventHandler = this.processingAsyncFinished;
      if (eventHandler == null)
        return;
      eventHandler((object) this, images);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveProgressChangedHandler(ExtractionProgressEventHandler handler)
    {
      ExtractionProgressEventHandler current = this.extractionProgressed;
      ExtractionProgressEventHandler comparand;
      do
      {
        comparand = current;
        ExtractionProgressEventHandler remaining = (ExtractionProgressEventHandler) kj((object) comparand, (object) handler);
        current = Interlocked.CompareExchange<ExtractionProgressEventHandler>(ref this.extractionProgressed, remaining, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddProgressChangedHandler(ExtractionProgressEventHandler handler)
    {
      ExtractionProgressEventHandler current = this.extractionProgressed;
      ExtractionProgressEventHandler comparand;
      do
      {
        comparand = current;
        ExtractionProgressEventHandler combined = (ExtractionProgressEventHandler) kk((object) comparand, (object) handler);
        current = Interlocked.CompareExchange<ExtractionProgressEventHandler>(ref this.extractionProgressed, combined, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExecuteOnExtractionProgressed(ImageFileItem image, float progress)
    {
      // The image is stored on the f instance, and that instance's cj method serves as the filter
      // over Images below.
      f closure = new f();
      closure.imageViewModel = image;
      // The image is appended only if the list lacks that exact reference and cj accepts none of
      // the existing items.
      if (!this.Images.Contains(closure.imageViewModel) && Enumerable.Count<ImageFileItem>(Enumerable.Where<ImageFileItem>((IEnumerable<ImageFileItem>) this.Images, new Func<ImageFileItem, bool>(closure.cj))) == 0)
      {
        this.Images.Add(closure.imageViewModel);
        // Runs only when an item was actually appended, passing this view model and a value looked
        // up by a numeric key.
        AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object) this, AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(2792));
      }
      // Progress is reported whether or not the image was just added. With no subscribers the
      // method ends after any list update.
      if (this.extractionProgressed == null)
        return;
      kr((object) this.extractionProgressed, (object) this, (object) closure.imageViewModel, progress);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveProcessingErrorHandler(ErrorEventHandler handler)
    {
      ErrorEventHandler current = this.processingError;
      ErrorEventHandler comparand;
      do
      {
        comparand = current;
        ErrorEventHandler remaining = (ErrorEventHandler) kj((object) comparand, (object) handler);
        current = Interlocked.CompareExchange<ErrorEventHandler>(ref this.processingError, remaining, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddProcessingErrorHandler(ErrorEventHandler handler)
    {
      ErrorEventHandler current = this.processingError;
      ErrorEventHandler comparand;
      do
      {
        comparand = current;
        ErrorEventHandler combined = (ErrorEventHandler) kk((object) comparand, (object) handler);
        current = Interlocked.CompareExchange<ErrorEventHandler>(ref this.processingError, combined, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnProcessingError(ErrorInformation error, LORRONIX.ImageProcessor2.SafeDispatcher dispatcher = null)
    {
      ResultCode code = error.imageProcessorResultCode;
      // A result code equal to the enum's default value, or any of the three warning codes, counts
      // as not an error and is dropped before subscribers are checked.
      if (code == default(ResultCode) || code == ResultCode.WarningIpp || code == ResultCode.WarningLibRaw || code == ResultCode.WarningMetadata)
        return;
      ErrorEventHandler processingError = this.processingError;
      if (processingError == null)
        return;
      // The dispatcher is forwarded unchanged and is null when the caller omits it.
      processingError(this, error, dispatcher);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool MatchesOpenFileFilter(string fileName)
    {
      // Returns kl's result for the file name against the value jo builds from five strings. Those
      // are three looked-up constants interleaved with OpenFileFilterDirectory and jn of that
      // directory, in this fixed order.
      return kl((object) fileName, jo((object) new string[5]
      {
        (string) AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(4094),
        this.OpenFileFilterDirectory,
        (string) AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(4108),
        (string) jn((object) this.OpenFileFilterDirectory),
        (string) AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(4126)
      }));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void InvalidateCommands()
    {
      // Asks WPF's CommandManager to raise RequerySuggested so bound commands re-evaluate
      // CanExecute. It is static because it uses no instance state.
      CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// Constant predicates that take no input; NoInlining keeps each one a real call instead of
    /// being folded into its caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool AlwaysTrue() => true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool AlwaysFalse() => false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void RunInitializer()
    {
      // Takes no arguments and returns nothing; it only forwards to a static member reached
      // through a nested type.
      GIKFNJHBAJEAMHFHOLFIENCBONEGMKKDOHGO.DCJGEECJNPHHHAMBFLFCJNJPDHPNEJNNKOCA.FHAFJJHMPJEIBBCOJDDCDLBOJEFFNFHBOGMH();
    }
  }
}
