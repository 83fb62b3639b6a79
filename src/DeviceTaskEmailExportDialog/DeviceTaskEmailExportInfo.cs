namespace DeviceHighDriverLib.DeviceTaskEmailExportDialog
{
    /// <summary>
    /// The e-mail address and archive password confirmed in the e-mail export dialog.
    /// </summary>
    public class DeviceTaskEmailExportInfo
    {
        /// <summary>
        /// Gets or sets the e-mail address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the archive password.
        /// </summary>
        public string Password { get; set; }
    }
}
