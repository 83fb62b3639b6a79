using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace DeviceTaskDescriptionLib
{
    /// <summary>
    /// The kinds of a task's result files.
    /// </summary>
    public enum DeviceTaskResultFile
    {
        SourceData,
        MethodicResults
    }

    /// <summary>
    /// A run: its points (one a position) with their channels' values, and the run's own values.
    /// Read from and written to XML files.
    /// </summary>
    [DataContract]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(Dictionary<string, double>))]
    public class RunInfo
    {
        public RunInfo()
        {
            Points = new List<PointInfo>();
            RunValues = new Dictionary<string, object>();
        }

        [DataMember]
        public List<PointInfo> Points { get; set; }

        [DataMember]
        public Dictionary<string, object> RunValues { get; set; }

        public static RunInfo Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                return (RunInfo)new DataContractSerializer(typeof(RunInfo)).ReadObject(stream);
        }

        public void Save(string fileName)
        {
            using (var stream = File.Create(fileName))
                new DataContractSerializer(typeof(RunInfo)).WriteObject(stream, this);
        }
    }

    [DataContract]
    public class PointInfo
    {
        public PointInfo()
        {
            PointResults = new PointResults();
        }

        /// <summary>
        /// The position number.
        /// </summary>
        [DataMember]
        public int Position { get; set; }

        [DataMember]
        public string PositionName { get; set; }

        /// <summary>
        /// What the point holds: 0 a sample, 1 a reagent.
        /// </summary>
        [DataMember]
        public int PointType { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// The curve's colour, as ColorConverter reads it.
        /// </summary>
        [DataMember]
        public string Color { get; set; }

        [DataMember]
        public PointResults PointResults { get; set; }
    }

    [DataContract]
    public class PointResults
    {
        public PointResults()
        {
            Channels = new Dictionary<string, ChannelResult>();
        }

        /// <summary>
        /// The channels by their designations.
        /// </summary>
        [DataMember]
        public Dictionary<string, ChannelResult> Channels { get; set; }
    }

    [DataContract]
    [KnownType(typeof(double[]))]
    public class ChannelResult
    {
        public ChannelResult()
        {
            Values = new Dictionary<string, object>();
        }

        /// <summary>
        /// Set when the curve is filtered out of the results.
        /// </summary>
        [DataMember]
        public bool IsError { get; set; }

        /// <summary>
        /// The channel's values by the ResultNames keys.
        /// </summary>
        [DataMember]
        public Dictionary<string, object> Values { get; set; }
    }
}
