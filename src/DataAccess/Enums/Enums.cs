/*
 * Declares the integer codes kept in the entities' int columns, and two converters that hand
 * EnumTextConverter a dictionary of display text for each ReagentsState and OrderRepeatReason
 * value. Several enums hold only some of the codes a column takes; the rest live in constant
 * classes such as DeviceTaskStates and SampleResultStatuses.
 */
using System.Collections.Generic;
using Utilities.Converters;

namespace DataAccess.Enums
{
    /// <summary>
    /// Values of <see cref="Entities.SampleResult.ResultStatus"/> set by the user.
    /// </summary>
    public enum E_ResultStatus
    {
        /// <summary>
        /// 8 comes after SampleResultStatuses' 4 to 7 in the same column.
        /// </summary>
        Authorized = 8
    }

    /// <summary>
    /// Whether a reagent must be placed (<see cref="Entities.Reagent.RequireConstraint"/>).
    /// </summary>
    public enum RequireConstraint
    {
        Required = 0
    }

    /// <summary>
    /// Values of <see cref="Entities.DeviceTask.Status"/> (with <see cref="Entities.DeviceTaskStates"/>).
    /// </summary>
    public enum TaskState
    {
        /// <summary>
        /// 0 equals DeviceTaskStates.Prepare; 2 and 3 make DeviceTask.CanBeCalculated true.
        /// </summary>
        Designed = 0,
        Executed = 2,
        PartiallyExecuted = 3
    }

    /// <summary>
    /// Whether a task methodic's placed reagents let it run.
    /// </summary>
    public enum ReagentsState
    {
        /// <summary>
        /// No explicit values, so Undefined is 0 and ReadyForStart is 10. These ints are stored in
        /// DeviceTaskMethodic.ReagentsState, so inserting or reordering members changes what stored
        /// rows mean.
        /// </summary>
        Undefined,
        None,
        Enough,
        InsufficientReagents,
        InsufficientReagentsKits,
        InsufficientReagentsControlBlood,
        InvalidBiomaterial,
        SingleReagentsKits,
        AbsenceRegistrationControl,
        ReagentsNotUsed,
        ReadyForStart
    }

    public class ReagentsStateEnumConverter : EnumTextConverter<ReagentsState>
    {
        /// <summary>
        /// One entry for each of the eleven members.
        /// </summary>
        public ReagentsStateEnumConverter()
            : base(new Dictionary<ReagentsState, string>
            {
                { ReagentsState.Undefined, "Не определено" },
                { ReagentsState.None, "Нет реагентов" },
                { ReagentsState.Enough, "Реагентов достаточно" },
                { ReagentsState.InsufficientReagents, "Недостаточно реагентов" },
                { ReagentsState.InsufficientReagentsKits, "Недостаточно наборов реагентов" },
                { ReagentsState.InsufficientReagentsControlBlood, "Недостаточно контрольных образцов" },
                { ReagentsState.InvalidBiomaterial, "Недопустимый биоматериал" },
                { ReagentsState.SingleReagentsKits, "Только один набор реагентов" },
                { ReagentsState.AbsenceRegistrationControl, "Нет контроля регистрации" },
                { ReagentsState.ReagentsNotUsed, "Реагенты не используются" },
                { ReagentsState.ReadyForStart, "Готово к запуску" }
            })
        {
        }
    }

    /// <summary>
    /// Why a sample was ordered again (<see cref="Entities.SampleOrder.Reason"/>).
    /// </summary>
    public enum OrderRepeatReason
    {
        /// <summary>
        /// No member is 0, so a stored 0 matches no reason.
        /// </summary>
        AnalysisError = 1,
        Recheck = 2,
        DoctorRequest = 3
    }

    public class OrderRepeatReasonEnumConverter : EnumTextConverter<OrderRepeatReason>
    {
        /// <summary>
        /// One entry for each of the three members.
        /// </summary>
        public OrderRepeatReasonEnumConverter()
            : base(new Dictionary<OrderRepeatReason, string>
            {
                { OrderRepeatReason.AnalysisError, "ошибка анализа" },
                { OrderRepeatReason.Recheck, "перепроверка" },
                { OrderRepeatReason.DoctorRequest, "по запросу врача" }
            })
        {
        }
    }
}
