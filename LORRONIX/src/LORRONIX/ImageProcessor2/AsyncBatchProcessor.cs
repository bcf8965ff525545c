using LORRONIX.ImageProcessor2.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Threading;

using static LORRONIX.ImageProcessor2.WPFInterop;
using static LORRONIX.ImageProcessor2.Interop.NativeImageProcessor2Methods;

using ResultCode = LORRONIX.ImageProcessor2.Interop.ResultCode;
using PixelFormat = LORRONIX.ImageProcessor2.Interop.PixelFormat;
using DCheck = System.Diagnostics.Debug;

using System.Windows.Media;

namespace LORRONIX.ImageProcessor2
{
    /// <summary>
    /// A barebone implementation to perform a batch processing on data source.
    /// Handlers needs override to complete(at least) the approval chain.
    /// </summary>
    /// <remarks>
    /// 이미지 영상의 일괄 처리를 수행하는 가장 최소한의 기능을 제공합니다.
    /// 상속받아 필요한 프로세싱 시점을 처리하는 가상함수를 점차 구현해 나갈 수 있습니다.
    /// </remarks>
    public abstract class AsyncBatchProcessor : CancelableOperation
    {
        #region Common field and properties
        /// <summary>
        /// Protect anything from Workder thread calling a function from the main UI thread.
        /// </summary>
        /// <remarks>
        /// 여기 메서드들은 일관성을 깨지 않는 경우를 제외하고는 100% 워커스레드로 돌아감.
        /// 어쩔수 없는 경우에만 ApproveXXX 함수를 통해 동기화된 UI 스레드 호출..
        /// </remarks>
        protected SafeDispatcher dispatcher;

        /// <summary>
        /// LORRONIX raw object.
        /// </summary>
        /// <remarks>
        /// WPF 객체를 직접 참조할 수 없음.
        /// </remarks>
        IHDX4ImageProcessor2 image_processor;
        /// <summary>
        /// A member LORRONIX interface object.
        /// </summary>
        protected IImageSerializer serializer;
        /// <summary>
        /// A member LORRONIX interface object.
        /// </summary>
        protected IStorageManager storage_manager;

        /// <summary>
        /// Determine the frame job which will applied for being approved by a user code.
        /// </summary>
        /// <remarks>
        /// 내부에서 접근하지 않고,
        /// PreviewGenerator에서 생성하여 ApprovePreview에 전달한 작업을 StartProcessing로 받아옴.
        /// </remarks>
        IFrameJob frame_job;

        /// <summary>
        /// WPF async object.
        /// </summary>
        Task batch_task;

        /// <summary>
        /// Pass a value to use multiple CPU cores.
        /// </summary>
        uint max_thread_count;

        /// <summary>
        /// Callback frequency managing member.
        /// </summary>
        uint callback_interval;
        /// <summary>
        /// Saving options.
        /// </summary>
        ImageFileFormat destination_format;
        /// <summary>
        /// Compression ratio option for JPEG and JPEG-XR formats.
        /// </summary>
        float compression_quality;

        /// <summary>
        /// Is user canceled?
        /// </summary>
        volatile bool user_canceled;

        /// <summary>
        /// The number of approved images of the batch.
        /// </summary>
        volatile int approved_count;
        /// <summary>
        /// Current processing stage in file level.
        /// </summary>
        ProcessStage current_stage;

        /// <summary>
        /// An interface method to access specfic property value from inherited class
        /// </summary>
        public int ApprovedCount
        {
            get
            {
                return approved_count;
            }
        }

        /// <summary>
        /// Source file's path candidate.
        /// </summary>
        public struct BatchItem
        {
            /// <summary>
            /// A source path of a image file.
            /// </summary>
            public Uri FilePath;
            /// <summary>
            /// An additional relative path measured from DestinationFolderPath.
            /// </summary>
            /// <value>
            /// inside D:\SourceImageFolder (dest_path = D:\DestinationFolder):
            ///     L_ photoSet01
            ///         - house.bmp      (FilePath)
            ///         - house.jpg      (RelativeFolderPath = "photoSet01")
            /// </value>
            public string RelativeFolderPath;

            /// <summary>
            /// An object reference to pass a user defined value.
            /// </summary>
            public object Context;

            /// <summary>
            /// Constructor
            /// </summary>
            public BatchItem(Uri FilePath_,
                string RelativeFolderPath_ = null, object Context_ = null)
            {
                this.FilePath = FilePath_;
                this.RelativeFolderPath = RelativeFolderPath_;
                this.Context = Context_;
            }
        }

        /// <summary>
        /// Processing stage of a file.
        /// </summary>
        public enum ProcessStage
        {
            Loading,
            Transforming,
            Saving,
        }

