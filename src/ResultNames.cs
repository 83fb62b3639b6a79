using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DataAccess;
using MethodicDescriptionLib;

namespace DeviceHighDriverLib
{
    /// <summary>
    /// The keys of a run's values (a channel's Values and the run's RunValues); each key is its
    /// own name.
    /// </summary>
    public class ResultNames
    {
        public const string FluorescenceValues = "FluorescenceValues";

        public const string Ct = "Ct";

        /// <summary>
        /// Keep the spelling Threashold, since stored runs use this key.
        /// </summary>
        public const string Threashold = "Threashold";

        public const string Estimation = "Estimation";

        public const string OriginalEstimation = "OriginalEstimation";

        public const string EstimationDescription = "EstimationDescription";

        public const string IsDataUnreliable = "IsDataUnreliable";
    }
}
