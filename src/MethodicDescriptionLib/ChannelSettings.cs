namespace MethodicDescriptionLib
{
    /// <summary>
    /// How one channel's curves are calculated.
    /// </summary>
    public class CalculationSettings
    {
        public double Threshold { get; set; }
    }

    /// <summary>
    /// A channel's settings as a methodic describes them (XML-serialisable).
    /// </summary>
    public class ChannelSettingsDescription
    {
        public long Id { get; set; }

        public string ChannelName { get; set; }

        public CalculationSettings CalculationSettings { get; set; }
    }

    /// <summary>
    /// A channel's settings as the calculation takes them.
    /// </summary>
    public class ChannelSetting
    {
        public long Id { get; set; }

        public string ChannelName { get; set; }

        public CalculationSettings CalculationSettings { get; set; }
    }
}
