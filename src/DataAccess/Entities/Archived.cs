/*
 * Entity classes for the archive tables, each mapped by its [Table] name to one table. EntityBase
 * supplies the Id and treats each public read-write property of simple type as a column, so only
 * the properties declared here are read, inserted or updated. The static classes beside them hold
 * column names as string constants.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace DataAccess.Entities
{
    // The archive keeps finished tasks' rows in tables of the same shape.

    [Table("ArchivedDeviceTaskMethodics")]
    public class ArchivedDeviceTaskMethodic : EntityBase<ArchivedDeviceTaskMethodic>
    {
        public int Status { get; set; }

        public string ErrorMessage { get; set; }
    }

    [Table("ArchivedDeviceTaskMethodicPositions")]
    public class ArchivedDeviceTaskMethodicPosition : EntityBase<ArchivedDeviceTaskMethodicPosition>
    {
        public long IdTaskMethodic { get; set; }
    }

    [Table("ArchivedSampleOrders")]
    public class ArchivedSampleOrder : EntityBase<ArchivedSampleOrder>
    {
        /// <summary>
        /// Nullable, so Save writes a null id as DBNull and a query reads it back as null.
        /// </summary>
        public long? IdTaskMethodic { get; set; }
    }

    [Table("ArchivedSampleResults")]
    public class ArchivedSampleResult : EntityBase<ArchivedSampleResult>
    {
        public long IdTaskMethodic { get; set; }

        public int ResultStatus { get; set; }
    }

    /// <summary>
    /// These strings are not checked against anything, so keep them equal to the table's column
    /// names, which for mapped properties are the property names EntityBase builds its SQL from.
    /// </summary>
    public static class ArchivedSampleResultsTable
    {
        public const string IdColumn = "Id";
    }

    [Table("ArchivedSampleResultSets")]
    public class ArchivedSampleResultSet : EntityBase<ArchivedSampleResultSet>
    {
        public long IdResult { get; set; }
    }

    public static class ArchivedSampleResultSetsTable
    {
        public const string IdResultColumn = "IdResult";
    }

    [Table("ArchivedRunResults")]
    public class ArchivedRunResult : EntityBase<ArchivedRunResult>
    {
        public long IdTaskMethodic { get; set; }
    }

    [Table("ArchivedRunResultSets")]
    public class ArchivedRunResultSet : EntityBase<ArchivedRunResultSet>
    {
        public long IdResult { get; set; }
    }

    public static class ArchivedRunResultSetsTable
    {
        /// <summary>
        /// Id is a column of every mapped table, but EntityBase leaves it out of the column list
        /// and sets it from INSERT ... RETURNING Id.
        /// </summary>
        public const string IdColumn = "Id";
        public const string IdResultColumn = "IdResult";
    }

    [Table("ArchivedResultFunctionParameterValues")]
    public class ArchivedResultFunctionParameterValue : EntityBase<ArchivedResultFunctionParameterValue>
    {
        public long IdDeviceTaskMethodic { get; set; }
    }

    [Table("ArchivedGraphComponentValues")]
    public class ArchivedGraphComponentValue : EntityBase<ArchivedGraphComponentValue>
    {
        public long IdDeviceTaskMethodic { get; set; }
    }
}
