namespace DeviceHighDriverLib.CommonControls
{
    /// <summary>
    /// A sample identifier as typed by the user: prefix, number and suffix.
    /// </summary>
    public class SampleId
    {
        /// <summary>
        /// Gets or sets the prefix.
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the suffix.
        /// </summary>
        public string Suffix { get; set; }
    }
}
