namespace AbCommons.Models
{
    /// <summary>
    /// Feature switches of an application build.
    /// </summary>
    public class AppFeatures
    {
        /// <summary>
        /// The build runs as a trial that ends.
        /// </summary>
        public bool Expires { get; set; }
        public bool LiteRegistration { get; set; }
        public bool Advertisements { get; set; }
        public bool TipScreen { get; set; }
    }
}
