using System.Windows.Controls;

namespace DeviceHighDriverLib.DeviceTaskEmailExportDialog
{
    /// <summary>
    /// View of <see cref="vmDeviceTaskEmailExport"/>.
    /// </summary>
    public partial class viewDeviceTaskEmailExport : UserControl
    {
        /// <summary>
        /// Creates the view.
        /// </summary>
        public viewDeviceTaskEmailExport()
        {
            InitializeComponent();
        }
    }
}
