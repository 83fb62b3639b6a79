/*
 * Two enums describe a reagent's kind and when it must be placed, and a converter gives each
 * reagent kind its display text through EnumTextConverter's map of values to strings.
 */
using System.Collections.Generic;
using Utilities.Converters;

namespace MethodicDescriptionLib
{
    /// <summary>
    /// What a reagent is (<see cref="DataAccess.Entities.Reagent.Type"/>).
    /// </summary>
    public enum E_ReagentType
    {
        ReagentKit = 0,
        Reference = 1,
        ControlBlood = 2
    }

    /// <summary>
    /// When a reagent must be placed (<see cref="DataAccess.Entities.Reagent.RequireConstraint"/>).
    /// </summary>
    public enum E_ReagentConstraint
    {
        Required = 0,
        Concentration = 1,
        RequireAll = 2,
        RequireOne = 3,
        RequireOneRequired = 4
    }

    public class E_ReagentTypeTypeConverter : EnumTextConverter<E_ReagentType>
    {
        /// <summary>
        /// All three E_ReagentType members get a text here; a member added to the enum has none
        /// until it gets an entry in this map.
        /// </summary>
        public E_ReagentTypeTypeConverter()
            : base(new Dictionary<E_ReagentType, string>
            {
                { E_ReagentType.ReagentKit, "набор реагентов" },
                { E_ReagentType.Reference, "калибратор" },
                { E_ReagentType.ControlBlood, "контрольный образец" }
            })
        {
        }
    }
}
