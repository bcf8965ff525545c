// STAND-IN for the native image engine HDX4ImageProcessor (COM class
// 47646232-C34B-463A-A8A0-B61012E6D8CB), which is not part of the source. A managed class with
// the engine's CLSID: `regasm /codebase ImageEngine.dll` registers it on Windows, and the program
// gets it as the engine does, by
// Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("47646232-C34B-463A-A8A0-B61012E6D8CB"))).
// It does the members that the program calls: files through System.Drawing (Serializer.cs),
// crop, resize, rotate, invert and format conversion for real (Jobs.cs); the engine's own
// enhancements leave the pixels as they are. Members that nothing in the program calls throw
// NotSupportedException.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using LORRONIX.ImageProcessor2.Interop;

// Only the engine class is registered; its other objects are reached through the engine's interfaces.
[assembly: ComVisible(false)]

namespace ImageEngine
{
    [ComVisible(true)]
    [Guid("47646232-C34B-463A-A8A0-B61012E6D8CB")]
    [ClassInterface(ClassInterfaceType.None)]
    public class HDX4ImageProcessor : IHDX4ImageProcessor2, IBackgroundThreadManager
    {
        public IStorageManager CreateStorageManager() { return new StorageManager(); }

        public IImageSerializer CreateImageSerializer() { return new Serializer(); }

        public IParamsContainer CreateEmptyParamsContainer() { return new ParamsContainer(); }

        public IImageFrame CreateImageFrame(uint Width, uint Height, PixelFormat Format)
        {
            return new Frame(Width, Height, Format);
        }

        public IImageFrame CreateImageFrameFromBuffer(UIntPtr BufferSize, IntPtr BufferData, uint Stride, uint Width, uint Height, PixelFormat Format)
        {
            return Frame.FromBuffer(BufferData, (ulong)BufferSize, Stride, Width, Height, Format);
        }

        /// <summary>
        /// The stand-in copies the caller's memory instead of viewing it; the program reads the
        /// view once, while the memory is locked, so the result is the same.
        /// </summary>
        public IImageFrame CreateFrameInputView(IntPtr BufferData, uint Width, uint Height, PixelFormat Format, uint Stride)
        {
            return Frame.FromBuffer(BufferData, (ulong)Stride * Height, Stride, Width, Height, Format);
        }

        /// <summary>Fits the frame into MaxWidthHeight square, keeping its aspect; never enlarges.</summary>
        public IImageFrame CreateThumbnail(IImageFrame SrcFrame, uint MaxWidthHeight, bool HighQuality, IParamsContainer AdditionalParams = null)
        {
            return Serializer.Thumbnail(Frame.Of(SrcFrame), MaxWidthHeight, HighQuality);
        }

        public IImageMetadata CreateEmptyImageMetadata() { return new Metadata(); }

        public IFrameJob CreateFrameJobFromXml(string XmlTransformList, IParamsContainer AdditionalParams = null)
        {
            return FrameJob.FromXml(XmlTransformList);
        }

        public IJobComposer CreateJobComposer() { return new JobComposer(); }

        public void SetThreadPriorityAsBackgroundWorker() { Thread.CurrentThread.Priority = ThreadPriority.BelowNormal; }

        public void ResetThreadPriorityToForeground() { Thread.CurrentThread.Priority = ThreadPriority.Normal; }

        /// <summary>The stand-in does not keep the machine awake: a no-op that returns 0.</summary>
        public uint PreventFromEnteringSleep() { return 0; }

        /// <summary>No-op, the counterpart of PreventFromEnteringSleep.</summary>
        public void ResetSleepEnteringPrevention(uint previous_state) { }

        public IImageDeviceManager CreateImageDeviceManager() { throw new NotSupportedException(); }
        public IParamsContainer CreateParamsContainerFromXml(string XmlParamsText) { throw new NotSupportedException(); }
        public IImageFrame CreateImageFrameFromDeleter(IntPtr Storage, uint Width, uint Height, PixelFormat Format, uint Stride, IntPtr Object, IntPtr ObjectDeleter) { throw new NotSupportedException(); }
        public IImageFrame CreateFrameOutputView(IntPtr BufferData, uint Width, uint Height, PixelFormat Format, uint Stride) { throw new NotSupportedException(); }
        public void CopyFrameToClipboard(IntPtr Window, IImageFrame TheFrame, IImageMetadata Metadata, IConstStorage EncodedFrame, IParamsContainer AdditionalParams = null) { throw new NotSupportedException(); }
        public void CreateFrameFromClipboard(IntPtr Window, out IImageFrame TheFrame, out IImageMetadata Metadata, out IConstStorage EncodedFrame, IParamsContainer AdditionalParams = null) { throw new NotSupportedException(); }
        public IImageMetadata CreateImageMetadataFromXml(string XmlMetadataText) { throw new NotSupportedException(); }
        public IFrameJob MergeFrameJobs(IFrameJob FirstJob, IFrameJob SecondJob) { throw new NotSupportedException(); }
        public bool MetadataAreEqual(IImageMetadata Metadata0, IImageMetadata Metadata1) { throw new NotSupportedException(); }
        public bool FramesAreEqual(IImageFrame Frame0, IImageFrame Frame1) { throw new NotSupportedException(); }
        public void CancelIdleThreads() { throw new NotSupportedException(); }
        public void StopAllBackgroundThreads() { throw new NotSupportedException(); }
    }
}
