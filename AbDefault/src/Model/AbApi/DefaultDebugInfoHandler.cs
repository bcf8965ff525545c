using System.Diagnostics;

namespace AbDefault.Model.AbApi
{
    /// <summary>
    /// Handles a debug-information event: writes its data to the debug output.
    /// </summary>
    public class DefaultDebugInfoHandler : DefaultUnknownEventHandler
    {
        public override void ExecuteInternal()
        {
            Debug.WriteLine("API debug information: " + _data);
        }
    }
}
