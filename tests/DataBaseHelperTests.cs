/*
 * Tests the DataBaseHelper deletion helpers against the test database. Each test saves a graph of
 * linked rows through Saved, calls one helper, then uses Exists to check which rows were removed
 * and which survived. Rows refer to each other only by the ids that earlier Save calls assign, so
 * each parent must be saved before any row that uses its Id is built. Rows tied to a second
 * methodic, or to a sample placed elsewhere, are controls that must outlive the call.
 */
using System.Linq;
using CommonLib;
using DataAccess.Entities;
using DeviceHighDriverLib.Helpers;
using Wintellect.PowerCollections;
using Xunit;

namespace DeviceHighDriverLib.Tests
{
    /// <summary>
    /// The clean-up helpers against the test database: each test makes its rows, calls, and checks
    /// what remains.
    /// </summary>
    public class DataBaseHelperTests
    {
        /// <summary>
        /// Saves the entity and hands back the same instance, so a row can be built, stored and
        /// used in one expression; callers read Id from the result, which is only set once Save has
        /// run.
        /// </summary>
        private static T Saved<T>(T entity) where T : EntityBase<T>, new()
        {
            entity.Save();
            return entity;
        }

        private static bool Exists<T>(T entity) where T : EntityBase<T>, new()
        {
            // The id is copied into a local so the query lambda captures a plain long rather than
            // the entity object.
            long id = entity.Id;
            // Asks the store rather than the object, because the in-memory instance still exists
            // after its row has been deleted.
            return EntityBase<T>.Exists(o => o.Id == id);
        }

        [Fact]
        public void DeleteOrderOnPositionsAndCheckSamples_DeletesThePairsAndYieldsSamplesStillPlaced()
        {
            // Two methodics share sample1, so the helper must delete only the rows tied to the
            // (sample, methodic) pairs it is given.
            var methodic = Saved(new DeviceTaskMethodic());
            var otherMethodic = Saved(new DeviceTaskMethodic());
            long sample1 = Saved(new Sample()).Id, sample2 = Saved(new Sample()).Id;
            var order1 = Saved(new SampleOrder { IdSample = sample1, IdTaskMethodic = methodic.Id });
            var order2 = Saved(new SampleOrder { IdSample = sample2, IdTaskMethodic = methodic.Id });
            // Same sample, other methodic: this order must survive, since its pair is not passed
            // in.
            var otherOrder = Saved(new SampleOrder { IdSample = sample1, IdTaskMethodic = otherMethodic.Id });
            // The result hangs off order1 and the result set off the result, so deleting order1
            // must also take out this chain.
            var result = Saved(new SampleResult { IdOrder = order1.Id, IdTaskMethodic = methodic.Id });
            var resultSet = Saved(new SampleResultSet { IdResult = result.Id });
            var position1 = Saved(new DeviceTaskMethodicPosition { IdTaskMethodic = methodic.Id, IdSample = sample1 });
            var position2 = Saved(new DeviceTaskMethodicPosition { IdTaskMethodic = methodic.Id, IdSample = sample2 });
            var otherPosition = Saved(new DeviceTaskMethodicPosition { IdTaskMethodic = otherMethodic.Id, IdSample = sample1 });
            // Parameter values are keyed by sample and methodic together; value matches a passed
            // pair, while otherValue differs only in its methodic.
            var value = Saved(new ResultFunctionParameterValue { IdSample = sample1, IdDeviceTaskMethodic = methodic.Id });
            var otherValue = Saved(new ResultFunctionParameterValue { IdSample = sample1, IdDeviceTaskMethodic = otherMethodic.Id });

            // Deletes the two positions and the orders for the given pairs, and returns the
            // samples that still sit on some other position.
            var stillPlaced = DataBaseHelper.DeleteOrderOnPositionsAndCheckSamples(
                new[] { position1.Id, position2.Id },
                new[] { new Pair<long, long>(sample1, methodic.Id), new Pair<long, long>(sample2, methodic.Id) });
            Assert.True(Exists(order1));

            // sample1 still has otherPosition under otherMethodic, while sample2 has no position
            // left, so only sample1 comes back.
            Assert.Equal(new[] { sample1 }, stillPlaced.ToArray());
            Assert.False(Exists(order1) || Exists(order2) || Exists(result) || Exists(resultSet));
            Assert.False(Exists(position1) || Exists(position2) || Exists(value));
            // The control rows under otherMethodic all survive, which shows the deletion is scoped
            // by methodic and not by sample alone.
            Assert.True(Exists(otherOrder) && Exists(otherPosition) && Exists(otherValue));

            // Positions that hold no sample come with no pairs.
            var emptyPosition = Saved(new DeviceTaskMethodicPosition { IdTaskMethodic = methodic.Id });
            // With an empty pair array nothing comes back, but the position itself is still
            // deleted.
            Assert.Empty(DataBaseHelper.DeleteOrderOnPositionsAndCheckSamples(new[] { emptyPosition.Id }, new Pair<long, long>[0]));
            Assert.False(Exists(emptyPosition));
        }

