using System;
using System.Windows.Input;
using Utilities.MVVM;

namespace DeviceHighDriverLib.TaskRegistration.PlateSupport
{
    /// <summary>
    /// The rename dialog of a placed sample: its view edits the position's prefix, number and
    /// suffix in place.
    /// </summary>
    public class vmSampleRename : MultiViewWorkspace<viewSampleRename>
    {
        /// <summary>
        /// Creates the dialog for a position; OK is enabled while <paramref name="canConfirm"/>
        /// holds.
        /// </summary>
        public vmSampleRename(object position, Func<bool> canConfirm)
        {
            DisplayName = SampleRenameRes.DisplayName;
            Position = position;
            OkCommand = new ObjectRelayCommand(o =>
            {
                IsConfirmed = true;
                CloseCommand.Execute(null);
            }, o => canConfirm());
        }

        /// <summary>
        /// Gets the edited position.
        /// </summary>
        public object Position { get; }

        /// <summary>
        /// Gets whether the dialog was closed with OK.
        /// </summary>
        public bool IsConfirmed { get; private set; }

        /// <summary>
        /// Gets the command that confirms the new identifier and closes the dialog.
        /// </summary>
        public ICommand OkCommand { get; }
    }
}
