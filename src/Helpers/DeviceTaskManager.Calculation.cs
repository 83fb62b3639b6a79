using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalculationLib;
using ControlLibrary.Popups.MessageBox;
using DataAccess.Entities;
using DataAccess.Enums;
using DeviceDriverLib;
using DeviceHighDriverLib.Properties;
using DeviceTaskDescriptionLib;
using MethodicDescriptionLib;

namespace DeviceHighDriverLib.Helpers
{
    public partial class DeviceTaskManager
    {
        private const string MethodicNotFullFilledQuestion =
            "Не все позиции методик заполнены: {0}. Продолжить?";

        /// <summary>
        /// The task whose results were last calculated or opened.
        /// </summary>
        private static long _lastTaskId;

        /// <summary>
        /// The measured data that the device leaves after the task's run. Its name holds no
        /// "&lt;task id&gt;_", so deleting the task's result files keeps it.
        /// </summary>
        public static string GetRunDataFilePath(DeviceTask task)
        {
            return Path.Combine(ResultsPath, "Run-" + task.Id + ".xml");
        }

        /// <summary>
        /// The task's copy of the measured data: a point for each position that holds a sample
        /// or a reagent.
        /// </summary>
        public static string GetSourceFilePath(DeviceTask task)
        {
            return Path.Combine(ResultsPath, task.Id + "_source.xml");
        }

        /// <summary>
        /// A task methodic's calculated run.
        /// </summary>
        public static string GetResultFilePath(DeviceTaskMethodic taskMethodic)
        {
            return Path.Combine(ResultsPath, GetResultFilePrefix(taskMethodic) + "result.xml");
        }

        /// <summary>
        /// Opens a task methodic's calculated run and the task's measured data, which
        /// GetGraphResults shows.
        /// </summary>
        public static RunInfo OpenResults(DeviceTaskMethodic taskMethodic, out RunInfo sourceRunInfo)
        {
            _lastTaskId = taskMethodic.IdTask;
            sourceRunInfo = RunInfo.Load(GetSourceFilePath(taskMethodic.Task));
            return RunInfo.Load(GetResultFilePath(taskMethodic));
        }

        /// <summary>
        /// Writes the task's copy of the measured data again for its current positions. Without
        /// measured data there is nothing to write.
        /// </summary>
        public static void UpdateSavedTaskFiles(IRotorDeviceModel deviceModel, DeviceTask task)
        {
            if (!File.Exists(GetRunDataFilePath(task)))
                return;
            RunInfo measured = RunInfo.Load(GetRunDataFilePath(task));
            var source = new RunInfo();
            foreach (DeviceTaskMethodic methodic in task.DeviceTaskMethodics)
            {
                foreach (var position in methodic.DeviceTaskMethodicPositions.Where(o => o.IdSample.HasValue || o.IdReagentRepeat.HasValue))
                {
                    PointInfo point = measured.Points.FirstOrDefault(o => o.Position == position.PositionNum);
                    if (point == null)
                        continue;
                    source.Points.Add(new PointInfo
                    {
                        Position = position.PositionNum,
                        PositionName = point.PositionName,
                        PointType = position.IdSample.HasValue ? 0 : 1,
                        Name = position.IdSample.HasValue ? position.Sample.DisplayingFullId : position.ReagentRepeat.Reagent.Name,
                        Color = position.Color ?? "#FF000000",
                        PointResults = point.PointResults
                    });
                }
            }
            source.Save(GetSourceFilePath(task));
            task.IsSourceDataDirty = false;
            StoreMark(task, o => o.IsSourceDataDirty == false);
        }

        /// <summary>
        /// Calculates the task methodics whose results are marked dirty or missing: each placed
        /// position's curves per channel, from the measured data copied for the task's current
        /// positions. Stores the sample results, writes each calculated run to the results folder
        /// and sets the methodics' and the task's statuses. Returns the calculated methodics with
        /// their results.
        /// </summary>
        public static Dictionary<DeviceTaskMethodic, ResultContext> CalculateTask(IRotorDeviceModel deviceModel, DeviceTask task)
        {
            _lastTaskId = task.Id;
            var contexts = new Dictionary<DeviceTaskMethodic, ResultContext>();
            UpdateSavedTaskFiles(deviceModel, task);
            RunInfo source = File.Exists(GetSourceFilePath(task)) ? RunInfo.Load(GetSourceFilePath(task)) : new RunInfo();

            var methodics = task.DeviceTaskMethodics;
            foreach (DeviceTaskMethodic methodic in methodics)
            {
                if (!task.IsSourceResultsDirty && !methodic.IsNeedToRecalculateProcessedResults
                    && File.Exists(GetResultFilePath(methodic)))
                    continue;
                var positions = methodic.DeviceTaskMethodicPositions.Where(o => o.IdSample.HasValue || o.IdReagentRepeat.HasValue).ToList();
                var points = source.Points.Where(p => positions.Any(o => o.PositionNum == p.Position)).ToList();
                DataBaseHelper.DeleteResults(methodic);
                if (points.Count > 0)
                {
                    RunInfo runInfo = Calculate(methodic, points);
                    runInfo.Save(GetResultFilePath(methodic));
                    StoreResults(task, methodic, positions, runInfo);
                    contexts.Add(methodic, new ResultContext { RunInfo = runInfo });
                }
                methodic.Status = points.Count == 0 ? MethodicState.NotExecuted
                    : points.Count < positions.Count ? MethodicState.PartiallyExecuted : MethodicState.Executed;
                methodic.IsNeedToRecalculateProcessedResults = false;
                methodic.Save();
            }

            if (methodics.Count > 0 && methodics.All(o => o.Status == MethodicState.Executed))
                task.Status = (int)TaskState.Executed;
            else if (methodics.Any(o => o.Status == MethodicState.Executed || o.Status == MethodicState.PartiallyExecuted))
                task.Status = (int)TaskState.PartiallyExecuted;
            task.IsSourceResultsDirty = false;
            task.Save();
            return contexts;
        }

