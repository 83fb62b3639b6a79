using System.Windows.Controls;

namespace DeviceHighDriverLib.TaskRegistration
{
    /// <summary>
    /// View of <see cref="vmBiomaterialSelectDialog"/>.
    /// </summary>
    public partial class viewBiomaterialSelectDialog : UserControl
    {
        /// <summary>
        /// Creates the view.
        /// </summary>
        public viewBiomaterialSelectDialog()
        {
            InitializeComponent();
        }
    }
}
