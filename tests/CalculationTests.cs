/*
 * Runs DeviceTaskManager.CalculateTask over a saved task whose run file the constructor writes,
 * and checks the stored sample results, the statuses of methodics and task, and the written result
 * file. It also checks when a second calculation happens and how a moved position is matched to
 * its sample. The constructor saves one methodic with samples at positions 1 and 2 and another at
 * position 3. The run has points only at 1 and 2, so the second methodic has no data. xUnit builds
 * a new instance for each test, so each test starts from its own task and run.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entities;
using DataAccess.Enums;
using DeviceHighDriverLib.Helpers;
using DeviceTaskDescriptionLib;
using MethodicDescriptionLib;
using Xunit;

namespace DeviceHighDriverLib.Tests
{
    /// <summary>
    /// A task's calculation from a run file that the test writes where the device leaves it.
    /// </summary>
    public class CalculationTests
    {
        private DeviceTask task;
        private DeviceTaskMethodic measured, notMeasured;

        public CalculationTests()
        {
            TestResultsFolder.Use();
            task = new DeviceTask { Name = "calculation" };
            task.Save();
            // measured covers positions 1 and 2, which the run below has; notMeasured covers
            // position 3, which it lacks.
            measured = Methodic(1, 2);
            notMeasured = Methodic(3);

            var run = new RunInfo();
            // Position 1: the FAM baseline is the mean of the first five readings, 10, so the
            // normalised curve is six zeros, then 10, 20, 30, 40. HEX is flat, so it normalises to
            // all zeros.
            run.Points.Add(Point(1, new[] { 10.0, 10, 10, 10, 10, 10, 20, 30, 40, 50 }, new[] { 3.0, 3, 3, 3, 3, 3, 3, 3, 3, 3 }));
            // Position 2: baseline 5, normalised to eight zeros, then 10, 20. It has no HEX
            // channel, so the only HEX result set comes from position 1.
            run.Points.Add(Point(2, new[] { 5.0, 5, 5, 5, 5, 5, 5, 5, 15, 25 }, null));
            // Written where CalculateTask reads the device's run data for this task.
            run.Save(DeviceTaskManager.GetRunDataFilePath(task));
        }

        private DeviceTaskMethodic Methodic(params int[] positions)
        {
            var methodic = new DeviceTaskMethodic { Task = task };
            methodic.Save();
            foreach (int positionNum in positions)
            {
                var sample = new Sample { Number = positionNum.ToString() };
                sample.Save();
                new DeviceTaskMethodicPosition { IdTaskMethodic = methodic.Id, PositionNum = positionNum, Sample = sample }.Save();
            }
            return methodic;
        }

        private static PointInfo Point(int position, double[] fam, double[] hex)
        {
            var point = new PointInfo { Position = position };
            point.PointResults.Channels.Add("FAM", new ChannelResult { Values = { { ResultNames.FluorescenceValues, fam } } });
            if (hex != null)
                point.PointResults.Channels.Add("HEX", new ChannelResult { Values = { { ResultNames.FluorescenceValues, hex } } });
            return point;
        }

        [Fact]
        public void CalculateTask_StoresCtPerSampleAndChannelSetsStatusesAndWritesTheRun()
        {
            var contexts = DeviceTaskManager.CalculateTask(null, task);

            // Only measured gets a context, because no point of the run stands at notMeasured's
            // position 3.
            Assert.Equal(new[] { measured }, contexts.Keys.ToArray());
            long idTask = task.Id;
            var results = SampleResult.Find(o => o.IdTask == idTask);
            Assert.Equal(2, results.Count);
            var sets = results.ToDictionary(o => o.Id, o => { long id = o.Id; return SampleResultSet.Find(s => s.IdResult == id); });
            var famCts = sets.Values.Select(o => o.Single(s => s.ChannelName == "FAM").Ct.Value).OrderBy(o => o).ToArray();
            // No threshold is set, so FAM's default is a tenth of its highest normalised reading,
            // 40, which is 4.0. Position 1 first reaches it at index 6 (10, after 0): 6 + 4/10 =
            // 6.4. Position 2 reaches it at index 8: 8 + 4/10 = 8.4.
            Assert.Equal(6.4, famCts[0], 9);
            Assert.Equal(8.4, famCts[1], 9);
            var hex = sets.Values.SelectMany(o => o).Single(o => o.ChannelName == "HEX");
            // HEX never rises above its baseline, so its threshold is infinite, no Ct is found and
            // the verdict is Negative.
            Assert.Null(hex.Ct);
            Assert.Equal((int)CalculationLib.CurveEstimation.Negative, hex.Estimation);

            Assert.Equal(MethodicState.Executed, Reload(measured).Status);
            Assert.Equal(MethodicState.NotExecuted, Reload(notMeasured).Status);
            // With one methodic executed and one not, the task is partially executed.
            Assert.Equal((int)TaskState.PartiallyExecuted, DeviceTask.SingleOrDefault(o => o.Id == idTask).Status);
            var written = RunInfo.Load(DeviceTaskManager.GetResultFilePath(measured));
            Assert.Equal(6.4, (double)written.Points.Single(o => o.Position == 1).PointResults.Channels["FAM"].Values[ResultNames.Ct], 9);
            // The run's thresholds are stored per channel name under RunValues; FAM's is the 4.0
            // derived above.
            Assert.Equal(4.0, ((Dictionary<string, double>)written.RunValues[ResultNames.Threashold])["FAM"], 9);
        }

        [Fact]
        public void CalculateTask_RecalculatesOnlyWhenMarked_WithTheUserSettingsWhenSet()
        {
            DeviceTaskManager.CalculateTask(null, task);
            long idTask = task.Id;
            var calculated = SampleResult.Find(o => o.IdTask == idTask).Select(o => o.Id).ToList();

            // A second calculation with nothing marked returns no contexts and keeps the stored
            // results with their Ids.
            Assert.Empty(DeviceTaskManager.CalculateTask(null, task));
            Assert.Equal(calculated, SampleResult.Find(o => o.IdTask == idTask).Select(o => o.Id).ToList());

            // Both the methodic's flag and its settings file are set, and the task's source
            // results are marked dirty, before the task is calculated again.
            measured.IsUseUserProcessingSettings = true;
            measured.Save();
            new CalculationParameters
            {
                UseUserCalculationParameters = true,
                ChannelSettingsDescriptionList = new List<ChannelSettingsDescription>
                {
                    new ChannelSettingsDescription { ChannelName = "FAM", CalculationSettings = new CalculationSettings { Threshold = 25 } }
                }
            }.ToFile(measured);
            DeviceTaskManager.SetSourceResultsDirty(task);

            var contexts = DeviceTaskManager.CalculateTask(null, task);

            var fam = contexts.Values.Single().RunInfo.Points.Single(o => o.Position == 1).PointResults.Channels["FAM"];
            // With threshold 25 in place of 4, position 1's normalised FAM curve first reaches it
            // at index 8 (30, after 20): 8 + (25 − 20) / (30 − 20) = 8.5.
            Assert.Equal(8.5, (double)fam.Values[ResultNames.Ct], 9);
            // The recalculation replaces the stored results, so none of the earlier result Ids
            // remains.
            Assert.Empty(calculated.Intersect(SampleResult.Find(o => o.IdTask == idTask).Select(o => o.Id)));
        }

        [Fact]
        public void CalculateTask_AfterAPositionMoved_CalculatesTheSampleThatNowStandsThere()
        {
            DeviceTaskManager.CalculateTask(null, task);
            var second = measured.DeviceTaskMethodicPositions.Single(o => o.PositionNum == 2);
            // Position 2 leaves measured and notMeasured's sample takes its place, so the run's
            // point at 2 now belongs to notMeasured.
            second.PositionNum = 5;
            second.Save();
            var moved = notMeasured.DeviceTaskMethodicPositions.Single();
            moved.PositionNum = 2;
            moved.Save();
            DeviceTaskManager.SetSourceResultsDirty(task);

            var contexts = DeviceTaskManager.CalculateTask(null, task);

            // The point is matched by its position and named after the sample that stands there
            // now.
            Assert.Equal(moved.Sample.DisplayingFullId, contexts[notMeasured].RunInfo.Points.Single().Name);
            // measured now has data only at position 1, since nothing was measured at position 5,
            // so it is partially executed.
            Assert.Equal(MethodicState.PartiallyExecuted, Reload(measured).Status);
        }

        /// <summary>
        /// Reads the methodic back from the database by its Id, so the asserted status is the
        /// stored one.
        /// </summary>
        private static DeviceTaskMethodic Reload(DeviceTaskMethodic methodic)
        {
            long id = methodic.Id;
            return DeviceTaskMethodic.SingleOrDefault(o => o.Id == id);
        }
    }
}
