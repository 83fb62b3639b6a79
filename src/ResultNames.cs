using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DataAccess;
using DataAccess.Entity;
using MethodicDescriptionLib;
using CommonLib.Devices;

namespace DeviceHighDriverLib
{
    /// <summary>
    /// Holds the label strings for one measurement run's results; all properties are settable and
    /// start null until assigned.
    /// </summary>
    public class ResultNames
    {
        public string FluorescenceValues { get; set; }

        public string Ct { get; set; }

        /// <summary>
        /// Keep the spelling Threashold, since other code binds to this property name.
        /// </summary>
        public string Threashold { get; set; }

        public string Estimation { get; set; }

        public string OriginalEstimation { get; set; }
    }
}
