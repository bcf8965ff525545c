using System;
using System.Collections.Generic;
using AbApi.Interfaces;
using AbApi.Models;

namespace AbApi.Helper
{
    /// <summary>
    /// Maps the events of a reply to their handlers and tells when a call has finished.
    /// </summary>
    public class AbApiResponseExecution
    {
        private readonly Dictionary<ApiEventHandler, IAbApiEventHandler> _handlers;

        /// <summary>
        /// Raised once per call, after every event has been handled (or the call failed), on the
        /// call's background thread.
        /// </summary>
        public event EventHandler<AbApiCall> ApiCallFinished;

        public AbApiResponseExecution(Dictionary<ApiEventHandler, IAbApiEventHandler> handlers)
        {
            _handlers = handlers ?? new Dictionary<ApiEventHandler, IAbApiEventHandler>();
        }

        /// <summary>
        /// Runs the handler mapped to the event; false when none is mapped.
        /// </summary>
        internal bool Execute(AbApiEventData data, out bool valid)
        {
            valid = false;
            if (!_handlers.TryGetValue(data.Event, out IAbApiEventHandler handler) || handler == null) {
                return false;
            }
            valid = handler.Execute(data);
            return true;
        }

        internal void OnApiCallFinished(AbApiCall call)
        {
            ApiCallFinished?.Invoke(this, call);
        }
    }
}
