using System.Windows.Controls;

namespace DeviceHighDriverLib.TaskRegistration.PlateSupport
{
    /// <summary>
    /// View of the plate task registration (<see cref="vmPlateRegistration"/>): as the rotor view,
    /// with the positions laid out as the plate's rows × columns.
    /// </summary>
    public partial class viewPlateRegistration : UserControl
    {
        /// <summary>
        /// Creates the view.
        /// </summary>
        public viewPlateRegistration()
        {
            InitializeComponent();

            // Selection of the sample, reagent and position lists and drag and drop of positions.
            TaskRegistrationListsBehavior<viewPlateRegistration>.Attach(this, samplesList, reagentsList, positionsList);
        }
    }
}
