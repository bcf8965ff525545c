using System.Diagnostics;
using AbApi.Models;

namespace AbDefault.Model.AbApi
{
    /// <summary>
    /// Handles a debug-information event: writes its data to the debug output.
    /// </summary>
    public class DefaultDebugInfoHandler : AbApiEventHandler
    {
        private string _data;

        public override void Prepare()
        {
            _data = Data.Data?.ToString(Newtonsoft.Json.Formatting.None);
        }

        public override bool Validate()
        {
            return true;
        }

        public override void ExecuteInternal()
        {
            Debug.WriteLine("API debug information: " + _data);
        }
    }
}
