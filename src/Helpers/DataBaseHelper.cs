/*
 * Deletes the rows tied to device task methodics, their sample orders and their results, removing
 * child rows before the rows that their subqueries read. DeleteDeviceTask calls
 * DeleteDeviceTaskMethodic for each methodic, and that method calls DeleteResults with
 * deleteOldResults true. The archived methods repeat this pattern on the Archived tables.
 * DeleteOrderOnPositionsAndCheckSamples removes orders by (sample, task methodic) pair, together
 * with given positions, and then reports which of those samples still have positions. Each method
 * gets its provider from a new ROTOR_DB_dboDB and runs each statement through its own Execute
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using DataAccess.Entities;
using SubSonic.DataProviders;

namespace DeviceHighDriverLib.Helpers
{
    /// <summary>
    /// Holds only static methods and keeps no state between calls.
    /// </summary>
    public class DataBaseHelper
    {
        /// <summary>
        /// This is an iterator, so none of the deletes run until the caller starts enumerating the
        /// result, and a result that is never enumerated deletes nothing. Each pair is (sample id,
        /// task methodic id). The method yields the distinct sample ids from those pairs that still
        /// have position rows after the deletes. orderIds and positionIds are enumerated several
        /// times, so they need to give the same items each time.
        /// </summary>
        public static IEnumerable<long> DeleteOrderOnPositionsAndCheckSamples(IEnumerable<long> positionIds,
                                                                              IEnumerable<Wintellect.PowerCollections.Pair<long, long>> orderIds)
        {
            ROTOR_DB_dboDB db = new ROTOR_DB_dboDB();
            var p = db.Provider;
            // Holds only the sample half of each pair. It is the emptiness check for every
            // pair-based statement below and the sample filter of the final query.
            long[] ids = orderIds.Select(o => o.First).ToArray();
            // Builds a row-value filter from the pairs as literal text. For example, pairs (5,7)
            // and (6,7) give WHERE (sample column, task methodic column) IN ((5,7),(6,7)). The
            // order delete and the order id subquery both use it.
            string whereOrder = string.Format
                ("WHERE ({0},{1}) IN ({2})",
                 SampleOrdersTable.IdSampleColumn, SampleOrdersTable.IdTaskMethodicColumn,
                 String.Join(",",
                             orderIds.Select(o => String.Format("({0},{1})", o.First, o.Second)).ToArray()));
            String sqlDelete = string.Format
                ("DELETE FROM {0} {1}",
                 SampleOrdersTable.TableName, whereOrder);
            String subQuery = String.Format
                ("SELECT {1} FROM {0} {2}",
                 SampleOrdersTable.TableName, SampleOrdersTable.IdColumn, whereOrder);
            // Selects the ids of the orders matching the pairs, and both result-related deletes
            // reuse it.
            SubSonic.Query.SqlQuery sampleOrderIdQuery = new SubSonic.Query.SqlQuery(p, subQuery);
            // Selects the ids of results belonging to those orders. The result set delete depends
            // on it, so that delete must run while the results still exist.
            SubSonic.Query.SqlQuery sampleResultIdQuery = new SubSonic.Query.Select(p, SampleResultsTable.IdColumn)
                .From<SampleResult>()
                .Where(db.SampleResultsDef.IdOrder).In(sampleOrderIdQuery);
            // Result sets go first because they are found through the results of those orders.
            // Without pairs the row-value filters would be an empty IN list, so the deletes that
            // use them are skipped.
            if (ids.Length > 0)
            new SubSonic.Query.Delete<SampleResultSet>(p)
                .Where(db.SampleResultSetsDef.IdResult).In(sampleResultIdQuery)
                .Execute();
            // Results are deleted before the orders, since sampleOrderIdQuery reads the order
            // table and would match nothing once the orders are gone.
            if (ids.Length > 0)
            new SubSonic.Query.Delete<SampleResult>(p)
                .Where(db.SampleResultsDef.IdOrder).In(sampleOrderIdQuery)
                .Execute();
            // The orders themselves go last of the three, using the same pair filter.
            if (ids.Length > 0)
            new SubSonic.Query.SqlQuery(p, sqlDelete).Execute();
            // Positions are deleted by their own ids, independent of the pairs. An empty
            // positionIds skips this step, so no empty In list is built.
            if (positionIds.Count() > 0)
            new SubSonic.Query.Delete<DeviceTaskMethodicPosition>(p)
                .Where(DeviceTaskMethodicPositionsTable.IdColumn).In(positionIds)
                .Execute();

            // Parameter values are matched by the same (sample, task methodic) pairs, under this
            // table's own column names.
            string sqlDeletePV = string.Format
                (@"DELETE FROM {0} WHERE ({1},{2}) IN ({3})", ResultFunctionParameterValuesTable.TableName, 
                ResultFunctionParameterValuesTable.IdSampleColumn, 
                ResultFunctionParameterValuesTable.IdDeviceTaskMethodicColumn, 
                string.Join(",", orderIds.Select(o => String.Format("({0},{1})", o.First, o.Second)).ToArray()));
            if (ids.Length > 0)
            new SubSonic.Query.SqlQuery(p, sqlDeletePV).Execute();

            // With no pairs there are no samples to check, so the sequence ends empty.
            if (ids.Length == 0)
                yield break;

            // Grouping by sample id makes each remaining sample appear once. For example, with
            // pairs (5,7) and (6,7), where only sample 5 still has a position row, this yields
            // just 5.
            var q = new SubSonic.Query.Select(p, SubSonic.Query.Aggregate.GroupBy(db.DeviceTaskMethodicPositionsDef.IdSample))
                    .From<DeviceTaskMethodicPosition>()
                    .Where(DeviceTaskMethodicPositionsTable.IdSampleColumn).In(ids);
            // The reader stays open across yields and is disposed when enumeration finishes or the
            // enumerator is disposed.
            using (var r = q.ExecuteReader())
                while (r.Read())
                    yield return (long)r[0];
        }

        /// <summary>
        /// Clears each methodic of the task through DeleteDeviceTaskMethodic before deleting the
        /// task row itself.
        /// </summary>
        public static void DeleteDeviceTask(DeviceTask deviceTask)
        {
            foreach(var dtm in deviceTask.DeviceTaskMethodics)
                DeleteDeviceTaskMethodic(dtm);
            deviceTask.Delete();
        }

        /// <summary>
        /// Orders are released back to the queue rather than deleted. The methodic's results,
        /// positions, reagent repeats and calibration links are all removed before the methodic
        /// row.
        /// </summary>
        public static void DeleteDeviceTaskMethodic(DeviceTaskMethodic taskMethodic)
        {
            ApplicationLogger.Log("DeleteDeviceTaskMethodic");

            IDataProvider provider = new ROTOR_DB_dboDB().Provider;

            // The status reset must run before the next update. That update clears IdTaskMethodic,
            // after which this filter would match no order.
            new SubSonic.Query.Update<SampleOrder>(provider)
                .Set(o => o.Status == (int)SampleStatus.Enqueued)
                .Where(o => o.IdTaskMethodic == taskMethodic.Id)
                .Execute();
            new SubSonic.Query.Update<SampleOrder>(provider)
                .Set(o => o.IdTaskMethodic == null)
                .Where(o => o.IdTaskMethodic == taskMethodic.Id)
                .Execute(); 

            // Passing true removes every result of the methodic, completed ones included. The call
            // also resets the methodic's status and error message.
            DeleteResults(taskMethodic, true);

            //delete reagent repeats
            List<long> repeatIds = new List<long>();
            // Repeat ids are read from the positions before those positions are deleted, because
            // the positions are the only link from the methodic to its repeats used here. Distinct
            // keeps each id once.
            SubSonic.Query.SqlQuery repeatQuery = new SubSonic.Query.Select(provider, DeviceTaskMethodicPositionsTable.IdReagentRepeatColumn);
            repeatQuery.Distinct = true;
            using (var r = repeatQuery
                                    .From<DeviceTaskMethodicPosition>()
                                    .Where(DeviceTaskMethodicPositionsTable.IdTaskMethodicColumn).IsEqualTo(taskMethodic.Id)
                                    .And(DeviceTaskMethodicPositionsTable.IdReagentRepeatColumn).IsNotNull()
                                    .ExecuteReader())
            {
                while (r.Read())
                    repeatIds.Add(r.GetInt64(0));
                r.Close();
            }

            new SubSonic.Query.Delete<DeviceTaskMethodicPosition>(provider)
                .Where<DeviceTaskMethodicPosition>(o => o.IdTaskMethodic == taskMethodic.Id)
                .Execute();

            // This is skipped when no position referenced a repeat, so no empty In list is sent.
            if (repeatIds.Count > 0)
                new SubSonic.Query.Delete<ReagentRepeat>(provider)
                    .Where(ReagentRepeatsTable.IdColumn).In(repeatIds)
                    .Execute();

            new SubSonic.Query.Delete<CalibrationTaskMethodic>(provider)
                .Where<CalibrationTaskMethodic>(o => o.IdTaskMethodic == taskMethodic.Id)
                .Execute();

            // The methodic row goes last, after every row filtered by its id.
            taskMethodic.Delete();

        }

        /// <summary>
        /// Performs a partial clear that keeps sample results with Completed status, along with
        /// their result sets.
        /// </summary>
        public static void DeleteResults(DeviceTaskMethodic taskMethodic)
        {
            DeleteResults(taskMethodic, false);
        }

        /// <summary>
        /// Resets the methodic to NotInQueue with no error and saves it before deleting anything.
        /// deleteOldResults chooses between removing all sample results and removing only those not
        /// Completed. Run results, parameter values and graph component values of the methodic are
        /// deleted in both cases.
        /// </summary>
        public static void DeleteResults(DeviceTaskMethodic taskMethodic, bool deleteOldResults)
        {
            IDataProvider provider = new ROTOR_DB_dboDB().Provider;

            taskMethodic.ErrorMessage = null;
            taskMethodic.Status = (int)ObjectStatus.NotInQueue;
            taskMethodic.Save();

            if (deleteOldResults)
            {
                // Result sets are deleted first because they are selected through result ids, and
                // the next statement removes those results.
                new SubSonic.Query.Delete<SampleResultSet>(provider)
                    .Where(SampleResultSetsTable.IdResultColumn).In(
                        new SubSonic.Query.Select(provider, SampleResultsTable.IdColumn)
                            .From<SampleResult>()
                            .Where<SampleResult>(o => o.IdTaskMethodic == taskMethodic.Id)
                    )
                    .Execute();

                new SubSonic.Query.Delete<SampleResult>(provider)
                    .Where<SampleResult>(o => o.IdTaskMethodic == taskMethodic.Id)
                    .Execute();
            }
            else
            {
                // Runs the same two deletes, restricted to results that are not Completed. For
                // example, of two results with statuses Completed and NotInQueue, only the
                // Completed one and its sets remain.
                new SubSonic.Query.Delete<SampleResultSet>(provider)
                    .Where(SampleResultSetsTable.IdResultColumn).In(
                        new SubSonic.Query.Select(provider, SampleResultsTable.IdColumn)
                            .From<SampleResult>()
                            .Where<SampleResult>(o => o.IdTaskMethodic == taskMethodic.Id &&
                                                      o.ResultStatus != (int)ObjectStatus.Completed)
                    )
                    .Execute();

                new SubSonic.Query.Delete<SampleResult>(provider)
                    .Where<SampleResult>(o => o.IdTaskMethodic == taskMethodic.Id &&
                                              o.ResultStatus != (int)ObjectStatus.Completed)
                    .Execute();
            }

            // Run result set rows are removed before the run results, because the subquery reads
            // the run result table.
            new SubSonic.Query.Delete<RunResultSet>(provider)
                .Where(RunResultSetsTable.IdResultColumn).In(
                    new SubSonic.Query.Select(provider, RunResultSetsTable.IdColumn)
                        .From<RunResult>()
                        .Where<RunResult>(o => o.IdTaskMethodic == taskMethodic.Id)
                )
                .Execute();

            new SubSonic.Query.Delete<RunResult>(provider)
                .Where<RunResult>(o => o.IdTaskMethodic == taskMethodic.Id)
                .Execute();

            new SubSonic.Query.Delete<ResultFunctionParameterValue>(provider)
                    .Where<ResultFunctionParameterValue>(o => o.IdDeviceTaskMethodic == taskMethodic.Id)
                    .Execute();

            new SubSonic.Query.Delete<GraphComponentValue>(provider)
                    .Where<GraphComponentValue>(o => o.IdDeviceTaskMethodic == taskMethodic.Id)
                    .Execute();
        }

        


        /// <summary>
        /// Acts as the archived counterpart of DeleteDeviceTaskMethodic. Archived orders are only
        /// detached, with no status reset, and there are no reagent repeats or calibration links to
        /// clear. Here, positions are deleted before the results.
        /// </summary>
        public static void DeleteArchivedDeviceTaskMethodic(ArchivedDeviceTaskMethodic taskMethodic)
        {
            IDataProvider provider = new ROTOR_DB_dboDB().Provider;

            new SubSonic.Query.Update<ArchivedSampleOrder>(provider)
                .Set(o => o.IdTaskMethodic == null)
                .Where(o => o.IdTaskMethodic == taskMethodic.Id)
                .Execute();

            new SubSonic.Query.Delete<ArchivedDeviceTaskMethodicPosition>(provider)
                .Where<ArchivedDeviceTaskMethodicPosition>(o => o.IdTaskMethodic == taskMethodic.Id)
                .Execute();

            // Clears every archived result of the methodic, completed ones included, and saves the
            // methodic as NotInQueue before its row is deleted.
            DeleteArchivedResults(taskMethodic, true);

            taskMethodic.Delete();
        }

        /// <summary>
        /// Keeps archived sample results that have Completed status.
        /// </summary>
        public static void DeleteArchivedResults(ArchivedDeviceTaskMethodic taskMethodic)
        {
            DeleteArchivedResults(taskMethodic, false);
        }
        /// <summary>
        /// Follows the same steps and ordering as DeleteResults, applied to the Archived tables.
        /// Each archived result set delete must likewise come before the result delete whose table
        /// its subquery reads.
        /// </summary>
        public static void DeleteArchivedResults(ArchivedDeviceTaskMethodic taskMethodic, bool deleteOldResults)
        {
            IDataProvider provider = new ROTOR_DB_dboDB().Provider;

            taskMethodic.ErrorMessage = null;
            taskMethodic.Status = (int)ObjectStatus.NotInQueue;
            taskMethodic.Save();

            if (deleteOldResults)
            {
                new SubSonic.Query.Delete<ArchivedSampleResultSet>(provider)
                    .Where(ArchivedSampleResultSetsTable.IdResultColumn).In(
                        new SubSonic.Query.Select(provider, ArchivedSampleResultsTable.IdColumn)
                            .From<ArchivedSampleResult>()
                            .Where<ArchivedSampleResult>(o => o.IdTaskMethodic == taskMethodic.Id)
                    )
                    .Execute();
                new SubSonic.Query.Delete<ArchivedSampleResult>(provider)
                    .Where<ArchivedSampleResult>(o => o.IdTaskMethodic == taskMethodic.Id)
                    .Execute();
            }
            else
            {
                new SubSonic.Query.Delete<ArchivedSampleResultSet>(provider)
                    .Where(ArchivedSampleResultSetsTable.IdResultColumn).In(
                        new SubSonic.Query.Select(provider, ArchivedSampleResultsTable.IdColumn)
                            .From<ArchivedSampleResult>()
                            .Where<ArchivedSampleResult>(o => o.IdTaskMethodic == taskMethodic.Id &&
                                                              o.ResultStatus != (int)ObjectStatus.Completed)
                    )
                    .Execute();
                new SubSonic.Query.Delete<ArchivedSampleResult>(provider)
                    .Where<ArchivedSampleResult>(o => o.IdTaskMethodic == taskMethodic.Id && 
                                                      o.ResultStatus != (int)ObjectStatus.Completed)
                    .Execute();
            }

            // Run data, parameter values and graph values are cleared regardless of
            // deleteOldResults, as in DeleteResults.
            new SubSonic.Query.Delete<ArchivedRunResultSet>(provider)
                .Where(ArchivedRunResultSetsTable.IdResultColumn).In(
                    new SubSonic.Query.Select(provider, ArchivedRunResultSetsTable.IdColumn)
                        .From<ArchivedRunResult>()
                        .Where<ArchivedRunResult>(o => o.IdTaskMethodic == taskMethodic.Id)
                )
                .Execute();
            new SubSonic.Query.Delete<ArchivedRunResult>(provider)
                .Where<ArchivedRunResult>(o => o.IdTaskMethodic == taskMethodic.Id)
                .Execute();

            new SubSonic.Query.Delete<ArchivedResultFunctionParameterValue>(provider)
                .Where<ArchivedResultFunctionParameterValue>(o => o.IdDeviceTaskMethodic == taskMethodic.Id)
                .Execute();

            new SubSonic.Query.Delete<ArchivedGraphComponentValue>(provider)
                    .Where<ArchivedGraphComponentValue>(o => o.IdDeviceTaskMethodic == taskMethodic.Id)
                    .Execute();
        }
    }
}