        /// <summary>
        /// An approved file's information for the processing.
        /// </summary>
        struct ImageFileInfo
        {
            public Uri SourcePath;
            public ImageFileFormat SourceFormat;
            public IFrameJob FrameJob;
            public Uri DestinationPath;
            public ImageFileFormat DestinationFormat;
            public object Context;

            /// <summary>
            /// Constructor
            /// </summary>
            public ImageFileInfo(Uri _SourcePath, ImageFileFormat _SourceFormat, IFrameJob _FrameJob,
                Uri _DestinationPath, ImageFileFormat _DestinationFormat)
            {
                this.SourcePath = _SourcePath;
                this.SourceFormat = _SourceFormat;
                this.FrameJob = _FrameJob;
                this.DestinationPath = _DestinationPath;
                this.DestinationFormat = _DestinationFormat;
            }
        }

        /// <summary>
        /// Runs on the worker thread. Files are handled strictly one after another in queue order,
        /// and the item number passed to callbacks is the position in the approved queue, not in
        /// the original candidate list.
        /// </summary>
        void process_files(Queue<ImageFileInfo> ApprovedFiles, Uri DestinationFolderPath)
        {
            int total_count = ApprovedFiles.Count;
            for (int i = 0; i < total_count; ++i)
            {
                var the_file = ApprovedFiles.Dequeue();
                int item = i;

                // do this file
                var source_storage = storage_manager.OpenFileForReading(the_file.SourcePath.LocalPath);

                bool should_close = false;
                try
                {
                    // Cancellation is checked after the storage is opened and inside the try, so
                    // that the finally block below still closes it.
                    if (user_canceled) throw new TaskCanceledException();
                    current_stage = ProcessStage.Loading;
                    var file_size = GetStorageSize(source_storage);
                    var priority_is_raw_loader = true;
                    bool need_metadata = true;
                    // ApproveLoading runs synchronously on the UI thread; returning false skips
                    // the file silently, with no error notice and no deletion.
                    if ((bool)dispatcher.Invoke(new ApproveDelegate(() => ApproveLoading(the_file.SourcePath, the_file.SourceFormat, file_size, out need_metadata, ref priority_is_raw_loader))))
                    {
                        var local_receiver = new image_receiver(this, i,
                            the_file.SourcePath, the_file.DestinationPath, the_file.DestinationFormat, the_file.Context) { FrameJob = the_file.FrameJob };
                        try
                        {
                            serializer.LoadFromStorage(source_storage,
                                the_file.SourceFormat,
                                need_metadata,
                                local_receiver,
                                null, new callback_handler(this, the_file.SourcePath, i, ProcessStage.Loading));
                            if (user_canceled) throw new TaskCanceledException();

                            // The transmitter is committed before the output storage; the saved
                            // data has to be flushed into the storage before that storage is
                            // committed and closed.
                            if (local_receiver.Transmitter != null)
                            {
                                local_receiver.Transmitter.Commit();
                                local_receiver.Transmitter = null;
                            }

                            if (local_receiver.OutputStorage != null)
                            {
                                local_receiver.OutputStorage.CommitAndClose();
                                local_receiver.OutputStorage = null;
                            }

                            // FileItemCompleted fires only after both commits succeed, so a
                            // listener never sees a file that was not fully written.
                            dispatcher.AsyncInvoke(
                                new Action(() => FileItemCompleted?.Invoke(item, the_file.SourcePath, the_file.DestinationPath)));
                        }
                        finally
                        {
                            // OutputStorage is still set here only if CommitAndClose was not
                            // reached, so should_close marks a partial output file that the catch
                            // blocks below delete.
                            should_close = local_receiver.OutputStorage != null;

                            if (local_receiver.Transmitter != null)
                                if (Marshal.IsComObject(local_receiver.Transmitter)) Marshal.ReleaseComObject(local_receiver.Transmitter);

                            // block file access
                            if (should_close) local_receiver.OutputStorage.Close();
                        }
                    }
                }
                catch (TaskCanceledException)
                {
                    // A cancelled item leaves no partial destination file; the cancellation is
                    // rethrown so StartProcessing reports BatchCanceled instead of an item error.
                    if (should_close) File.Delete(the_file.DestinationPath.LocalPath);
                    throw;
                }
                catch (Exception exc)
                {
                    if (should_close) File.Delete(the_file.DestinationPath.LocalPath);
                    // A native operation aborted by a callback that returned false is a
                    // cancellation of the batch, not an item error.
                    if ((exc as COMException)?.ErrorCode == -1610612224) throw new TaskCanceledException();
                    // Returning false from HandleItemError stops the remaining files, but the
                    // batch still ends through BatchSucceeded because break leaves the loop
                    // without throwing.
                    if (!(bool)dispatcher.Invoke(new ApproveDelegate(() => HandleItemError(the_file.SourcePath, the_file.DestinationPath, current_stage, exc))))
                        break;
                }
                finally
                {
                    // 이 파일을 처리했다면 혹시 읽기/쓰기 파일에 대한 핸들을 가지고 있을 수 있으니 해제.
                    if (source_storage != null) source_storage.Close();
                }

                // Progress uses the zero-based index, so the last file reports (n-1)*100/n, for
                // example 75 for four files, never 100; completion is signalled by BatchSucceeded.
                dispatcher.AsyncInvoke(
                    new Action(() => BatchOverallProgressed?.Invoke((float)(item * 100) / total_count)));
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// The callback interval is in milliseconds and defaults to 200; it is passed, together
        /// with the thread count, to every callback handler.
        /// </summary>
        public AsyncBatchProcessor(SafeDispatcher Dispatcher, IHDX4ImageProcessor2 ImageProcessor,
            uint msCallbackInterval = 200)
        {
            this.dispatcher = Dispatcher;
            this.image_processor = ImageProcessor;
            this.serializer = ImageProcessor.CreateImageSerializer();
            this.storage_manager = ImageProcessor.CreateStorageManager();

            this.callback_interval = msCallbackInterval;
        }
        #endregion

        #region Asynchronous jobs methods
        /// <summary>
        /// Start processing the batch.
        /// </summary>
        /// <param name="PreviousOperation">A previous operation which should be stopped.</param>
        /// <param name="FilePathCandidateList">The list of the file path of the photo source.</param>
        /// <param name="DestinationFolderPath">Destination folder path.</param>
        /// <param name="DestinationFormat">Saving file format.</param>
        /// <param name="CompressionQuality">Saving compression ratio.</param>
        public void StartProcessing(CancelableOperation PreviousOperation,
            BatchItem[] FilePathCandidateList,
            IFrameJob FrameJob,
            Uri DestinationFolderPath, ImageFileFormat DestinationFormat,
            bool PreventFromEnteringSleep,
            float CompressionQuality,
            uint MaxThreadCount = 8U)
        {
            // Pass member properties
            this.frame_job = FrameJob;
            this.destination_format = DestinationFormat;
            this.compression_quality = CompressionQuality;
            this.max_thread_count = MaxThreadCount;

            var async_action = new Action(() =>
            {
                // Internal - declare it inside of local anonymous function
                //      because we are in the worker thread.
                var bg_manager = (IBackgroundThreadManager)this.image_processor;
                bg_manager.SetThreadPriorityAsBackgroundWorker();
                uint base_sleep_state = 0;
                if (PreventFromEnteringSleep)
                    base_sleep_state = bg_manager.PreventFromEnteringSleep();
                try
                {
                    // A subclass may replace the candidate array before approval; the loop below
                    // reads whatever array this leaves.
                    AsyncBeforeApprovalLoop(ref FilePathCandidateList);

                    // Comes here from a backgorund thread.
                    var approved_files = new Queue<ImageFileInfo>();
                    for (int i = 0; i < FilePathCandidateList.Length; ++i)
                    {
                        string source_path = FilePathCandidateList[i].FilePath.LocalPath;
                        var estimated_source_format = GetFormatFromPath(source_path); // predicted value
                        var suggested_frame_job = FrameJob;
                        // The destination has no extension here; it is the destination folder,
                        // optionally the relative folder, and the source file name without its
                        // extension, so "house.bmp" becomes
                        // "D:\DestinationFolder\photoSet01\house". Any extension has to come from
                        // the approval handler.
                        var suggested_dest_uri = FilePathCandidateList[i].RelativeFolderPath == null
                            ? new Uri(Path.Combine(DestinationFolderPath.LocalPath, Path.GetFileNameWithoutExtension(source_path)))
                            : new Uri(Path.Combine(DestinationFolderPath.LocalPath, FilePathCandidateList[i].RelativeFolderPath, Path.GetFileNameWithoutExtension(source_path)));
                        var dest_format = DestinationFormat;

                        if ((bool)dispatcher.Invoke(new ApproveDelegate(() =>
                            ApproveSourceAndDestination(FilePathCandidateList[i].FilePath,
                                ref estimated_source_format,
                                ref suggested_frame_job,
                                ref suggested_dest_uri,
                                ref dest_format,
                                FilePathCandidateList[i].Context))))
                        {
                            // CreateDirectory returns if it is existing path
                            Directory.CreateDirectory(Path.GetDirectoryName(suggested_dest_uri.LocalPath));
                            approved_files.Enqueue(
                                new ImageFileInfo(FilePathCandidateList[i].FilePath,
                                    estimated_source_format, suggested_frame_job, suggested_dest_uri, dest_format) { Context = FilePathCandidateList[i].Context });
                        }
                    }

                    // Set before processing begins so ApprovedCount already gives the total of
                    // approved files while files are processed.
                    approved_count = approved_files.Count;

                    process_files(approved_files, DestinationFolderPath);

                    dispatcher.AsyncInvoke(new Action(() => BatchSucceeded?.Invoke()));
                }
                catch (COMException com_exc)
                {
                    // The exception that process aborted from user cancel
                    if (com_exc.ErrorCode != -1610612224)
                        dispatcher.AsyncInvoke(new Action(() => HandleBatchError(com_exc)));
                }
                catch (TaskCanceledException)
                {
                    dispatcher.AsyncInvoke(new Action(() => BatchCanceled?.Invoke()));
                }
                catch (Exception exc)
                {
                    dispatcher.AsyncInvoke(new Action(() => HandleBatchError(exc)));
                }
                finally
                {
                    // Sleep prevention and thread priority are restored in every outcome,
                    // including cancellation and errors, because they are set on the worker thread
                    // itself.
                    if (PreventFromEnteringSleep)
                        bg_manager.ResetSleepEnteringPrevention(base_sleep_state);
                    bg_manager.ResetThreadPriorityToForeground();
                }
            });

            // If we have previous operation, wait for its end
            if (PreviousOperation != null && PreviousOperation.CurrentTask != null)
            {
                // Cancellation is a flag polled by the workers, so the previous task can still be
                // running when the continuation is chained.
                PreviousOperation.SignalCancelation();

                // The new batch starts only after the previous task ends, whether that task
                // completed, faulted or was cancelled; batch_task then refers to the continuation.
                this.batch_task = PreviousOperation.CurrentTask.ContinueWith((Task previous) => async_action());
                return;
            }

            this.batch_task = new Task(async_action);
            this.batch_task.Start();
        }
        #endregion

        #region Virtual functions
        /// <summary>
        /// 파일 경로 리스트를 이용하여 파일 스트림을 가져오지 않고 내부 메커니즘을 작동한다.
        /// </summary>
        /// <remarks>
        /// StorageManager 객체로 파일을 열고 스트림을 얻어서 사용하는 기본 메커니즘을 진행할 수도 있지만
        /// 다른 옵션을 도입하려면 현재의 메커니즘에 변형을 해주어야 한다. 이를 위해서 StorageManager를 사용하지 않고
        /// 로딩 단계에서 사용할 스트림을 얻어오기 전에 전처리가 필요하면 이 메서드를 오버라이드 해야 한다.
        /// 예를 들어 EdgeEnchancingJob에서는 처리 전 Black-White 영상으로 변형하는 과정을 거쳐야 하므로 오버라이드했다.
        /// </remarks>
        protected virtual void AsyncBeforeApprovalLoop(ref BatchItem[] FilePathCandidateList) { }
        /// <summary>
        /// 이미지 로딩 직전에 실행되며, 검사 대상 이미지 파일의 정보를 이용하여 로딩 단계의 실행 가부를 결정한다.
        /// </summary>
        /// <remarks>
        /// * 정상적인 이미지인지 파일 정보를 이용하여 결정하는 기능은 없습니다. 이미지 파일이 아닌 잘못된 파일이 여기까지 왔을 수도 있습니다.
        /// * 로딩 단계 진행 여부를 확인하는 기능이 필요하다면 구현하시면 됩니다. 구현 생략하면 항상 로딩 과정은 진행됩니다.
        /// * 로딩 단계에서 메타데이터에 대한 로딩 여부를 선택할 수 있습니다. 메타데이터가 필요 없을 경우 로딩 과정에서 제외하여
        ///     처리 속도를 향상할 수 있습니다. 기본 로딩 과정에서 메타데이터를 처리하므로 링크시키고자 할 때는 이 속도 향상 방법을
        ///     사용합니다.
        /// </remarks>
        protected virtual bool ApproveLoading(Uri SourcePath, ImageFileFormat SourceFileFormat, ulong FileSize, out bool LoadMetadata, ref bool PrioterizeRawLoader)
        {
            LoadMetadata = true;
            return true;
        }

        /// <summary>
        /// 로딩된 서로 다른 포맷의 이미지 프레임을 액세스하는 기회를 제공한다.
        /// </summary>
        /// <returns>true for processing this image frame ohterwise false</returns>
        protected virtual bool ApproveLoadingFrame(Uri SourcePath, uint Index,
            uint Width, uint Height, PixelFormat HDX4PixelFormat, IImageMetadata ImageMetadata)
        {
            // Multi-frame output is kept only for GIF and TIFF; for every other format only frame
            // 0 is approved by default.
            return destination_format == ImageFileFormat.Gif
                || destination_format == ImageFileFormat.Tiff
                || Index == 0; // 저장 포맷이 GIF, TIFF 포맷이거나 첫번째 페이지의 경우 승인
        }

        /// <summary>
        /// 작업을 실행하는 Transformation 단계 직전에 필요한 경우 구현하여 작업 실행 직전에 속성을 변형시킬 수 있습니다.
        /// </summary>
        /// <param name="TheMetadata">현재 프레임의 이미지 메타데이터 객체</param>
        /// <param name="TheFrame">현재 프레임의 이미지 프레임 객체</param>
        /// <remarks>
        /// GIF 포맷의 경우 글로벌 메타데이터가 프레임 보다 먼저 나오므로, 이와 같이 변경 가능한 구조체가 메서드 내에서
        /// 변경되지 않는 한, 호출 횟수는 여러번이지만 처음 호출된 값이 변하지 않는 것을 주의하시기 바랍니다.
        /// </remarks>
        protected virtual void AsyncBeforeJobExecution(ref IImageMetadata TheMetadata, ref IImageFrame TheFrame) { }

        /// <param name="SourcePath">현재 프레임의 원본 파일 경로</param>
        /// <param name="Index">0-based 이미지 프레임 인덱스</param>
        /// <param name="ImageFrame">이미지 프레임 컨테이너</param>
        /// <param name="ImageMetadata">이미지 프레임의 메타데이터</param>
        /// <returns>true for using processed image frame otherwise false</returns>
        protected virtual bool ApproveJobExecution(Uri SourcePath,
            uint Index, IImageFrame ImageFrame, IImageMetadata ImageMetadata, ref IFrameJob FrameJob)
            => true;

        protected virtual void AsyncAfterJobExecution(ref IImageMetadata TheMetadata, ref IImageFrame TheFrame) { }
        /// <summary>
        /// 파일 저장을 승인하면서 저장을 위한 몇 가지 옵션을 제공할 수 있는 기회를 제공한다.
        /// </summary>
        /// <remarks>
        /// 이 함수로 제공되는 사용자가 임의로 변경 할 수 있는 매개 변수는 다음과 같습니다.
        /// DestinationPath: 이미지가 저장될 위치
        /// <para>DestinationFileFormat: 저장될 이미지 포맷</para>
        /// <para>CompressionRatio: 저장될 이미지의 압축률</para>
        /// <para>GlobalMetadata: GIF 포맷에 사용될 글로벌 메타데이터</para>
        /// <para>Context: 사용자 정의 변수를 다룰 수 있으며, BatchItem의 Context의 값을 통해 전해집니다.</para>
        /// </remarks>
        /// <param name="SourcePath">원본 파일의 경로</param>
        /// <param name="DestinationPath">(입/출력)대상 파일의 경로</param>
        /// <param name="DestinationFileFormat">(입/출력)대상 파일의 포맷</param>
        /// <param name="CompressionRatio">(입/출력)대상 파일의 압축률</param>
        /// <param name="GlobalMetadata">(입/출력)GIF 포맷의 글로벌 메타데이터</param>
        /// <param name="Context">사용자 지정 변수</param>
        /// <returns>처리할 경우 true, 그렇지 않으면 자연히 모든 처리가 종료되고 다음 파일을 처리 함</returns>
        protected virtual bool ApproveSaving(Uri SourcePath, ref Uri DestinationPath,
            ref ImageFileFormat DestinationFileFormat, ref float CompressionRatio, IImageMetadata GlobalMetadata, object Context)
            => true;

        /// <param name="SourcePath">원본 파일의 경로</param>
        /// <param name="DestinationPath">대상 파일의 경로</param>
        /// <param name="Index">0-based 이미지 프레임 인덱스</param>
        /// <param name="TheMetadata">(입/출력)처리에 사용될 이미지 메타데이터</param>
        /// <param name="TheFrame">(입/출력)처리에 사용될 실제 이미지 프레임</param>
        /// <param name="BackgroundAlpha">(입/출력)알파 문제 처리를 위한 배경색 지정</param>
        protected virtual bool ApproveSavingFrame(Uri SourcePath, Uri DestinationPath,
            uint Index, ref IImageMetadata TheMetadata, ref IImageFrame TheFrame,
            ref Color? BackgroundAlpha)
            => true;

        #endregion

        public event ProgressHandler BatchOverallProgressed;
        /// <param name="ItemNumber">현재 처리 중인 고유 번호</param>
        /// <param name="PathInfo">현재 처리 중인 파일 경로</param>
        /// <param name="Stage">현재 처리 단계</param>
        /// <param name="ProgressPercent">현재 처리 단계의 진척률 0.00 - 100.00%</param>
        public event StageProgressHandler FileItemProgressed;
        public delegate void StageProgressHandler(int ItemNumber, Uri PathInfo,
            ProcessStage Stage, float ProgressPercent);
        /// <param name="ItemNumber">처리 완료된 항목 번호(발생 순으로 작업 종료되기 때문에 파일 순서와 다를 수 있음)</param>
        /// <param name="SourcePath">원본 파일의 경로</param>
        /// <param name="DestinationPath">대상 파일의 경로</param>
        public event FileCompletionHandler FileItemCompleted;
        public delegate void FileCompletionHandler(int ItemNumber, Uri SourcePath, Uri DestinationPath);

        #region Interface handler properties
        /// <summary>
        /// An interface to access from derived classes.
        /// </summary>
        public Task CurrentTask
        {
            get { return this.batch_task; }
        }

        /// <summary>
        /// A trigger to cancel a running process.
        /// </summary>
        public void SignalCancelation()
        {
            // Sets the flag only; every loop and callback polls it, and it is never reset, so an
            // instance can run its batch once.
            this.user_canceled = true;
        }
        /// <summary>
        /// An interface to access IHDX4ImageProcessor2 from an external pipeline. Pass this object
        /// to create PreviewGenerator instance.
        /// </summary>
        public IHDX4ImageProcessor2 TheImageProcessor
        {
            get { return this.image_processor; }
        }

        public event CompletionHandler BatchSucceeded;
        public event CompletionHandler BatchCanceled;

        /// <summary>
        /// 처리 과정 중 사용자 핸들러 구현 부의 승인 여부를 돌려주지 않은 발생할 수 있는 오류 상황을 조치를 위해서 존재합니다.
        /// (즉, 상황을 알리고 즉시 처리 중단)
        /// </summary>
        /// <param name="SourcePath">Path for the target image file</param>
        /// <param name="DestinationPath">Path for the destination of save</param>
        /// <param name="Error">Error information for the process step</param>
        /// <remarks>
        /// 이 함수는 모든 비 칼럼 변수를 통해 상태를 확인할 수 없고,
        /// 구조체로 전달된 Context, Tag 변수나 ProcessStage를 활용한다.
        /// 이 핸들러로 들어오는 시점은 다음과 같다.
        /// * 구체적인 처리 요청이 들어오기 직전(승인하지 않으면 현재 이미지를 처리하지 않고 다음 이미지로 넘어감)
        /// 즉 원본 파일의 불러오기 시작, 대상 파일의 저장 시작, 진행 단계로 넘오는 각 시점.
        /// * 스레드가 충돌하거나, 디바이스에 액세스 하다가 단순한 Access Deined 예외가 발생한 경우
        ///     원본 파일이 손상되었거나, 속도 문제 등 다른 문제로 파일이 열리지 않은 경우
        /// 각각의 예제는 파일 손상, 원본 폴더에 대한 쓰기 작업 후 대상 폴더에 대한 액세스가 늦어진 경우
        ///     속도 문제로 파일이 열리지 않은 경우가 될 수 있음
        /// </remarks>
        protected abstract bool ApproveSourceAndDestination(Uri SourcePath,
            ref ImageFileFormat EstimatedSourceImageFormat,
            ref IFrameJob SuggestedJob,
            ref Uri DestinationPath, ref ImageFileFormat DestinationFormat,
            object Context);

        protected abstract bool HandleItemError(Uri SourcePath, Uri DestinationPath, ProcessStage Stage, Exception Error);

        protected abstract void HandleBatchError(Exception Error);
        #endregion

        protected virtual bool HandleWarning(int ItemNumber, Uri PathInfo,
            ProcessStage Stage, string Message, ResultCode WarningCode)
            => true;

        #region Callback handler
        class callback_handler : CommonCallbackHandler
        {
            AsyncBatchProcessor batch_processor;
            Uri path_info;
            int item_number;
            ProcessStage process_stage;

            public callback_handler(AsyncBatchProcessor _batch_processor, Uri PathInfo, int _item_number, ProcessStage _process_stage)
                : base(_batch_processor.max_thread_count, _batch_processor.callback_interval)
            {
                this.batch_processor = _batch_processor;
                this.path_info = PathInfo;
                this.item_number = _item_number;
                this.process_stage = _process_stage;
            }

            #region ICallbackHandler implementation
            public override bool HandleProgress(float estimate_percent)
            {
                // Returning false from a progress callback is how cancellation reaches the native
                // loader, transformer and saver.
                if (batch_processor.user_canceled) return false;
                batch_processor.dispatcher.AsyncInvoke(
                    new Action(() => batch_processor.FileItemProgressed?.Invoke(item_number, path_info,
                            process_stage, estimate_percent)));
                return true;
            }

            public override bool HandleWarning(string warning_message, ResultCode warning_code, IParamsContainer additional_info)
            {
                if (batch_processor.user_canceled) return false;
                // Warnings block the worker until the UI handler answers, and false aborts the
                // native operation.
                return (bool)batch_processor.dispatcher.Invoke(
                        new WarningHandler((string message, ResultCode code) =>
                             batch_processor.HandleWarning(item_number, path_info, process_stage, message, code)), new object[] { warning_message, warning_code });
            }
            #endregion
        }
        #endregion
        #region Image receiver
        class image_receiver : IImageReceiver
        {
            AsyncBatchProcessor batch_processor;
            Uri source_path;
            Uri destination_path;
            object context;
            ImageFileFormat destination_format;
            IImageMetadata last_metadata; // for individual metadata
            IImageMetadata global_metadata; // a half global metadata for gif format
            IParamsContainer compress_params;
            int item_number;

            ICallbackHandler save_handler;

            public IMutableStorage OutputStorage;
            public IImageTransmitter Transmitter;
            public IFrameJob FrameJob;

            /// <summary>
            /// Constructor
            /// </summary>
            public image_receiver(AsyncBatchProcessor _batch_processor, int ItemNumber,
                Uri SourcePath, Uri DestinationPath, ImageFileFormat DestinationFormat, object Context = null)
            {
                this.batch_processor = _batch_processor;
                this.source_path = SourcePath;
                this.destination_path = DestinationPath;
                this.destination_format = DestinationFormat;
                this.item_number = ItemNumber;
                this.context = Context;

                // Compression parameters exist only for JPEG and JPEG-XR; other formats are saved
                // with null parameters.
                if (destination_format == ImageFileFormat.Jpeg ||
                    destination_format == ImageFileFormat.Jpeg_xr)
                {
                    compress_params = batch_processor.image_processor.CreateEmptyParamsContainer();
                    EncodeCompressionQuality(compress_params, _batch_processor.compression_quality);
                }
            }

            public bool ApproveFrame(uint Index, uint Width, uint Height, PixelFormat Format, IImageMetadata Metadata, IParamsContainer AdditionalInfo)
            {
                if (batch_processor.user_canceled) return false;
                last_metadata = Metadata;

                return (bool)batch_processor.dispatcher.Invoke(new ApproveDelegate(() =>
                    batch_processor.ApproveLoadingFrame(source_path, Index, Width, Height, Format, Metadata)));
            }

            // deserializer module create and push an image frame for each image when a frame is ready for processing
            public void ReceiveFrame(uint Index, IImageFrame ImageFrame)
            {
                try
                {
                    if (batch_processor.user_canceled) return;
                    // I don't want to use mix-up but this one might not be a bad one
                    var the_job = this.FrameJob;

                    // current_stage is shared with process_files so that HandleItemError is told
                    // the stage where the failure happened.
                    batch_processor.current_stage = ProcessStage.Transforming;

                    if ((bool)batch_processor.dispatcher.Invoke(new ApproveDelegate(() =>
                        batch_processor.ApproveJobExecution(this.source_path, Index,
                            ImageFrame, this.last_metadata, ref the_job))))
                    {
                        if (batch_processor.user_canceled) return;
                        // The Before and After hooks run on the worker thread, not through the
                        // dispatcher, and only for frames whose job execution was approved.
                        batch_processor.AsyncBeforeJobExecution(ref this.last_metadata, ref ImageFrame);

                        // The job changes the frame in place; the transforming callback carries no
                        // path.
                        the_job.ExecuteInplace(ImageFrame, this.last_metadata,
                            new callback_handler(this.batch_processor, null, item_number, ProcessStage.Transforming));

                        batch_processor.AsyncAfterJobExecution(ref this.last_metadata, ref ImageFrame);
                        if (batch_processor.user_canceled) return;
                    }

                    batch_processor.current_stage = ProcessStage.Saving;

                    // Non-JPEG formats get 1 as the suggested ratio, so for them any value the
                    // subclass returns that differs from compression_quality still builds no new
                    // parameters.
                    var compress_ratio =
                        this.destination_format == ImageFileFormat.Jpeg ||
                        this.destination_format == ImageFileFormat.Jpeg_xr
                        ? batch_processor.compression_quality : 1f;

                    // The saver is created only for the first approved frame of a file; later
                    // frames reuse the same Transmitter and are appended to it, so ApproveSaving
                    // runs at most once per file.
                    if (Transmitter == null && (bool)batch_processor.dispatcher.Invoke(new ApproveDelegate(() =>
                        batch_processor.ApproveSaving(this.source_path, ref destination_path, ref this.destination_format, ref compress_ratio,
                            this.destination_format == ImageFileFormat.Gif ? this.global_metadata : null, this.context))))
                    {
                        var use_compress_params = compress_params;
                        // A new parameter container is built only when the subclass changed the
                        // ratio and the format is JPEG or JPEG-XR; otherwise the container
                        // prepared in the constructor is reused, and it is null for every other
                        // format.
                        if (compress_ratio != batch_processor.compression_quality)
                        {
                            // user changed the value
                            if (this.destination_format == ImageFileFormat.Jpeg ||
                                this.destination_format == ImageFileFormat.Jpeg_xr)
                            {
                                use_compress_params = batch_processor.image_processor.CreateEmptyParamsContainer();
                                EncodeCompressionQuality(use_compress_params, compress_ratio);
                            }
                        }

                        // path is referenced placeholder so we will not dispose it
                        this.OutputStorage = batch_processor.storage_manager.OpenFileForWriting(this.destination_path.LocalPath);
                        if (batch_processor.user_canceled) return;

                        // Truncate
                        var pipe = this.OutputStorage.UseStream();
                        try
                        {
                            // Opening for writing may leave old bytes in an existing destination
                            // file; truncating to zero keeps a shorter result from carrying the
                            // tail of the previous file.
                            pipe.PutSize(0); // truncate to zero length
                        }
                        finally
                        {
                            if (Marshal.IsComObject(pipe)) Marshal.ReleaseComObject(pipe);
                        }
                        this.save_handler = new callback_handler(batch_processor,
                                destination_path, item_number, ProcessStage.Saving);

                        // host(caller) side indeed saved it
                        this.Transmitter = batch_processor.serializer.SaveToStorage(this.OutputStorage, this.destination_format, use_compress_params, this.save_handler);
                        if (batch_processor.user_canceled) return;
                    }

                    if (Transmitter != null)
                    {
                        Color? alpha_background = null; // for warning alpha loss

                        if ((bool)batch_processor.dispatcher.Invoke(new ApproveDelegate(() =>
                        batch_processor.ApproveSavingFrame(this.source_path, this.destination_path, Index,
                            ref this.last_metadata, ref ImageFrame, // changable parameters
                            ref alpha_background))))
                        {
                            uint width, height, stride;
                            PixelFormat format;
                            ImageFrame.GetMetrics(out width, out height, out stride, out format);

                            // The alpha channel is flattened only for JPEG output, only when the
                            // subclass supplied a background colour and only when the pixel format
                            // carries alpha; declining the warning cancels the whole batch, not
                            // just this file.
                            if (alpha_background != null && destination_format == ImageFileFormat.Jpeg && HasAlphaChannel(format))
                            {
                                if (!save_handler.HandleWarning("warning: alpha channel loss", ResultCode.WarningAlphaLoss, null))
                                    throw new TaskCanceledException();

                                ImageFrame = ReduceAlphaChannel(batch_processor.image_processor, ImageFrame, (Color)alpha_background);
                            }

                            this.Transmitter.AddFrame(this.last_metadata, ImageFrame, null);
                        }

                        if (batch_processor.user_canceled) return;
                    }
                }
                finally
                {
                    // 사용자 코드에서 프레임을 변경하지 않았다면 이 프레임은 반드시 제거되어야 합니다.
                    // 직렬기가 도중에 오류를 발생시키면 작업 파일이 남아서 COM 객체를 해제하지 않는 한
                    // 이미지 처리 엔진에서는 계속 파일 핸들을 유지합니다(STG_E_SHAREVIOLATION(0x80030020) STG_E_ACCESSDENIED(0x80070005)).
                    if (Marshal.IsComObject(ImageFrame)) Marshal.ReleaseComObject(ImageFrame);
                }
            }

            public void ReceiveGlobalInfo(uint TotalFrameCount, IImageMetadata GlobalMetadata)
            {
                // For GIF the global metadata comes before the frames, so it is stored here and
                // passed to ApproveSaving when the first frame is saved.
                this.global_metadata = GlobalMetadata;
            }
        }
        #endregion
    }
}
