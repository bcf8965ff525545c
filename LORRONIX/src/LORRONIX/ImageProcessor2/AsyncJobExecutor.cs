/*
 * Runs one frame job on a background task, either in place on the source frame or into a newly
 * allocated frame. It then turns the result into an optional WPF bitmap and thumbnail and hands
 * them to the derived class on the dispatcher. Each Start method wraps its work in an action that
 * dispatch_job_task either starts directly or chains after a previous operation, which it signals
 * to cancel. Progress and warnings from the native job come in through callback_handler. The
 * volatile user_canceled flag is checked before the job runs and before the result is delivered.
 */
using System;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using LORRONIX.ImageProcessor2.Interop;
using static LORRONIX.ImageProcessor2.WPFInterop;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
  public abstract class AsyncJobExecutor : CancelableOperation
  {
    protected SafeDispatcher dispatcher;
    private IHDX4ImageProcessor2 image_processor;

    private IFrameJob m_framejob;
    private IImageFrame m_imageframe;
    private IImageMetadata m_metadata;
    protected ICallbackHandler handler;

    private volatile bool user_canceled = false;
    /// <summary>
    /// True only when this executor built the source frame from a WriteableBitmap, so
    /// StartExternExecution releases it afterwards.
    /// </summary>
    private bool m_cleanup_frame = false;
    private Task job_processing_task;

    /// <summary>
    /// A value of zero in either constructor selects DefaultMaxBitmapSize.
    /// </summary>
    private ulong max_bitmap_size;

    public Task CurrentTask { get { return job_processing_task; } }


    public AsyncJobExecutor(SafeDispatcher Dispatcher, IHDX4ImageProcessor2 ImageProcessor,
      IFrameJob FrameJob, IImageFrame FrameObject, IImageMetadata Metadata = null,
      ulong MaxBitmapSize = 0, uint MaxInternalThreads = 16, uint msCallbackInterval = 200)
    {
      dispatcher = Dispatcher;
      image_processor = ImageProcessor;
      m_framejob = FrameJob;
      m_imageframe = FrameObject;
      m_metadata = Metadata;
      handler = new callback_handler(this, MaxInternalThreads, msCallbackInterval);
      max_bitmap_size = MaxBitmapSize > 0 ? MaxBitmapSize : DefaultMaxBitmapSize;
    }
    public AsyncJobExecutor(SafeDispatcher Dispatcher, IHDX4ImageProcessor2 ImageProcessor,
      IFrameJob FrameJob, WriteableBitmap Bitmap, IImageMetadata Metadata = null,
      ulong MaxBitmapSize = 0, uint MaxInternalThreads = 16, uint msCallbackInterval = 200)
    {
      // The bitmap is locked only while its back buffer is wrapped in a frame, so this constructor
      // must run on the thread that owns the bitmap.
      handler = new callback_handler(this, MaxInternalThreads, msCallbackInterval);

      dispatcher = Dispatcher;
      image_processor = ImageProcessor;
      Bitmap.Lock();
      // The buffer size is stride times height in 64-bit, e.g. a stride of 4000 bytes and 3000
      // rows gives 12,000,000 bytes.
      try { m_imageframe = image_processor.CreateImageFrameFromBuffer((UIntPtr)((ulong)Bitmap.BackBufferStride * (uint)Bitmap.PixelHeight), Bitmap.BackBuffer, (uint)Bitmap.BackBufferStride, (uint)Bitmap.PixelWidth, (uint)Bitmap.PixelHeight, ToHDX4Format(Bitmap.Format)); m_cleanup_frame = true; }
      finally { Bitmap.Unlock(); }
      m_framejob = FrameJob;
      m_metadata = Metadata;
      max_bitmap_size = MaxBitmapSize > 0 ? MaxBitmapSize : DefaultMaxBitmapSize;
    }
    public event ProgressHandler TransformationProgressed;
    public event CompletionHandler TransformationSucceeded;
    public event CompletionHandler TransformationCanceled;

    private class callback_handler : CommonCallbackHandler
    {
      private AsyncJobExecutor executor;
      public callback_handler(AsyncJobExecutor async_executor, uint MaxInternalThreads, uint CallbackInterval)
        : base(MaxInternalThreads, CallbackInterval) { executor = async_executor; }
      /// <summary>
      /// Blocks the native worker on a synchronous dispatcher call while the derived HandleWarning
      /// decides; declining it marks the executor canceled and stops the job.
      /// </summary>
      public override bool HandleWarning(string warning_message, ResultCode warning_code, IParamsContainer additional_info)
      {
        if (executor.user_canceled) return false;  //Detecting a cancelation as soon as possible.
        return (bool)executor.dispatcher.Invoke(new WPFInterop.WarningHandler((message, code) =>
        {
          if (executor.user_canceled) return false;
          bool decision = executor.HandleWarning(message, code);
          if (!decision) executor.user_canceled = true;
          return decision;
        }), warning_message, warning_code);
      }
      public override bool HandleProgress(float percent_completed)
      {
        if (executor.user_canceled) return false;  //Detecting a cancelation as soon as possible.
        // Posted asynchronously, so the native job never waits for the UI.
        executor.dispatcher.AsyncInvoke(() => { if (executor.TransformationProgressed != null) executor.TransformationProgressed(percent_completed); });
        return true;
      }
    }
    /// <summary>
    /// Raises succeeded or canceled depending on the flag, then clears the flag so the executor can
    /// be started again after a cancelation.
    /// </summary>
    private void on_completion()
    {
      if (!user_canceled) TransformationSucceeded?.Invoke(); else { if (TransformationCanceled != null) TransformationCanceled(); }
      user_canceled = false;
    }
    /// <summary>
    /// Runs on the worker. It builds the full bitmap on a second task while this thread builds the
    /// thumbnail, waits for both, calls ReceiveResult synchronously on the dispatcher, and only
    /// then posts the completion event.
    /// </summary>
    private void complete_execution(ApprovalOptions approval, uint thumb_size, IImageFrame frame_result, IImageMetadata metadata_result)
    {
      if (user_canceled) { dispatcher.AsyncInvoke(() => { this.on_completion(); }); return; }  //Prioritizing cancelation on a multi-core processor.
      this.AsyncBeforeReceive(ref metadata_result, ref frame_result);

      frame_result.GetMetrics(out _, out _, out _, out _);
      Resolution res = (new ResolutionReader(metadata_result)).Resolution;

      /*Processing in parallel is currently only supported when the boths thumbnail and bitmap are being written to
       * simultaneously - it benefits from what seems to be a lock-free frame-to-WriteableBitmap conversion algorithm.*/
      Task<LockedWBitmap> bitmap_task = new Task<LockedWBitmap>(() =>
      {
        // Null when the approval leaves out the bitmap, so ReceiveResult gets a null Bitmap.
        return (approval & ApprovalOptions.Bitmap) != 0 ?
          CreateWBitmap(dispatcher, image_processor, frame_result, res, max_bitmap_size) : null;
      });
      bitmap_task.Start();

      LockedWBitmap wpf_thumbnail = null;
      if ((approval & ApprovalOptions.Thumbnail) != 0)
      {
        wpf_thumbnail = CreateWThumbnail(dispatcher, image_processor, frame_result, res, thumb_size);
      }
      // Result blocks until the bitmap task ends, and rethrows any failure from it wrapped in an
      // AggregateException.
      LockedWBitmap wpf_bitmap = bitmap_task.Result;
      Action receive_result = new Action(() =>
      {
        if (!user_canceled)
        {
          // The frame is passed only when Frame is approved; the bitmaps are unlocked for the GUI
          // here, on the dispatcher thread.
          this.ReceiveResult(metadata_result, (approval & ApprovalOptions.Frame) != 0 ? frame_result : null,
            wpf_bitmap != null ? wpf_bitmap.UnlockForGui() : null, wpf_thumbnail != null ? wpf_thumbnail.UnlockForGui() : null);
        }
      });
      dispatcher.Invoke(receive_result);
      dispatcher.AsyncInvoke(() => { this.on_completion(); });  //Fire the event *after* this.ReceiveResult.
    }
    /// <summary>
    /// Signals a running previous operation to cancel and chains after it whatever its outcome, so
    /// this job never overlaps it.
    /// </summary>
    private void dispatch_job_task(CancelableOperation previous_operation, Action processing_action)
    {
      if (previous_operation != null && previous_operation.CurrentTask != null)
      {
        previous_operation.SignalCancelation();
        job_processing_task = previous_operation.CurrentTask.ContinueWith((Task previous) => { processing_action(); });
      }
      else
      {
        job_processing_task = new Task(processing_action);
        job_processing_task.Start();
      }
    }
    public void StartInplaceExecution(CancelableOperation PreviousOperation, uint ThumbnailSize,
      ApprovalOptions Approval = ApprovalOptions.Approve_All)
    {
      Action action = new Action(() =>
      {
        try
        {
          if (user_canceled) { dispatcher.AsyncInvoke(() => { this.on_completion(); }); return; }
          // The job rewrites m_imageframe and m_metadata themselves, and those are then delivered
          // as the result.
          m_framejob.ExecuteInplace(m_imageframe, m_metadata, handler);
          /*Strangely the dispatcher for the parent thread is not a GUI thread on the top of the stack.*/
          complete_execution(Approval, ThumbnailSize, m_imageframe, m_metadata);
        }
        catch (COMException com_exc)
        {
          // Other COM errors are reported and the flag is cleared. Here the exception is not
          // rethrown, so the task still completes normally.
          if (com_exc.ErrorCode != unchecked((int)0xa0000200))
          {
            dispatcher.AsyncInvoke(() => { this.HandleError(com_exc); });
            user_canceled = false;
          }
          else return;  //Already delivered the cancelation event.
        }
        catch (Exception exc)
        {
          dispatcher.AsyncInvoke(() => { this.HandleError(exc); });
          user_canceled = false;
        }
      });
      dispatch_job_task(PreviousOperation, action);
    }
    public void StartExternExecution(CancelableOperation PreviousOperation, uint ThumbnailSize,
      ApprovalOptions Approval = ApprovalOptions.Approve_All)
    {
      Action action = new Action(() =>
      {
        IImageFrame result_frame = null;
        try
        {
          if (user_canceled) { dispatcher.AsyncInvoke(() => { this.on_completion(); }); return; }
          // TestExecute gives the output size and format, so result_frame can be allocated before
          // ExecuteClone fills it.
          m_framejob.TestExecute(m_imageframe, m_metadata, out uint cl_width, out uint cl_height, out PixelFormat cl_format);
          result_frame = image_processor.CreateImageFrame(cl_width, cl_height, cl_format);
          IImageMetadata final_metadata = image_processor.CreateEmptyImageMetadata();
          m_framejob.ExecuteClone(m_imageframe, m_metadata, result_frame, final_metadata, handler);
          /*Strangely the dispatcher for the parent thread is not a GUI thread on the top of the stack.*/
          complete_execution(Approval, ThumbnailSize, result_frame, final_metadata);
          /*IImageFrame frame_result is not released to Garbage Collector here, because the new frame has emerged as the UI thread has a
           * perceived completion.*/
          if ((Approval & ApprovalOptions.Frame) != 0) result_frame = null;
        }
        catch (COMException com_exc)
        {
          if (com_exc.ErrorCode != unchecked((int)0xa0000200))
          {
            dispatcher.AsyncInvoke(() => { this.HandleError(com_exc); });
            user_canceled = false;
            // Rethrowing faults this task, which a later operation chained after it will see as
            // its predecessor's outcome.
            throw;
          }
          else return;  //Already delivered the cancelation event.
        }
        catch (Exception exc)
        {
          dispatcher.AsyncInvoke(() => { this.HandleError(exc); });
          user_canceled = false;
        }
        finally
        {
          // result_frame is still set when the frame was not approved for delivery or when an
          // error came first, so it is released here; a delivered frame was set to null above.
          if (result_frame != null) {
            if (Marshal.IsComObject(result_frame)) Marshal.ReleaseComObject(result_frame);
          }
          // The source frame is released only when this executor created it from a bitmap; frames
          // supplied by the caller are left alone.
          if (m_cleanup_frame)
          {
            if (Marshal.IsComObject(m_imageframe)) Marshal.ReleaseComObject(m_imageframe);
          }
        }
      });
      dispatch_job_task(PreviousOperation, action);
    }
    public void SignalCancelation() { user_canceled = true; }
    public IHDX4ImageProcessor2 TheImageProcessor { get { return image_processor; } }
    /// <summary>
    /// Called on the worker before any bitmap is built, so a derived class can replace the result
    /// frame or metadata.
    /// </summary>
    protected virtual void AsyncBeforeReceive(ref IImageMetadata Metadata, ref IImageFrame ImageFrame) { }  /*For overriding in derived classes.*/
    /// <summary>
    /// The default accepts every warning; a derived class that returns false cancels the job.
    /// </summary>
    protected virtual bool HandleWarning(string Message, ResultCode WarningCode) { return true; }
    /// <summary>
    /// Called on the dispatcher; ImageFrame, Bitmap and Thumbnail are null for outputs that were
    /// not approved.
    /// </summary>
    protected abstract void ReceiveResult(IImageMetadata Metadata, IImageFrame ImageFrame, WriteableBitmap Bitmap, WriteableBitmap Thumbnail);
    protected abstract void HandleError(Exception Error);
  }
}
