using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataAccess.Entities;
using SubSonic.Query;
using Utilities.DataVirtualization;

namespace DataAccess.Providers
{
    /// <summary>
    /// A provider whose list leaves out the ids in <see cref="MinusItems"/>.
    /// </summary>
    public interface IMinusItemsProvider
    {
        List<long?> MinusItems { get; }
    }

    /// <summary>
    /// The samples that can be placed for a methodic: those with an order for it that no task
    /// methodic holds, or that <see cref="TaskMethodicId"/> holds, less <see cref="MinusItems"/>
    /// (already placed), filtered by <see cref="SearchExpression"/> and <see cref="Filter"/>; in
    /// order of their ids.
    /// </summary>
    public class MethodicSamplesProvider : IItemsProvider<Sample>, IMinusItemsProvider
    {
        public MethodicSamplesProvider()
        {
            MinusItems = new List<long?>();
        }

        /// <summary>
        /// The methodic; -1 for none, which lists nothing.
        /// </summary>
        public long MethodicId { get; set; }

        public long? TaskMethodicId { get; set; }

        public List<long?> MinusItems { get; private set; }

        public Expression<Func<Sample, bool>> SearchExpression { get; set; }

        /// <summary>
        /// The samples that are shown, applied to the fetched samples; null for all.
        /// </summary>
        public Func<Sample, bool> Filter { get; set; }

        private List<Sample> GetSamples()
        {
            if (MethodicId == -1)
                return new List<Sample>();
            long methodicId = MethodicId;
            long? taskMethodicId = TaskMethodicId;
            var provider = new ROTOR_DB_dboDB().Provider;
            SqlQuery orderedSamples = new Select(provider, SampleOrdersTable.IdSampleColumn).From<SampleOrder>()
                .Where<SampleOrder>(o => o.IdMethodic == methodicId
                                         && (o.IdTaskMethodic == null || o.IdTaskMethodic == taskMethodicId));
            SqlQuery query = new Select(provider).From<Sample>().Where(SamplesTable.IdColumn).In(orderedSamples);
            if (SearchExpression != null)
                query = query.Where(SearchExpression);
            return query.ExecuteTypedList<Sample>().Where(o => !MinusItems.Contains(o.Id) && (Filter == null || Filter(o))).OrderBy(o => o.Id).ToList();
        }

        public int FetchCount()
        {
            return GetSamples().Count;
        }

        public IList<Sample> FetchRange(int startIndex, int count)
        {
            return GetSamples().Skip(startIndex).Take(count).ToList();
        }
    }
}
