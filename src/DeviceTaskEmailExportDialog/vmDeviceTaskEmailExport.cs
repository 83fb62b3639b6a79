using System.Windows.Input;
using ControlLibrary.Popups;
using Utilities.MVVM;

namespace DeviceHighDriverLib.DeviceTaskEmailExportDialog
{
    /// <summary>
    /// Dialog that edits the e-mail address a task is sent to and the password of its archive.
    /// </summary>
    public class vmDeviceTaskEmailExport : MultiViewWorkspace<viewDeviceTaskEmailExport>
    {
        private string email;
        private string password;
        private bool confirmed;

        private vmDeviceTaskEmailExport()
        {
            DisplayName = "Отправка задания по электронной почте";
            OkCommand = new ObjectRelayCommand(o => Confirm());
        }

        /// <summary>
        /// Gets or sets the e-mail address.
        /// </summary>
        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                OnPropertyChanged<vmDeviceTaskEmailExport>(o => o.Email);
            }
        }

        /// <summary>
        /// Gets or sets the archive password.
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                OnPropertyChanged<vmDeviceTaskEmailExport>(o => o.Password);
            }
        }

        /// <summary>
        /// Gets the command that confirms the values and closes the dialog.
        /// </summary>
        public ICommand OkCommand { get; }

        /// <summary>
        /// Shows the dialog with the given values; returns the edited values, or null if the
        /// dialog was cancelled.
        /// </summary>
        public static DeviceTaskEmailExportInfo Show(string email, string password)
        {
            var dialog = new vmDeviceTaskEmailExport { Email = email, Password = password };
            PopupDialog.ShowMinimized(dialog);
            if (!dialog.confirmed)
            {
                return null;
            }
            return new DeviceTaskEmailExportInfo { Email = dialog.Email, Password = dialog.Password };
        }

        private void Confirm()
        {
            confirmed = true;
            CloseCommand.Execute(null);
        }
    }
}
