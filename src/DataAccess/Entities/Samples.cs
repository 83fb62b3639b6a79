using System.ComponentModel.DataAnnotations.Schema;

namespace DataAccess.Entities
{
    [Table(SampleOrdersTable.TableName)]
    public class SampleOrder : EntityBase<SampleOrder>
    {
        public long IdSample { get; set; }

        public long? IdTaskMethodic { get; set; }

        public int Status { get; set; }
    }

    public static class SampleOrdersTable
    {
        public const string TableName = "SampleOrders";
        public const string IdColumn = "Id";
        public const string IdSampleColumn = "IdSample";
        public const string IdTaskMethodicColumn = "IdTaskMethodic";
    }
}
