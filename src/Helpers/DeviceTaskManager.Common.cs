using System;
using System.IO;
using DataAccess.Entities;

namespace DeviceHighDriverLib.Helpers
{
    public partial class DeviceTaskManager
    {
        private static string _resultsPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DeviceHighDriverLib", "Results");

        /// <summary>
        /// The folder of the tasks' result files; the host may set another. It is created when read.
        /// </summary>
        public static string ResultsPath
        {
            get
            {
                Directory.CreateDirectory(_resultsPath);
                return _resultsPath;
            }
            set { _resultsPath = value; }
        }

        /// <summary>
        /// The file of a task methodic's user calculation settings, in the results folder.
        /// </summary>
        public static string GetUserProcSettingsFilePath(DeviceTaskMethodic taskMethodic)
        {
            return Path.Combine(ResultsPath, "UserProcSettings_" + taskMethodic.Id + ".xml");
        }
    }
}
