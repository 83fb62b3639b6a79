/*
 * Entities for methodics, their reaction mixes, reagents and reagent series, plus name-only lookup
 * rows. Navigation properties are not columns, because EntityBase keeps only simple-typed
 * properties. Single references go through the cached Load. Each list property runs a new Find on
 * every read, matching child rows whose IdMethodic or IdCompatibility equals this row's Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataAccess.Entities
{
    [Table("Methodics")]
    public class Methodic : EntityBase<Methodic>
    {
        private ReagentSerie _lastUsedSerie;

        public string Code { get; set; }

        public string ShortName { get; set; }

        /// <summary>
        /// A <see cref="MethodicStatus"/> or <see cref="MethodicState"/> value.
        /// </summary>
        public int Status { get; set; }

        public long IdCompatibility { get; set; }

        public long IdGroup { get; set; }

        public long? IdLastUsedSerie { get; set; }

        public DateTime PublicationDate { get; set; }

        public ReagentSerie LastUsedSerie
        {
            // Load returns null while IdLastUsedSerie is null. It queries again only when the id
            // differs from the cached serie's: if IdLastUsedSerie is changed from 5 to 7 directly,
            // the next read fetches row 7.
            get { return Load(ref _lastUsedSerie, IdLastUsedSerie); }
            set
            {
                _lastUsedSerie = value;
                // The serie's Id is copied at this point. An unsaved serie gives 0, and saving it
                // afterwards does not update IdLastUsedSerie.
                IdLastUsedSerie = value == null ? (long?)null : value.Id;
            }
        }

        public IList<ReactionMix> ReactionMixes
        {
            // For an unsaved methodic Id is 0, so this returns the rows whose IdMethodic is 0.
            get { return ReactionMix.Find(o => o.IdMethodic == Id); }
        }

        public IList<Reagent> Reagents
        {
            get { return Reagent.Find(o => o.IdMethodic == Id); }
        }

        public IList<ReagentSerie> ReagentSeries
        {
            get { return ReagentSerie.Find(o => o.IdMethodic == Id); }
        }
    }

    [Table("MethodicCompatibilities")]
    public class MethodicCompatibility : EntityBase<MethodicCompatibility>
    {
        public string Name { get; set; }

        public long? IdAnalisysTemplate { get; set; }

        public IList<Methodic> Methodics
        {
            get { return Methodic.Find(o => o.IdCompatibility == Id); }
        }
    }

    public static class MethodicCompatibilitiesTable
    {
        /// <summary>
        /// Table-qualified forms of the column names, which stay unambiguous when
        /// MethodicCompatibilities is joined with other tables that also have Id or Name.
        /// </summary>
        public const string IdColumnQualifiedName = "MethodicCompatibilities.Id";
        public const string NameColumnQualifiedName = "MethodicCompatibilities.Name";
    }

    public static class MethodicBiomaterialsTable
    {
        public const string IdMethodicColumn = "IdMethodic";
    }

    [Table("ReactionMixes")]
    public class ReactionMix : EntityBase<ReactionMix>
    {
        private Methodic _methodic;

        public long IdMethodic { get; set; }

        public string Name { get; set; }

        public int OrderID { get; set; }

        public Methodic Methodic
        {
            get { return Load(ref _methodic, IdMethodic); }
        }
    }

    [Table("Reagents")]
    public class Reagent : EntityBase<Reagent>
    {
        public long IdMethodic { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// A <see cref="MethodicDescriptionLib.E_ReagentType"/> value.
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// A <see cref="MethodicDescriptionLib.E_ReagentConstraint"/> value.
        /// </summary>
        public int RequireConstraint { get; set; }

        public int ReagentsOrder { get; set; }
    }

    [Table("ReagentSeries")]
    public class ReagentSerie : EntityBase<ReagentSerie>
    {
        public const int OutOfDate = 1;
        public const int ForInnerUseOnly = 2;

        private Methodic _methodic;

        public long IdMethodic { get; set; }

        public string Name { get; set; }

        public int Status { get; set; }

        public Methodic Methodic
        {
            get { return Load(ref _methodic, IdMethodic); }
            set
            {
                _methodic = value;
                // Unlike LastUsedSerie, this setter reads value.Id without a null check, so the
                // value must not be null; IdMethodic is not nullable.
                IdMethodic = value.Id;
            }
        }
    }

    [Table("Biomaterials")]
    public class Biomaterial : EntityBase<Biomaterial>
    {
        public string Name { get; set; }
    }

    [Table("DeviceModels")]
    public class DeviceModel : EntityBase<DeviceModel>
    {
        public string Name { get; set; }
    }

    [Table("Devices")]
    public class Device : EntityBase<Device>
    {
        public string Name { get; set; }
    }
}
