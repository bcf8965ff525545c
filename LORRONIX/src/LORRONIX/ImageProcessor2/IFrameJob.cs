/*
 * Declares a compiled transform job that runs on a frame and its metadata, either in place or into
 * separate result objects; the job composer, XML parsing and job merging all produce it.
 */
using System;
using System.Runtime.InteropServices;

namespace LORRONIX.ImageProcessor2
{
    namespace Interop
    {
        [ComImport, Guid("0D6BE433-B5E8-4482-9B43-2AEB40D3A112"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [TypeLibType(TypeLibTypeFlags.FNonExtensible)]
        public interface IFrameJob
        {
            IFrameJob Clone();

            void ExecuteInplace(IImageFrame FrameInputOutput, IImageMetadata MetadataInputOutput, ICallbackHandler Handler);

            /// <summary>
            /// Reports the output width, height and format from the inputs alone, without a result
            /// frame being passed.
            /// </summary>
            void TestExecute(IImageFrame FrameInput,
                    IImageMetadata MetadataInput,
                    out uint ResultWidth, out uint ResultHeight, out PixelFormat ResultFormat);

            void ExecuteClone(IImageFrame FrameInput, IImageMetadata MetadataInput,
                IImageFrame FrameResult, IImageMetadata MetadataResult,
                ICallbackHandler Handler);

            void GetInfo(out bool CanMutateFrame, out bool CanMutateMetadata, out uint TransformCount);
        }
    }
}
