using System.Windows.Documents;
using System.Windows.Media;
using DataAccess.Entities;
using DeviceHighDriverLib.Properties;

namespace DeviceHighDriverLib.TaskRegistration
{
    /// <summary>
    /// A report of a task's sample positions, to print or show. Its options start from their
    /// stored values and are stored when changed.
    /// </summary>
    public abstract class TaskSamplePositionsReport : FlowDocument
    {
        public bool ShowMethodicCodes
        {
            get { return Settings.Default.PositionsReport_ShowMethodicCodes; }
            set
            {
                Settings.Default.PositionsReport_ShowMethodicCodes = value;
                Settings.Default.Save();
            }
        }

        public bool ShowBiomaterials
        {
            get { return Settings.Default.PositionsReport_ShowBiomaterials; }
            set
            {
                Settings.Default.PositionsReport_ShowBiomaterials = value;
                Settings.Default.Save();
            }
        }

        public bool ShowColors
        {
            get { return Settings.Default.PositionsReport_ShowColors; }
            set
            {
                Settings.Default.PositionsReport_ShowColors = value;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Fills the document anew from its screen's positions.
        /// </summary>
        public void Build()
        {
            Blocks.Clear();
            Fill();
        }

        internal abstract void Fill();

        /// <summary>
        /// The position's background when colours are shown, else none.
        /// </summary>
        protected Brush GetPositionBackground(Brush background, DeviceTaskMethodicPosition position)
        {
            return ShowColors ? background : null;
        }

        /// <summary>
        /// The text cut to at most length characters.
        /// </summary>
        protected static string cutStr(string text, int length)
        {
            return text == null || text.Length <= length ? text : text.Substring(0, length);
        }
    }
}
