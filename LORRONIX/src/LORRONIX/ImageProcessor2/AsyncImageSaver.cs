/*
 * Writes a series of image frames to storage through a chain of background tasks, and reports
 * progress, warnings, success, cancelation and errors back through a dispatcher. StartSaving
 * creates the first task, which may run after a previous operation that it signals to cancel.
 * SendFrame or SendBitmap each add a continuation that queues one frame, and Finish adds the last
 * continuation, which encodes every queued frame and commits. Each call replaces saving_task with
 * a continuation of it, so the queue is used by one task at a time, in call order.
 */
using LORRONIX.ImageProcessor2.Interop;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static LORRONIX.ImageProcessor2.WPFInterop;

namespace LORRONIX.ImageProcessor2
{
  /// <summary>
  /// Calls must go StartSaving, then any number of SendFrame or SendBitmap calls, then Finish. The
  /// later calls throw InvalidOperationException while saving_task is still null.
  /// </summary>
  public abstract class AsyncImageSaver : CancelableOperation
  {
    protected SafeDispatcher dispatcher;
    private IHDX4ImageProcessor2 image_processor;
    private IImageSerializer image_serializer;
    private ImageFileFormat imagefile_format;
    private float compression_ratio;
    private IMutableStorage data_storage;
    private IImageMetadata global_metadata;
    /// <summary>
    /// Volatile because it is set from the dispatcher side (by SignalCancelation or a declined
    /// warning) and read by the worker tasks and by the native callbacks.
    /// </summary>
    private volatile bool user_canceled = false;
    /// <summary>
    /// Only the file-path constructor sets this. When true, the saver owns data_storage: it closes
    /// it on error or cancelation and commits it on success, while storage passed in by the caller
    /// is never committed here.
    /// </summary>
    private bool autoclose;
    private uint max_thread_count;
    private uint callback_interval;
    protected ICallbackHandler handler;
    /// <summary>
    /// Tail of the task chain; every public step replaces it with a continuation.
    /// </summary>
    private Task saving_task;
    private struct frame_or_bitmap
    {
      public IImageFrame the_frame;
      public IImageMetadata the_metadata;
      public Color? the_background;  //Set to null if function already takes care of the alpha channel.
      public frame_or_bitmap(IImageFrame ImageFrame, IImageMetadata Metadata, Color? Background)
      {
        the_frame = ImageFrame;
        the_metadata = Metadata;
        the_background = Background;
      }
    };
    /// <summary>
    /// Frames wait here until Finish encodes them. The index given to FrameTransmitted is the count
    /// after enqueueing minus one, so the third frame queued gets index 2.
    /// </summary>
    private Queue<frame_or_bitmap> frames_sent = new Queue<frame_or_bitmap>();
    protected abstract void HandleError(Exception Error);
    public Task CurrentTask { get { return saving_task; } }
    public AsyncImageSaver(SafeDispatcher Dispatcher, IHDX4ImageProcessor2 ImageProcessor, IImageSerializer ImageSerializer, ImageFileFormat ImageFileFormat, float CompressionRatio, IMutableStorage DataStorage,
      uint MaxInternalThreads = 2, uint msCallbackInterval = 200, IImageMetadata GlobalMetadata = null)
    {
      dispatcher = Dispatcher;
      image_processor = ImageProcessor;
      image_serializer = ImageSerializer;
      imagefile_format = ImageFileFormat;
      compression_ratio = CompressionRatio;
      data_storage = DataStorage;
      max_thread_count = MaxInternalThreads;
      callback_interval = msCallbackInterval;
      global_metadata = GlobalMetadata;
    }
    /// <summary>
    /// Takes the format from the file extension and opens the file itself, so autoclose is set and
    /// the internal thread count is fixed at two.
    /// </summary>
    public AsyncImageSaver(SafeDispatcher Dispatcher, IHDX4ImageProcessor2 ImageProcessor, float CompressionRatio, Uri FilePath,
      uint msCallbackInterval = 200, IImageMetadata GlobalMetadata = null)
    {
      dispatcher = Dispatcher;
      image_processor = ImageProcessor;
      image_serializer = ImageProcessor.CreateImageSerializer();
      imagefile_format = GetFormatFromPath(FilePath.LocalPath);
      compression_ratio = CompressionRatio;
      data_storage = ImageProcessor.CreateStorageManager().OpenFileForWriting(FilePath.LocalPath, uint.MaxValue, uint.MaxValue, null);
      autoclose = true;
      max_thread_count = 2;
      callback_interval = msCallbackInterval;
      global_metadata = GlobalMetadata;
    }
    public delegate void FrameTransmissionHandler(uint Index, IImageFrame ImageFrame, IImageMetadata Metadata);
    public event FrameTransmissionHandler FrameTransmitted;
    public event ProgressHandler SavingProgressed;
    public event CompletionHandler SavingSucceeded;
    public event CompletionHandler SavingCanceled;
    private void on_canceled() { if (SavingCanceled != null) SavingCanceled(); }
    private void on_frame_transmitted(uint idx, IImageFrame frame, IImageMetadata metadata) { FrameTransmitted?.Invoke(idx, frame, metadata); }
    /// <summary>
    /// Polled between steps. On cancelation it closes owned storage, posts SavingCanceled and
    /// throws, so the current task does not complete normally and each later continuation aborts on
    /// its predecessor's state.
    /// </summary>
    private void check_if_canceled()
    {
      if (user_canceled)
      {
        if (autoclose) data_storage.Close();
        dispatcher.AsyncInvoke(() => { on_canceled(); });
        throw new TaskCanceledException();  //Abort
      }
    }
    private class callback_handler : CommonCallbackHandler
    {
      private AsyncImageSaver save_processor;
      public callback_handler(AsyncImageSaver _save_processor, uint MaxInternalThreads, uint CallbackInterval)
        : base(MaxInternalThreads, CallbackInterval) { save_processor = _save_processor; }
      /// <summary>
      /// Runs on a native worker thread and blocks it on a synchronous dispatcher call while the
      /// derived HandleWarning decides; a false answer marks the saver canceled and is returned to
      /// stop the native work.
      /// </summary>
      public override bool HandleWarning(string warning_message, ResultCode warning_code, IParamsContainer additional_info)
      {
        if (save_processor.user_canceled) return false;  //Detecting a cancelation as soon as possible.
        /*Note that the JPEGXR DLL tries to catch a TaskCancelationException from WPF code.
         * This might become a problem if it is ported to a different language in the future.*/
        return (bool)save_processor.dispatcher.Invoke(new WPFInterop.WarningHandler((message, code) =>
        {
          // Checked again on the dispatcher, because cancelation may have been signaled while the
          // call was waiting in the queue.
          if (save_processor.user_canceled) return false;
          bool decision = save_processor.HandleWarning(message, code);
          if (!decision) save_processor.user_canceled = true;
          return decision;
        }), warning_message, warning_code);
      }
      public override bool HandleProgress(float percent_completed)
      {
        if (save_processor.user_canceled) return false;  //Detecting a cancelation as soon as possible.
        // Posted asynchronously, so the native worker never waits for the UI to handle progress.
        save_processor.dispatcher.AsyncInvoke(() => { save_processor.SavingProgressed?.Invoke(percent_completed); });
        return true;
      }
    }
    public IHDX4ImageProcessor2 TheImageProcessor { get { return image_processor; } }
    /// <summary>
    /// With a running PreviousOperation, this operation signals it to cancel and then runs as its
    /// continuation whatever its outcome, so the two never write at the same time.
    /// </summary>
    public void StartSaving(CancelableOperation PreviousOperation, IImageMetadata GlobalMetadata = null)
    {
      if (saving_task != null) throw new System.InvalidOperationException("AsyncImageLoader.StartProcessing is not allowed to be called more than once!");
      Action saving_action = new Action(() =>
      {
        check_if_canceled();
        try
        {
          handler = new callback_handler(this, max_thread_count, callback_interval);
          WPFInterop.TruncateStorage(data_storage);
        }
        catch (COMException com_exc)
        {
          if (autoclose) data_storage.Close();  //Removes any marks written to the file so far.
          // Only this one COM error code ends the task quietly. Any other COM error is posted to
          // HandleError and rethrown, so the task faults and each later step aborts.
          if (com_exc.ErrorCode != unchecked((int)0xa0000200))
          {
            dispatcher.AsyncInvoke(() => { HandleError(com_exc); });
            throw;
          }
          else return;  //Already delivered the cancelation event.
        }
        catch (Exception exc)
        {
          if (autoclose) data_storage.Close();  //Removes any marks written to the file so far.
          dispatcher.AsyncInvoke(() => { HandleError(exc); });
          throw exc;
        }
        check_if_canceled();
      });
      if (PreviousOperation != null && PreviousOperation.CurrentTask != null)
      {
        PreviousOperation.SignalCancelation();
        saving_task = PreviousOperation.CurrentTask.ContinueWith((Task previous) => { saving_action(); });
      }
      else
      {
        saving_task = new Task(saving_action);
        saving_task.Start();
      }
    }
    public void SignalCancelation() { user_canceled = true; }
    /// <summary>
    /// The frame is captured in a continuation instead of being queued at once, so frames are
    /// queued in call order and only after StartSaving's setup has run.
    /// </summary>
    public void SendFrame(IImageFrame ImageFrame, IImageMetadata Metadata, Color? AlphaBackground = null)
    {
      if (saving_task == null) throw new System.InvalidOperationException("AsyncImageSaver.SendFrame can not be called before AsyncImageSaver.StartProcessing!");
      saving_task = saving_task.ContinueWith((Task previous) =>
      {
        // A canceled or faulted predecessor has already closed and reported; throwing here just
        // carries the abort down the chain.
        if (previous.IsCanceled || previous.IsFaulted) throw new TaskCanceledException();  //Abort
        check_if_canceled();
        try
        {
          frames_sent.Enqueue(new frame_or_bitmap(ImageFrame, Metadata, AlphaBackground));
        }
        catch (Exception exc)
        {
          if (autoclose) data_storage.Close();  //Removes any marks written to the file so far.
          dispatcher.AsyncInvoke(() => { HandleError(exc); });
          throw exc;
        }
        uint frame_index = (uint)(frames_sent.Count - 1);
        check_if_canceled();
        dispatcher.AsyncInvoke(() => { on_frame_transmitted(frame_index, ImageFrame, Metadata); });
      });
    }
    /// <summary>
    /// The bitmap stays locked from this call until the queued continuation has run, so the UI
    /// cannot change its back buffer meanwhile. The continuation's finally block posts the unlock,
    /// so it happens on every exit path.
    /// </summary>
    public void SendBitmap(WriteableBitmap Bitmap, IImageMetadata Metadata, Color? AlphaBackground = null)
    {
      if (saving_task == null) throw new System.InvalidOperationException("AsyncImageSaver.SendBitmap can not be called before AsyncImageSaver.StartProcessing!");
      WriteableBitmap wpf_bitmap = Bitmap;
      // Gives up after 400 ms instead of blocking the calling thread while something else holds
      // the lock.
      if (!wpf_bitmap.TryLock(new Duration(new TimeSpan(0, 0, 0, 0, 400))))
        throw new TimeoutException("WriteableBitmap.TryLock has timed out - verify that the Bitmap is not being used!");
      try
      {
        // Size, stride, pointer and format are read here on the calling thread, because a
        // WriteableBitmap's properties can only be read on the thread that owns it.
        uint width = (uint)wpf_bitmap.PixelWidth, height = (uint)wpf_bitmap.PixelHeight, stride = (uint)wpf_bitmap.BackBufferStride;
        IntPtr buffer = wpf_bitmap.BackBuffer;
        System.Windows.Media.PixelFormat wpf_format = wpf_bitmap.Format;
        saving_task = saving_task.ContinueWith((Task previous) =>
        {
          try
          {
            if (previous.IsCanceled || previous.IsFaulted) throw new TaskCanceledException();  //Abort
            IImageFrame ImageFrame;
            {
              check_if_canceled();
              try
              {
                // The buffer size is height times stride in 64-bit, e.g. 1080 rows with a stride
                // of 7680 bytes gives 8,294,400 bytes.
                ImageFrame = image_processor.CreateImageFrameFromBuffer((UIntPtr)((ulong)height * stride), buffer, stride, width, height, ToHDX4Format(wpf_format));
                check_if_canceled();
                frames_sent.Enqueue(new frame_or_bitmap(ImageFrame, Metadata, AlphaBackground));
              }
              catch (TaskCanceledException) { throw; }  //check_if_canceled has already closed and reported it.
              catch (Exception exc)
              {
                if (autoclose) data_storage.Close();  //Removes any marks written to the file so far.
                dispatcher.AsyncInvoke(() => { HandleError(exc); });
                throw exc;
              }
              uint frame_index = (uint)(frames_sent.Count - 1);
              check_if_canceled();
              dispatcher.AsyncInvoke(() => { on_frame_transmitted(frame_index, ImageFrame, Metadata); });
            }
          }
          finally
          {
            // Unlock is posted to the dispatcher because a WriteableBitmap can only be unlocked on
            // its owning thread.
            dispatcher.AsyncInvoke(() =>
            {
              /*Note that making even a BeginInvoke seems to delay the unlocking of the bitmap more than necessary,
               * without hurting stability at least in debugged builds.*/
              wpf_bitmap.Unlock();
            });
          }
        });
      }
      catch (Exception)
      {
        // Reached only when setting up the continuation fails; the continuation then never runs,
        // so the lock taken above must be released here.
        wpf_bitmap.Unlock();
        throw;
      }
    }
    /// <summary>
    /// Called on the worker for each frame, just before it is handed to the serializer, so a
    /// derived class can replace the frame or metadata.
    /// </summary>
    protected virtual void AsyncBeforeSaving(ref IImageMetadata TheMetadata, ref IImageFrame TheFrame) { }  /*For overriding in derived classes.*/
    /// <summary>
    /// Errors in this last step go to HandleError and are not rethrown, so the final task completes
    /// normally even after a failure or cancelation.
    /// </summary>
    public void Finish()
    {
      if (saving_task == null) throw new System.InvalidOperationException("AsyncImageSaver.Finish can not be called before AsyncImageSaver.StartProcessing!");
      saving_task = saving_task.ContinueWith((Task previous) =>
      {
        if (previous.IsCanceled || previous.IsFaulted) throw new TaskCanceledException();  //Abort
        try
        {
          IParamsContainer save_params = null;
          // Quality parameters are built only for JPEG and JPEG XR; every other format gets null
          // parameters.
          if (imagefile_format == ImageFileFormat.Jpeg || imagefile_format == ImageFileFormat.Jpeg_xr)
          {
            save_params = image_processor.CreateEmptyParamsContainer();
            EncodeCompressionQuality(save_params, compression_ratio);
          }
          var img_transmitter = image_serializer.SaveToStorage(data_storage, imagefile_format, save_params, handler);
          try
          {
            try
            {
              while (frames_sent.Count > 0)
              {
                frame_or_bitmap fob = frames_sent.Dequeue();
                // Set only when this loop creates a replacement frame, so the finally block
                // releases that COM object and not the caller's frame.
                IImageFrame ultimate_frame = null;  //Release any reduced frame afterwards.
                try
                {
                  fob.the_frame.GetMetrics(out uint wdth, out uint hght, out uint strd, out Interop.PixelFormat fmt);
                  // Only plain JPEG flattens alpha onto the given background. The warning goes
                  // through the handler first, and declining it cancels the save before any data
                  // is lost.
                  if (fob.the_background.HasValue && HasAlphaChannel(fmt) && imagefile_format == ImageFileFormat.Jpeg)
                  {
                    if (!handler.HandleWarning("warning: alpha channel loss", ResultCode.WarningAlphaLoss, null)) { user_canceled = true; check_if_canceled(); }
                    ultimate_frame = fob.the_frame = ReduceAlphaChannel(image_processor, fob.the_frame, fob.the_background.Value);
                  }
                  else if (imagefile_format == ImageFileFormat.Bmp || imagefile_format == ImageFileFormat.Gif)
                  {
                    ResolutionReader res_rd = new ResolutionReader(fob.the_metadata);
                    Resolution res = res_rd.Resolution;
                    // For BMP and GIF, pixels are made square by shrinking the axis with the
                    // higher DPI, e.g. DpiX 300 and DpiY 150 give scaleX 0.5 and scaleY 1.
                    if (res.DpiX != res.DpiY)  /*BMP format by default does not respect strong anisotropy.*/
                    {
                      /*Note that form testing, there seems to be no problem encoding JXR or TIFF frames with different horizontal and
                       * vertical resolution, so they aren't handled.*/
                      IJobComposer compose_resizer = image_processor.CreateJobComposer();
                      IAttributeComposer resizer = compose_resizer.AddTransform("resize", null);
                      if (res.DpiX > res.DpiY)
                      {
                        // Replace turns a comma decimal separator from the current culture into a
                        // dot in the attribute value.
                        resizer.SetAttribute("scaleX", (res.DpiY / res.DpiX).ToString().Replace(',', '.'));
                        resizer.SetAttribute("scaleY", "1");
                      }
                      else
                      {
                        resizer.SetAttribute("scaleX", "1");
                        resizer.SetAttribute("scaleY", (res.DpiX / res.DpiY).ToString().Replace(',', '.'));
                      }
                      resizer.SetAttribute("method", "lanczos-smooth");
                      resizer.Commit();
                      IFrameJob resize_job = compose_resizer.Commit();
                      // TestExecute gives the output size and format, so a target frame can be
                      // allocated before ExecuteClone fills it.
                      resize_job.TestExecute(fob.the_frame, fob.the_metadata, out uint new_w, out uint new_h, out Interop.PixelFormat new_f);
                      IImageFrame frame_resized = image_processor.CreateImageFrame(new_w, new_h, new_f);
                      IImageMetadata meta_resized = image_processor.CreateEmptyImageMetadata();
                      resize_job.ExecuteClone(fob.the_frame, fob.the_metadata, frame_resized, meta_resized, handler);
                      ultimate_frame = fob.the_frame = frame_resized; fob.the_metadata = meta_resized;
                    }
                  }
                  AsyncBeforeSaving(ref fob.the_metadata, ref fob.the_frame);
                  img_transmitter.AddFrame(fob.the_metadata, fob.the_frame, null);
                }
                finally
                {
                  // Releases the flattened or resized frame made above once the serializer has
                  // taken it.
                  if (ultimate_frame != null) { if (Marshal.IsComObject(ultimate_frame)) Marshal.ReleaseComObject(ultimate_frame); }
                }
                check_if_canceled();
              }
              // Commits the serializer only after every queued frame has been added.
              img_transmitter.Commit();
            }
            catch (COMException com_exc)
            {
              if (autoclose && !user_canceled) data_storage.Close();  //Removes any marks written to the file so far.
              // A canceled save leaves the file to check_if_canceled or the handler below, which
              // close it; on the cancelation code flow goes on to check_if_canceled, which raises
              // the canceled event.
              if (com_exc.ErrorCode != unchecked((int)0xa0000200)) throw;
            }
          }
          finally { if (Marshal.IsComObject(img_transmitter)) Marshal.ReleaseComObject(img_transmitter); }
          // A cancelation during encoding surfaces here: check_if_canceled closes and reports it,
          // and the outer catch swallows the TaskCanceledException.
          check_if_canceled();

          // Only owned storage is committed; storage supplied by the caller is left open for the
          // caller.
          if (autoclose) data_storage.CommitAndClose();

          dispatcher.AsyncInvoke(() =>
          {
            SavingSucceeded?.Invoke();
          });
        }
        catch (TaskCanceledException) { }  //check_if_canceled has already closed and reported it.
        catch (Exception exc)
        {
          if (autoclose) data_storage.Close();  //Removes any marks written to the file so far.
          dispatcher.AsyncInvoke(() => { HandleError(exc); });
        }
      });
    }
    /// <summary>
    /// The default accepts every warning; a derived class that returns false cancels the save.
    /// </summary>
    protected virtual bool HandleWarning(string Message, ResultCode WarningCode) { return true; }
  }
}
