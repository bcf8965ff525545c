namespace AbCommons.Models
{
    /// <summary>
    /// How a build is distributed; sent to the API as "purpose".
    /// </summary>
    public enum Purpose
    {
        OnlineOffline,
        Merchandise
    }
}
