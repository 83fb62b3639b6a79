using System.Windows.Controls;

namespace DeviceHighDriverLib.TaskRegistration
{
    /// <summary>
    /// View of the rotor task registration (<see cref="vmTaskRegistration"/>).
    /// </summary>
    public partial class viewTaskRegistration : UserControl
    {
        /// <summary>
        /// Creates the view.
        /// </summary>
        public viewTaskRegistration()
        {
            InitializeComponent();

            // Selection of the sample, reagent and position lists and drag and drop of positions.
            TaskRegistrationListsBehavior<viewTaskRegistration>.Attach(this, samplesList, reagentsList, positionsList);
        }
    }
}
