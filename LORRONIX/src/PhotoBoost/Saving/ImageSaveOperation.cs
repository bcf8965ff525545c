/*
 * Saves one image asynchronously and reports the outcome to the owning view model. The owner, the
 * image and the output path are held as object fields, and every call to them goes through static
 * helpers that cast them to MainViewModel, ImageItem and string. Completion, cancellation and
 * error each clear the owner's current operation only while it is still this instance, so an
 * operation set in the meantime is left in place. Completion and cancellation then notify the view
 * model. Errors go to ReportError as a saving-image payload, and warnings are answered with true.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using LORRONIX.ImageProcessor2;
using LORRONIX.ImageProcessor2.Interop;
using IP2ViewModel;
namespace PhotoBoost.Saving
{
  internal class ImageSaveOperation : AsyncImageSaver {

    private object owner;

    private object image;

    private object outputPath;


    private void OnSaveCompleted()
    {
      // The comparison is on object, so it checks reference identity, and a newer operation
      // registered on the owner is not cleared.
      if (GetCurrentOperation(owner) == this)
      {
        SetCurrentOperation(owner, null);
      }
      NotifyImageSaved(owner, image, outputPath);
    }

    private void OnSaveProgress(
      float fraction
      )
    {
      NotifySaveProgress(owner, image,
        fraction);
    }

    private void OnSaveCancelled()
    {
      if (GetCurrentOperation(owner) == this)
      {
        SetCurrentOperation(owner, null);
      }
      NotifySaveCancelled(owner, image, outputPath);
    }

    protected override bool HandleWarning(string message, ResultCode resultCode)
    {
      return true;
    }

    protected override void HandleError(Exception e)
    {
      // The payload is a struct filled field by field, so any field not set here keeps its
      // default.
      ErrorInfo errorPayload = default(ErrorInfo);
      errorPayload.Error = IP2Error.SAVING_IMAGE;
      errorPayload.Code = ResultCode.ErrorUnclassified;
      errorPayload.Exception = e;
      errorPayload.Image = (ImageItem)image;
      ((MainViewModel)owner).ReportError(errorPayload, dispatcher);
      // Unlike completion and cancellation, the error path reports first and clears the current
      // operation afterwards.
      if (GetCurrentOperation(owner) == this)
      {
        SetCurrentOperation(owner, null);
      }
    }

    internal static  void EnsureRuntimeInitialized()
    {
      RuntimeSupport.Instance.Initialize();
    }

    internal static  object GetDispatcher(
      object target)
    {
      return ((DispatcherObject)target).Dispatcher;
    }

    internal static  float GetCompressionRatio(object viewModel)
    {
      return ((MainViewModel)
        viewModel).CompressionRatio;
    }

    internal static  object GetCurrentOperation(object viewModel)
    {
      return ((MainViewModel)
        viewModel).GetCurrentOperation();
    }

    internal static  object GetPreviewFrame(object item)
    {
      return ((ImageItem)
        item).PreviewFrame;
    }

    internal static  object GetPreviewMetaData(object item)
    {
      return ((ImageItem)item).PreviewMetaData;
    }

    internal static  Color GetPlaceholderColor()
    {
      return Colors.Magenta;
    }

    /// <summary>
    /// Passing null works because casting null to CancelableOperation yields null, which is how the
    /// other methods clear the operation.
    /// </summary>
    internal static  void SetCurrentOperation(
      object viewModel,
      object operation
      )
    {
      ((MainViewModel)viewModel).SetCurrentOperation((CancelableOperation)operation);
    }

    internal static  void NotifyImageSaved(
      object viewModel,
      object item,
      object path
      )
    {
      ((MainViewModel)viewModel).OnImageSaved((ImageItem)item, (string)path);
    }

    internal static  void NotifySaveProgress(
      object viewModel,
      object item,
      float fraction
      )
    {
      ((MainViewModel)viewModel).OnImageSaveProgress((ImageItem)item, fraction);
    }

    internal static  void NotifySaveCancelled(
      object viewModel,
      object item,
      object path
      )
    {
      ((MainViewModel)viewModel).OnImageSaveCancelled((ImageItem)item, (string)path);
    }
  }
}
