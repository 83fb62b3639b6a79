using System.Collections.Generic;
using System.Windows.Input;
using DataAccess.Entities;
using Utilities.MVVM;

namespace DeviceHighDriverLib.TaskRegistration
{
    /// <summary>
    /// Dialog that lets the user pick one biomaterial from a list.
    /// </summary>
    public class vmBiomaterialSelectDialog : MultiViewWorkspace<viewBiomaterialSelectDialog>
    {
        private IEnumerable<Biomaterial> biomaterials;
        private Biomaterial selectedBiomaterial;

        /// <summary>
        /// Creates the dialog.
        /// </summary>
        public vmBiomaterialSelectDialog()
        {
            DisplayName = "Выбор биоматериала";
            OkCommand = new ObjectRelayCommand(o => Confirm(), o => SelectedBiomaterial != null);
        }

        /// <summary>
        /// Gets or sets the biomaterials to choose from.
        /// </summary>
        public IEnumerable<Biomaterial> Biomaterials
        {
            get { return biomaterials; }
            set
            {
                biomaterials = value;
                OnPropertyChanged<vmBiomaterialSelectDialog>(o => o.Biomaterials);
            }
        }

        /// <summary>
        /// Gets or sets the biomaterial selected in the list.
        /// </summary>
        public Biomaterial SelectedBiomaterial
        {
            get { return selectedBiomaterial; }
            set
            {
                selectedBiomaterial = value;
                OnPropertyChanged<vmBiomaterialSelectDialog>(o => o.SelectedBiomaterial);
            }
        }

        /// <summary>
        /// Gets the biomaterial confirmed with OK; null if the dialog was cancelled.
        /// </summary>
        public Biomaterial ConfirmedBiomaterial { get; private set; }

        /// <summary>
        /// Gets the command that confirms the selected biomaterial and closes the dialog.
        /// </summary>
        public ICommand OkCommand { get; }

        private void Confirm()
        {
            ConfirmedBiomaterial = SelectedBiomaterial;
            CloseCommand.Execute(null);
        }
    }
}
