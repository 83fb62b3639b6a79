using DeviceTaskDescriptionLib;

namespace CalculationLib
{
    /// <summary>
    /// What the calculation of one task methodic gave: its calculated run.
    /// </summary>
    public class ResultContext
    {
        public RunInfo RunInfo { get; set; }
    }
}
