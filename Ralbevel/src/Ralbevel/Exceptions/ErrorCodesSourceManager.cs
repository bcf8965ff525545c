namespace Ralbevel.Exceptions
{
    /// <summary>
    /// Event ids for the trace source of AppHelper.
    /// </summary>
    public enum ErrorCodesSourceManager
    {
        General = 0
    }
}
