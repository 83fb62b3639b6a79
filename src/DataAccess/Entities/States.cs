namespace DataAccess.Entities
{
    /// <summary>
    /// Values of <see cref="DeviceTask.Status"/> (with <see cref="Enums.TaskState"/>).
    /// </summary>
    public static class DeviceTaskStates
    {
        public const int Prepare = 0;
        public const int Processing = 1;
        public const int Error = 5;
    }

    /// <summary>
    /// Values of <see cref="DeviceTaskMethodic.Status"/> after a run, and of
    /// <see cref="Methodic.Status"/> for a methodic taken out of use.
    /// </summary>
    public static class MethodicState
    {
        public const int PartiallyExecuted = 4;
        public const int Executed = 5;
        public const int NotExecuted = 6;
        public const int Archived = 10;
        public const int Deleted = 11;
    }

    /// <summary>
    /// Values of <see cref="Methodic.Status"/> for a methodic not yet in use.
    /// </summary>
    public static class MethodicStatus
    {
        public const int New = 0;
        public const int InExperement = 1;
    }

    /// <summary>
    /// Values of <see cref="SampleResult.ResultStatus"/>: calculated, and checked.
    /// </summary>
    public static class SampleResultStatuses
    {
        public const int Calculated = 4;
        public const int Ready = 5;
        public const int WarningTheNumberOfReactions = 6;
        public const int ErrorTheNumberOfReactions = 7;
    }
}
