namespace EMWrapper
{
    /// <summary>
    /// Enumeration of available programs.
    /// </summary>
    public enum Program
    {
        /// <summary>
        /// Every value other than Photastic is set up as PhotoBoost.
        /// </summary>
        PhotoBoost,
        Photastic
    }
}
