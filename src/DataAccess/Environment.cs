namespace DataAccess
{
    /// <summary>
    /// Who works with the data. Sign-in is the host's: without it, the operating system's user.
    /// </summary>
    public static class Environment
    {
        static Environment()
        {
            UserInfo = System.Environment.UserName;
        }

        /// <summary>
        /// The current user, as stored in <see cref="Entities.Sample.CreatedBy"/>.
        /// </summary>
        public static string UserInfo { get; set; }
    }
}
