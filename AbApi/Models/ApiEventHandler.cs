namespace AbApi.Models
{
    /// <summary>
    /// The events an API reply can hold; the wire name of an event is its name here. A name that
    /// is not listed arrives as UnknownMessage.
    /// </summary>
    public enum ApiEventHandler
    {
        NewUpdateFound,
        DownloadUpdate,
        DownloadUpdateAutomatically,
        DownloadUpdateManually,
        UnknownMessage,
        DisplayTextMessage,
        DebugInformation
    }
}
