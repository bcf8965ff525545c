/*
 * A callback handler for synchronous processor calls that accepts every progress report and every
 * warning by returning true. It also exposes this assembly's internals to a test assembly.
 */
using LORRONIX.ImageProcessor2.Interop;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("PhotoBoost.Tests")]

namespace LORRONIX.ImageProcessor2
{
    internal class SyncHandler : CommonCallbackHandler
    {
        public override bool HandleProgress(float PC) { return true; }
        public override bool HandleWarning(string WS, ResultCode EC, IParamsContainer AI) { return true; }

        public SyncHandler()
            : base(1u, 1000u)
        {
        }
    }
}
