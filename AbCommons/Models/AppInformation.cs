namespace AbCommons.Models
{
    /// <summary>
    /// What the Ab libraries know about the running application. Plain data, filled by the host.
    /// </summary>
    public class AppInformation
    {
        public string CompanyName { get; set; }
        public double Version { get; set; }
        public int AppId { get; set; }
        public string AppName { get; set; }
        public string Title { get; set; }
        public double Price { get; set; }
        public string PromoTag { get; set; }
        public Purpose? Purpose { get; set; }
        public int Year { get; set; }
        public string BuildNumber { get; set; }

        /// <summary>
        /// Never null after construction; callers set its flags directly.
        /// </summary>
        public AppFeatures Features { get; set; } = new AppFeatures();
    }
}
