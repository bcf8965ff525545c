using System.Diagnostics;
using AbApi.Models;

namespace AbDefault.Model.AbApi
{
    /// <summary>
    /// Handles an event the client does not know: writes it to the trace output and does nothing
    /// else.
    /// </summary>
    public class DefaultUnknownEventHandler : AbApiEventHandler
    {
        protected string _data;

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
            Trace.TraceWarning("Unknown API event: " + _data);
        }
    }
}
