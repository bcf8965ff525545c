using AbApi.Interfaces;

namespace AbApi.Models
{
    /// <summary>
    /// Base of the event handlers: Execute sets Data, then calls Prepare and Validate, and
    /// ExecuteInternal only when Validate returns true.
    /// </summary>
    public abstract class AbApiEventHandler : IAbApiEventHandler
    {
        public AbApiEventData Data { get; set; }

        public abstract void Prepare();

        public abstract bool Validate();

        public abstract void ExecuteInternal();

        public bool Execute(AbApiEventData data)
        {
            Data = data;
            Prepare();
            if (!Validate()) {
                return false;
            }
            ExecuteInternal();
            return true;
        }
    }
}