        [Fact]
        public void DeleteDeviceTask_EnqueuesOrdersAndRemovesTheTaskWithItsData()
        {
            var task = Saved(new DeviceTask());
            var methodic = Saved(new DeviceTaskMethodic { IdTask = task.Id });
            // The status set here is later compared with Enqueued, so the check shows the value
            // the helper writes.
            var order = Saved(new SampleOrder { IdSample = 1, IdTaskMethodic = methodic.Id, Status = 7 });
            var result = Saved(new SampleResult { IdOrder = order.Id, IdTaskMethodic = methodic.Id, ResultStatus = (int)ObjectStatus.Completed });
            var repeat = Saved(new ReagentRepeat());
            var position = Saved(new DeviceTaskMethodicPosition { IdTaskMethodic = methodic.Id, IdReagentRepeat = repeat.Id });
            var calibration = Saved(new CalibrationTaskMethodic { IdTaskMethodic = methodic.Id });

            // Deleting the task should keep its orders but detach them and put them back in the
            // queue, while removing the results, reagent repeats, positions and calibrations under
            // its methodic.
            DataBaseHelper.DeleteDeviceTask(task);

            long orderId = order.Id;
            // The order is reloaded, so the assertions see the stored values rather than the
            // fields set before the call.
            order = SampleOrder.SingleOrDefault(o => o.Id == orderId);
            Assert.Null(order.IdTaskMethodic);
            Assert.Equal((int)SampleStatus.Enqueued, order.Status);
            Assert.False(Exists(result) || Exists(repeat) || Exists(position) || Exists(calibration));
            Assert.False(Exists(methodic) || Exists(task));
        }

        [Fact]
        public void DeleteResults_KeepsCompletedResultsUnlessAskedAndResetsTheMethodic()
        {
            // A status and an error are preset, so that resetting them to NotInQueue and null can
            // be seen afterwards.
            var methodic = Saved(new DeviceTaskMethodic { Status = 5, ErrorMessage = "failed" });
            var completed = Saved(new SampleResult { IdTaskMethodic = methodic.Id, ResultStatus = (int)ObjectStatus.Completed });
            var completedSet = Saved(new SampleResultSet { IdResult = completed.Id });
            // With no ResultStatus set, this result counts as unfinished and is deleted even
            // without the second argument.
            var unfinished = Saved(new SampleResult { IdTaskMethodic = methodic.Id });
            var unfinishedSet = Saved(new SampleResultSet { IdResult = unfinished.Id });
            var runResult = Saved(new RunResult { IdTaskMethodic = methodic.Id });
            var runResultSet = Saved(new RunResultSet { IdResult = runResult.Id });
            var value = Saved(new ResultFunctionParameterValue { IdDeviceTaskMethodic = methodic.Id });
            var graphValue = Saved(new GraphComponentValue { IdDeviceTaskMethodic = methodic.Id });

            // With the default argument, completed results and their sets are kept; unfinished
            // results, run results, parameter values and graph values go.
            DataBaseHelper.DeleteResults(methodic);

            long id = methodic.Id;
            var stored = DeviceTaskMethodic.SingleOrDefault(o => o.Id == id);
            Assert.Equal((int)ObjectStatus.NotInQueue, stored.Status);
            Assert.Null(stored.ErrorMessage);
            Assert.True(Exists(completed) && Exists(completedSet));
            Assert.False(Exists(unfinished) || Exists(unfinishedSet) || Exists(runResult) || Exists(runResultSet));
            Assert.False(Exists(value) || Exists(graphValue));

            // Passing true also removes completed results, together with their sets.
            DataBaseHelper.DeleteResults(methodic, true);

            Assert.False(Exists(completed) || Exists(completedSet));
        }

        [Fact]
        public void DeleteArchivedResultsAndMethodic_WorkOnTheArchivedTables()
        {
            // The same pattern applies to the archived tables, with a status and an error preset
            // so the reset can be observed.
            var methodic = Saved(new ArchivedDeviceTaskMethodic { Status = 5, ErrorMessage = "failed" });
            var order = Saved(new ArchivedSampleOrder { IdTaskMethodic = methodic.Id });
            var position = Saved(new ArchivedDeviceTaskMethodicPosition { IdTaskMethodic = methodic.Id });
            var completed = Saved(new ArchivedSampleResult { IdTaskMethodic = methodic.Id, ResultStatus = (int)ObjectStatus.Completed });
            var completedSet = Saved(new ArchivedSampleResultSet { IdResult = completed.Id });
            var unfinished = Saved(new ArchivedSampleResult { IdTaskMethodic = methodic.Id });
            var runResult = Saved(new ArchivedRunResult { IdTaskMethodic = methodic.Id });
            var runResultSet = Saved(new ArchivedRunResultSet { IdResult = runResult.Id });
            var value = Saved(new ArchivedResultFunctionParameterValue { IdDeviceTaskMethodic = methodic.Id });
            var graphValue = Saved(new ArchivedGraphComponentValue { IdDeviceTaskMethodic = methodic.Id });

            // Clearing results leaves the positions and the completed results in place.
            DataBaseHelper.DeleteArchivedResults(methodic);

            long id = methodic.Id;
            var stored = ArchivedDeviceTaskMethodic.SingleOrDefault(o => o.Id == id);
            Assert.Equal((int)ObjectStatus.NotInQueue, stored.Status);
            Assert.Null(stored.ErrorMessage);
            Assert.True(Exists(completed) && Exists(completedSet) && Exists(position));
            Assert.False(Exists(unfinished) || Exists(runResult) || Exists(runResultSet) || Exists(value) || Exists(graphValue));

            // Deleting the methodic itself removes its positions, all its results and the methodic
            // row, but only detaches its orders.
            DataBaseHelper.DeleteArchivedDeviceTaskMethodic(methodic);

            long orderId = order.Id;
            // The archived order row survives with its methodic link cleared, so the lookup finds
            // it and IdTaskMethodic is null.
            Assert.Null(ArchivedSampleOrder.SingleOrDefault(o => o.Id == orderId).IdTaskMethodic);
            Assert.False(Exists(position) || Exists(completed) || Exists(completedSet) || Exists(methodic));
        }
    }
}
