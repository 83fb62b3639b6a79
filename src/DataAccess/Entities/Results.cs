/*
 * Entities for sample, run and function-parameter results and their per-channel sets. Several
 * [Table] attributes take their name from a constant in the static class next to the entity, so
 * the mapping and text-built queries share one string. The remaining classes name their tables
 * inline.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace DataAccess.Entities
{
    [Table(SampleResultsTable.TableName)]
    public class SampleResult : EntityBase<SampleResult>
    {
        public long IdOrder { get; set; }

        public long IdTaskMethodic { get; set; }

        public long IdTask { get; set; }

        public int ResultStatus { get; set; }
    }

    public static class SampleResultsTable
    {
        public const string TableName = "SampleResults";
        public const string IdColumn = "Id";
        public const string IdOrderColumn = "IdOrder";
        public const string ResultStatusColumn = "ResultStatus";
    }

    /// <summary>
    /// A sample result's values in one channel.
    /// </summary>
    [Table(SampleResultSetsTable.TableName)]
    public class SampleResultSet : EntityBase<SampleResultSet>
    {
        public long IdResult { get; set; }

        public string ChannelName { get; set; }

        /// <summary>
        /// Nullable: a result with no Ct is stored as DBNull and read back as null.
        /// </summary>
        public double? Ct { get; set; }

        /// <summary>
        /// A <see cref="CalculationLib.CurveEstimation"/> value.
        /// </summary>
        public int Estimation { get; set; }
    }

    public static class SampleResultSetsTable
    {
        public const string TableName = "SampleResultSets";
        public const string IdResultColumn = "IdResult";
    }

    [Table("RunResults")]
    public class RunResult : EntityBase<RunResult>
    {
        public long IdTaskMethodic { get; set; }
    }

    [Table("RunResultSets")]
    public class RunResultSet : EntityBase<RunResultSet>
    {
        public long IdResult { get; set; }
    }

    /// <summary>
    /// Unlike SampleResultSetsTable, this class has no TableName, and RunResultSet names its table
    /// inline, so the two strings are kept in step by hand.
    /// </summary>
    public static class RunResultSetsTable
    {
        public const string IdColumn = "Id";
        public const string IdResultColumn = "IdResult";
    }

    [Table(ResultFunctionParameterValuesTable.TableName)]
    public class ResultFunctionParameterValue : EntityBase<ResultFunctionParameterValue>
    {
        /// <summary>
        /// ResultFunctionParameterValuesTable holds these two names as strings; keep them equal to
        /// the property names, which EntityBase uses as the column names.
        /// </summary>
        public long IdSample { get; set; }

        public long IdDeviceTaskMethodic { get; set; }
    }

    public static class ResultFunctionParameterValuesTable
    {
        public const string TableName = "ResultFunctionParameterValues";
        public const string IdSampleColumn = "IdSample";
        public const string IdDeviceTaskMethodicColumn = "IdDeviceTaskMethodic";
    }

    [Table("GraphComponentValues")]
    public class GraphComponentValue : EntityBase<GraphComponentValue>
    {
        public long IdDeviceTaskMethodic { get; set; }
    }
}
