using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace LORRONIX.ImageProcessor2
{
    /// <summary>
    /// Values are powers of two so they combine as bit flags, for example Frame | Thumbnail gives
    /// 5; None (0) selects nothing, so adding a member needs the next unused bit, 8.
    /// </summary>
    public enum ApprovalOptions : int
    {
        None = 0,
        Frame = 1,
        Bitmap = 2,
        Thumbnail = 4,
        RequestFormatConversion = 8,
        NoColorConversion = 16,
        Reject = None,
        Approve_All = Frame | Bitmap | Thumbnail,
        AsWPF = Frame | Bitmap | Thumbnail,
        ApproveNative = Frame,
        ApproveLandscapePortrait = Bitmap,
    }

    /// <summary>
    /// An operation that runs as a task and can be asked to cancel.
    /// </summary>
    public interface CancelableOperation
    {
        /// <summary>
        /// Only a request: the running Task decides when to stop, so callers still need to await or
        /// observe CurrentTask afterwards.
        /// </summary>
        void SignalCancelation();

        /// <summary>
        /// The processor instance the operation was started on, exposed so follow-up calls go to
        /// the same engine.
        /// </summary>
        Interop.IHDX4ImageProcessor2 TheImageProcessor { get; }

        /// <summary>
        /// The task doing the work; await it after SignalCancelation to know when the operation has
        /// actually finished.
        /// </summary>
        Task CurrentTask { get; }
    }

    namespace Interop
    {
        /// <summary>
        /// A bunch of constants because "using" operation is not supported in CLI/MC++ directly.
        /// </summary>
        enum Constants : uint
        {
            /// <summary>
            /// Lets the implementation choose.
            /// </summary>
            AutomaticSize = uint.MaxValue,
            /// <summary>
            /// Default index of image frames.
            /// zero is not a safe default
            /// since it would always pick the first
            /// image as thumbnail regardless of size!
            /// </summary>
            DefaultThumbnailFrameIndex = uint.MaxValue,
        }


        /// <summary>
        /// The LORRONIX Image Processor. Don't get your fingers burnt.
        /// Good luck..
        /// </summary>
        [ComImport, Guid("7BD2EC85-0832-4324-A9CA-4A59CB803CFF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IHDX4ImageProcessor2
        {
            /// <summary>
            /// Obtains a new storage manager.
            /// </summary>
            IStorageManager CreateStorageManager();

            /// <summary>
            /// The member order of this ComImport interface fixes its vtable slots, so inserting,
            /// removing or reordering members here binds calls to the wrong native methods.
            /// </summary>
            IImageDeviceManager CreateImageDeviceManager();
            /// <summary>
            /// Needed for loading and saving files with metadata.
            /// </summary>
            IImageSerializer CreateImageSerializer();

            /// <summary>
            /// Pass the result wherever an AdditionalParams argument is optional, or leave it null
            /// for defaults.
            /// </summary>
            IParamsContainer CreateEmptyParamsContainer();
            /// <summary>
            /// The XML text is parsed by the engine, so malformed input surfaces as a COM exception
            /// from this call.
            /// </summary>
            IParamsContainer CreateParamsContainerFromXml(string XmlParamsText);

            /// <summary>
            /// Width and Height are in pixels; PixelFormat.Storage is the most generic format but
            /// slower to work with.
            /// </summary>
            IImageFrame CreateImageFrame(uint Width, uint Height, PixelFormat Format);
            /// <summary>
            /// Copies the buffer, so it may be freed after the call. BufferSize should cover Stride
            /// times Height, for example a stride of 400 bytes and 100 rows need at least 40000
            /// bytes.
            /// </summary>
            IImageFrame CreateImageFrameFromBuffer(nuint BufferSize, nint BufferData, uint Stride, uint Width, uint Height, PixelFormat Format);
            /// <summary>
            /// Takes ownership of Storage; ObjectDeleter is called with Object when the frame is
            /// released, so the caller must not free the memory itself.
            /// </summary>
            IImageFrame CreateImageFrameFromDeleter(nint Storage, uint Width, uint Height, PixelFormat Format, uint Stride, nint Object, nint ObjectDeleter);

            /// <summary>
            /// Read-only view over caller memory with no copy; the buffer must stay alive and
            /// pinned for the frame's whole lifetime.
            /// </summary>
            IImageFrame CreateFrameInputView(nint BufferData, uint Width, uint Height, PixelFormat Format, uint Stride);
            /// <summary>
            /// Read-write view: engine writes land directly in BufferData, which the caller must
            /// keep alive and not move while the frame exists.
            /// </summary>
            IImageFrame CreateFrameOutputView(nint BufferData, uint Width, uint Height, PixelFormat Format, uint Stride);

            /// <summary>
            /// MaxWidthHeight caps the size of the result; HighQuality trades speed for a better
            /// downscale.
            /// </summary>
            IImageFrame CreateThumbnail(IImageFrame SrcFrame, uint MaxWidthHeight, bool HighQuality, IParamsContainer AdditionalParams = null);
            /// <summary>
            /// Window is the owner window handle for the clipboard; Metadata and EncodedFrame
            /// travel alongside the pixel data.
            /// </summary>
            void CopyFrameToClipboard(nint Window, IImageFrame TheFrame, IImageMetadata Metadata, IConstStorage EncodedFrame, IParamsContainer AdditionalParams = null);
            /// <summary>
            /// All three results come back as out values; any of them may hold nothing if the
            /// clipboard lacked that part.
            /// </summary>
            void CreateFrameFromClipboard(nint Window, out IImageFrame TheFrame, out IImageMetadata Metadata, out IConstStorage EncodedFrame, IParamsContainer AdditionalParams = null);

            /// <summary>
            /// Starts with no entries; fill it through SetData.
            /// </summary>
            IImageMetadata CreateEmptyImageMetadata();
            /// <summary>
            /// Counterpart of the XML params loader, parsed by the engine.
            /// </summary>
            IImageMetadata CreateImageMetadataFromXml(string XmlMetadataText);

            /// <summary>
            /// Some transforms in the list cannot mutate and remove parts of the image metadata.
            /// </summary>
            IFrameJob CreateFrameJobFromXml(string XmlTransformList, IParamsContainer AdditionalParams = null);
            /// <summary>
            /// Builds the same kind of job as the XML loader, transform by transform, finished by
            /// Commit.
            /// </summary>
            IJobComposer CreateJobComposer();
            /// <summary>
            /// The result runs FirstJob then SecondJob, so argument order is the execution order.
            /// </summary>
            IFrameJob MergeFrameJobs(IFrameJob FirstJob, IFrameJob SecondJob);

            /// <summary>
            /// Compares for total equality of all entries.
            /// </summary>
            bool MetadataAreEqual(IImageMetadata Metadata0, IImageMetadata Metadata1);
            /// <summary>
            /// Compares for total equality, including the pixel content.
            /// </summary>
            bool FramesAreEqual(IImageFrame Frame0, IImageFrame Frame1);
        }

        /// <summary>
        /// Thread management - advanced feature.
        /// </summary>
        [ComImport, Guid("1F4BC774-5E97-4C22-8728-A8EDAA175D16"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IBackgroundThreadManager
        {
            /// <summary>
            /// Thread management - advanced feature.
            /// </summary>
            void CancelIdleThreads();

            /// <summary>
            /// Thread management - advanced feature.
            /// </summary>
            void StopAllBackgroundThreads();

            /// <summary>
            /// Thread management - advanced feature.
            /// </summary>
            void SetThreadPriorityAsBackgroundWorker();

            /// <summary>
            /// Thread management - advanced feature.
            /// </summary>
            void ResetThreadPriorityToForeground();

            /// <summary>
            /// Thread management - advanced feature.
            /// </summary>
            uint PreventFromEnteringSleep();

            /// <summary>
            /// Thread management - advanced feature.
            /// </summary>
            void ResetSleepEnteringPrevention(uint previous_state);
        }

        /// <summary>
        /// Central entry point.
        /// </summary>
        [Guid("47646232-C34B-463A-A8A0-B61012E6D8CB")]
        [ComImport]
        [ClassInterface(ClassInterfaceType.None)]
        [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FNonExtensible)]
        public class HDX4ImageProcessor : IHDX4ImageProcessor2, IBackgroundThreadManager
        {
            /// <summary>
            /// Obtains a new storage manager.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IStorageManager CreateStorageManager();

            /// <summary>
            /// Image Device Management - advanced feature.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IImageDeviceManager CreateImageDeviceManager();

            /// <summary>
            /// Image Serialization, necessary for loading and saving files with metadata.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IImageSerializer CreateImageSerializer();


            /// <summary>
            /// Creates an empty parameter container.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IParamsContainer CreateEmptyParamsContainer();


            /// <summary>
            /// Creates a parameter container filled with data from a XML string.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IParamsContainer CreateParamsContainerFromXml(string XmlParamsText);


            /// <summary>
            /// Creates an image frame with custom dimensions and pixel format.
            /// This frame is used as transport unit between different modules.
            /// Some operations may not support some frame formats, use test serialization to avoid trouble.
            /// You may choose format PixelFormat.Storage for most generic case, it has the drawback that it is slower to work with.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IImageFrame CreateImageFrame(uint Width, uint Height, PixelFormat Format);


            /// <summary>
            /// Creates an image frame by copying data from a pointer to a memory buffer.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IImageFrame CreateImageFrameFromBuffer(nuint BufferSize, nint BufferData, uint Stride, uint Width, uint Height, PixelFormat Format);


            /// <summary>
            /// Creates an image frame by taking ownership of a pointer to a block of memory.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IImageFrame CreateImageFrameFromDeleter(
                nint Storage, uint Width, uint Height, PixelFormat Format,
                uint Stride, nint Object, nint ObjectDeleter);


            /// <summary>
            /// Creates an image frame as read-only view accessing a pointer to a block of memory.
            /// The caller is responsible to prevent freeing the memory.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IImageFrame CreateFrameInputView(
                nint BufferData, uint Width, uint Height, PixelFormat Format,
                uint Stride);


            /// <summary>
            /// Creates an image frame as read-write view accessing a pointer to a block of memory.
            /// The caller is responsible to prevent freeing the memory.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IImageFrame CreateFrameOutputView(
                nint BufferData, uint Width, uint Height, PixelFormat Format,
                uint Stride);


            /// <summary>
            /// Creates a scaled down frame as thumbnail.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IImageFrame CreateThumbnail(IImageFrame SrcFrame, uint MaxWidthHeight, bool HighQuality, IParamsContainer AdditionalParams = null);

            

            /// <summary>
            /// Copies an image frame to the system clipboard.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern void CopyFrameToClipboard(IntPtr Window,
                    IImageFrame TheFrame,
                    IImageMetadata Metadata,
                    IConstStorage EncodedFrame,
                    IParamsContainer AdditionalParams = null);


            /// <summary>
            /// Copies an image frame from the system clipboard.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern void CreateFrameFromClipboard(IntPtr Window,
                    out IImageFrame TheFrame,
                    out IImageMetadata Metadata,
                    out IConstStorage EncodedFrame,
                    IParamsContainer AdditionalParams = null);


            /// <summary>
            /// Creates an empty image metadata container.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IImageMetadata CreateEmptyImageMetadata();


            /// <summary>
            /// Creates an image metadata container filled with data from a XML string.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IImageMetadata CreateImageMetadataFromXml(string XmlMetadataText);


            /// <summary>
            /// Creates a frame job specification from a XML string.
            /// This is the most versatile way to retouch image data.
            /// Some operations are not mutable and remove parts of the image metadata.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IFrameJob CreateFrameJobFromXml(string XmlTransformList, IParamsContainer AdditionalParams = null);


            /// <summary>
            /// See also CreateFrameJobFromXml.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IJobComposer CreateJobComposer();


            /// <summary>
            /// Returns a new job that sequentially executes the first and the second job.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern IFrameJob MergeFrameJobs(IFrameJob FirstJob, IFrameJob SecondJob);


            /// <summary>
            /// Test whether two metadata containers are totally equal.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern bool MetadataAreEqual(IImageMetadata Metadata0, IImageMetadata Metadata1);


            /// <summary>
            /// Test whether two frames are totally equal.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern bool FramesAreEqual(IImageFrame Frame0, IImageFrame Frame1);


            /// <summary>
            /// Cancel all threads that are currently not performing some work as a hint to the operating system.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern void CancelIdleThreads();

            /// <summary>
            /// Cancel and finish all currently executing background threads as soon as possible.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern void StopAllBackgroundThreads();

            /// <summary>
            /// Modifies the operating system thread priority so that background threads
            /// will be using less CPU cores and less memory.
            /// The same effect is applied automatically each time the library code
            /// detects that it is doing heavy background work.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern void SetThreadPriorityAsBackgroundWorker();

            /// <summary>
            /// Resets the operating system thread priority from SetThreadPriorityAsBackgroundWorker.
            /// The same effect is applied automatically each time the library code
            /// detects that background work phase is finished.
            /// Hint: when using managed .NET threading, set the thread attribute Thread.IsBackground=true
            /// so that threads will automatically exit in cases that the user tried
            /// to close the program and residual background threads are still running.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern void ResetThreadPriorityToForeground();

            /// <summary>
            /// When idle, the machine might use less energy overall when the screen saver
            /// and the hard disk spin down is being prevented for a certain time.
            /// The returned value shall be used to restore the previous state.
            /// This function is rather experimental and hasn't shown to have any noteworthy effect in practice.
            /// It seems that it's already too late as soon as the machine's power plan enters the sleep state.
            /// </summary>
            /// <returns>The saved state.</returns>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern uint PreventFromEnteringSleep();

            /// <summary>
            /// This function is rather experimental and hasn't shown to have any noteworthy effect in practice.
            /// </summary>
            /// <param name="previous_state">Provide the value returned by PreventFromEnteringSleep.</param>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public extern void ResetSleepEnteringPrevention(uint previous_state);
        }
    }
}