        /// <summary>
        /// The methodic's calculated run: each point's curves less their baseline, Ct and verdict
        /// per channel, and the channels' thresholds, from the user's settings when the methodic
        /// uses them, else the default.
        /// </summary>
        private static RunInfo Calculate(DeviceTaskMethodic methodic, List<PointInfo> points)
        {
            CalculationParameters parameters = methodic.IsUseUserProcessingSettings ? CalculationParameters.FromFile(methodic) : null;
            List<ChannelSetting> settings = parameters != null ? parameters.GetChannelSettings() : new List<ChannelSetting>();
            var runInfo = new RunInfo();
            var resultPoints = points.ToDictionary(o => o, o => new PointInfo
            {
                Position = o.Position, PositionName = o.PositionName, PointType = o.PointType, Name = o.Name, Color = o.Color
            });
            runInfo.Points.AddRange(resultPoints.Values);
            var thresholds = new Dictionary<string, double>();
            foreach (string channel in points.SelectMany(o => o.PointResults.Channels.Keys).Distinct())
            {
                var curves = points.Where(o => o.PointResults.Channels.ContainsKey(channel)).ToDictionary(o => o,
                    o => CurveAnalysis.Normalize((double[])o.PointResults.Channels[channel].Values[ResultNames.FluorescenceValues]));
                ChannelSetting setting = settings.FirstOrDefault(o => o.ChannelName == channel);
                double threshold = setting != null && setting.CalculationSettings != null && setting.CalculationSettings.Threshold > 0
                    ? setting.CalculationSettings.Threshold
                    : CurveAnalysis.DefaultThreshold(curves.Values);
                thresholds.Add(channel, threshold);
                foreach (var curve in curves)
                {
                    double? ct = CurveAnalysis.GetCt(curve.Value, threshold);
                    var result = new ChannelResult { IsError = curve.Key.PointResults.Channels[channel].IsError };
                    result.Values.Add(ResultNames.FluorescenceValues, curve.Value);
                    if (ct.HasValue)
                        result.Values.Add(ResultNames.Ct, ct.Value);
                    result.Values.Add(ResultNames.Estimation, (int)CurveAnalysis.Estimate(ct));
                    resultPoints[curve.Key].PointResults.Channels.Add(channel, result);
                }
            }
            runInfo.RunValues.Add(ResultNames.Threashold, thresholds);
            return runInfo;
        }

        /// <summary>
        /// A result for each sample position that was measured, with its values per channel.
        /// </summary>
        private static void StoreResults(DeviceTask task, DeviceTaskMethodic methodic,
                                         IEnumerable<DeviceTaskMethodicPosition> positions, RunInfo runInfo)
        {
            foreach (var position in positions.Where(o => o.IdSample.HasValue))
            {
                PointInfo point = runInfo.Points.FirstOrDefault(o => o.Position == position.PositionNum);
                if (point == null)
                    continue;
                long idSample = position.IdSample.Value, idMethodic = methodic.IdMethodic;
                SampleOrder order = SampleOrder.Find(o => o.IdSample == idSample && o.IdMethodic == idMethodic).FirstOrDefault();
                var result = new SampleResult
                {
                    IdOrder = order != null ? order.Id : 0,
                    IdTaskMethodic = methodic.Id,
                    IdTask = task.Id,
                    ResultStatus = SampleResultStatuses.Calculated
                };
                result.Save();
                foreach (var channel in point.PointResults.Channels)
                {
                    new SampleResultSet
                    {
                        IdResult = result.Id,
                        ChannelName = channel.Key,
                        Ct = channel.Value.Values.ContainsKey(ResultNames.Ct) ? (double?)channel.Value.Values[ResultNames.Ct] : null,
                        Estimation = (int)channel.Value.Values[ResultNames.Estimation]
                    }.Save();
                }
            }
        }

        /// <summary>
        /// True when every methodic has at least the positions it needs (a tube per reaction mix,
        /// and as many for each required reagent) and none of them is left empty; otherwise the
        /// user is asked whether to go on, unless the setting says not to ask.
        /// </summary>
        public static bool CheckMethodicsFilling(Dictionary<DeviceTaskMethodic, ICollection<DeviceTaskMethodicPosition>> methodicsPositions)
        {
            var notFilled = methodicsPositions.Where(o => !IsFilled(o.Key, o.Value)).Select(o => o.Key.Methodic.ShortName).ToList();
            if (notFilled.Count == 0 || Settings.Default.NotShowMethodicNotFullFilled)
                return true;
            return MessageDialog.AskQuestion(string.Format(MethodicNotFullFilledQuestion, string.Join(", ", notFilled)), "Внимание");
        }

        private static bool IsFilled(DeviceTaskMethodic methodic, ICollection<DeviceTaskMethodicPosition> positions)
        {
            int mixes = methodic.ReactionMixes.Count;
            int required = methodic.Methodic.Reagents.Count(o => o.RequireConstraint == (int)RequireConstraint.Required);
            return positions.Count >= mixes + required * mixes && positions.All(o => o.IdSample.HasValue || o.IdReagentRepeat.HasValue);
        }
    }
}
