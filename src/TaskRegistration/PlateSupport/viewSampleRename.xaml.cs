/*
 * WPF user control whose only code loads its XAML layout.
 */
using System.Windows.Controls;

namespace DeviceHighDriverLib.TaskRegistration.PlateSupport
{
    public partial class viewSampleRename : UserControl
    {
        public viewSampleRename()
        {
            // Builds the visual tree declared in the XAML.
            this.InitializeComponent();
        }
    }
}
