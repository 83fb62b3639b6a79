using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using DataAccess.Entities;

namespace DeviceHighDriverLib.Helpers
{
    public partial class DeviceTaskManager
    {
        private static string _resultsPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DeviceHighDriverLib", "Results");

        static DeviceTaskManager()
        {
            OldSamplesIgnoreLastHours = 24;
        }

        /// <summary>
        /// Raised when the host's task list must be read again.
        /// </summary>
        public static event Action NeedRefreshTaskList = () => { };

        /// <summary>
        /// Raised when a task has been saved, new or not: the registration screen raises it on
        /// every save.
        /// </summary>
        public static event Action<DeviceTask> TaskSaved = t => { };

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
        /// The host's setting: list only the samples that the current user created.
        /// </summary>
        public static bool FilterDataByUser { get; set; }

        /// <summary>
        /// The host's setting: samples created more than this many hours before the day began are
        /// left out of the sample list and of the identifier check.
        /// </summary>
        public static double OldSamplesIgnoreLastHours { get; set; }

        public static void RaiseNeedRefreshTaskList()
        {
            NeedRefreshTaskList();
        }

        public static void RaiseTaskSaved(DeviceTask task)
        {
            TaskSaved(task);
        }

        /// <summary>
        /// The file of a task methodic's user calculation settings, in the results folder.
        /// </summary>
        public static string GetUserProcSettingsFilePath(DeviceTaskMethodic taskMethodic)
        {
            return Path.Combine(ResultsPath, "UserProcSettings_" + taskMethodic.Id + ".xml");
        }

        /// <summary>
        /// The start of the names of a task methodic's result files.
        /// </summary>
        private static string GetResultFilePrefix(DeviceTaskMethodic taskMethodic)
        {
            return taskMethodic.IdTask + "_" + taskMethodic.Id + "_";
        }

        /// <summary>
        /// Deletes the task methodic's result files and its user calculation settings.
        /// </summary>
        public static void DeleteDeviceTaskMethodicFileResults(DeviceTaskMethodic taskMethodic)
        {
            foreach (string file in Directory.GetFiles(ResultsPath, GetResultFilePrefix(taskMethodic) + "*")
                                             .Concat(new[] { GetUserProcSettingsFilePath(taskMethodic) }))
                File.Delete(file);
        }

        /// <summary>
        /// Whether another sample has the same prefix, number and suffix among those created from
        /// OldSamplesIgnoreLastHours before the day of createdOn to that day's end.
        /// </summary>
        public static bool IsSampleExist(long? idSample, string prefix, string number, string suffix, DateTime createdOn)
        {
            DateTime from = createdOn.Date.AddHours(-OldSamplesIgnoreLastHours);
            DateTime to = createdOn.Date.AddDays(1d);
            return Sample.Exists(o => o.Prefix == prefix && o.Number == number && o.Suffix == suffix
                                      && o.Id != idSample && o.CreatedOn >= from && o.CreatedOn <= to);
        }

        /// <summary>
        /// Marks that the task's measured data must be read again.
        /// </summary>
        public static void SetSourceDataDirty(DeviceTask task)
        {
            task.IsSourceDataDirty = true;
            StoreMark(task, o => o.IsSourceDataDirty == true);
        }

        /// <summary>
        /// Marks that the task's results must be calculated again.
        /// </summary>
        public static void SetSourceResultsDirty(DeviceTask task)
        {
            task.IsSourceResultsDirty = true;
            StoreMark(task, o => o.IsSourceResultsDirty == true);
        }

        /// <summary>
        /// Stores one mark of the task (o => o.Mark == value) and leaves its other columns alone.
        /// </summary>
        private static void StoreMark(DeviceTask task, Expression<Func<DeviceTask, bool>> setting)
        {
            long id = task.Id;
            new SubSonic.Query.Update<DeviceTask>(new ROTOR_DB_dboDB().Provider)
                .Set(setting)
                .Where(o => o.Id == id)
                .Execute();
        }
    }
}
