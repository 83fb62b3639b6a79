/*
 * Maps sample rows and their orders for a methodic. A new Sample stamps its creation time and
 * creator, and shows its identifier as prefix, number and suffix, with a missing part read as
 * empty. It reaches its biomaterial by handing a cached field and IdBiomaterial to Load. A
 * SampleOrder ties a sample to a methodic and, once taken, to a task methodic, and its results are
 * queried by its own Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataAccess.Entities
{
    [Table("Samples")]
    public class Sample : EntityBase<Sample>
    {
        private Biomaterial _biomaterial;

        /// <summary>
        /// A new sample is created now by the current user.
        /// </summary>
        public Sample()
        {
            CreatedOn = DateTime.Now;
            // Copies Environment.UserInfo at construction, so changing the current user later
            // leaves existing samples as they are.
            CreatedBy = Environment.UserInfo;
        }

        public string Prefix { get; set; }

        public string Number { get; set; }

        public string Suffix { get; set; }

        public long IdBiomaterial { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public string DisplayingPrefix
        {
            get { return Prefix ?? string.Empty; }
        }

        public string DisplayingSuffix
        {
            get { return Suffix ?? string.Empty; }
        }

        /// <summary>
        /// Prefix, number and suffix as one identifier.
        /// </summary>
        public string DisplayingFullId
        {
            // Number is concatenated as is; e.g. Prefix null, Number "0042" and Suffix "-B" give
            // "0042-B".
            get { return DisplayingPrefix + Number + DisplayingSuffix; }
        }

        public Biomaterial Biomaterial
        {
            get { return Load(ref _biomaterial, IdBiomaterial); }
            set
            {
                // value must not be null, since value.Id is read; the field and the id are set
                // together so the getter's id matches the cached object.
                _biomaterial = value;
                IdBiomaterial = value.Id;
            }
        }
    }

    public static class SamplesTable
    {
        public const string IdColumn = "Id";
    }

    [Table(SampleOrdersTable.TableName)]
    public class SampleOrder : EntityBase<SampleOrder>
    {
        public enum OrderStatus
        {
            Wait = 0,
            ConfigOrdered = 1
        }

        public long IdSample { get; set; }

        public long IdMethodic { get; set; }

        /// <summary>
        /// Null while no task methodic holds the order; MethodicSamplesProvider lists such orders'
        /// samples as free.
        /// </summary>
        public long? IdTaskMethodic { get; set; }

        public int Status { get; set; }

        /// <summary>
        /// Why the sample was ordered again, an <see cref="Enums.OrderRepeatReason"/> value.
        /// </summary>
        public int? Reason { get; set; }

        public IList<SampleResult> SampleResults
        {
            // Runs a new query on every read.
            get { return SampleResult.Find(o => o.IdOrder == Id); }
        }
    }

    public static class SampleOrdersTable
    {
        public const string TableName = "SampleOrders";
        public const string IdColumn = "Id";
        public const string IdSampleColumn = "IdSample";
        public const string IdTaskMethodicColumn = "IdTaskMethodic";
    }
}
