using AbApi.Models;

namespace AbApi.Interfaces
{
    public interface IAbApiEventHandler
    {
        /// <summary>
        /// Handles one event; false when the event's data was not valid and nothing was done.
        /// </summary>
        bool Execute(AbApiEventData data);
    }
}
