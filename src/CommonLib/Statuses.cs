namespace CommonLib
{
    /// <summary>
    /// Where a task methodic or a result stands in the run queue (stored as int).
    /// </summary>
    public enum ObjectStatus
    {
        NotInQueue = 0,
        Completed = 3
    }

    /// <summary>
    /// Where a sample order stands (stored as int).
    /// </summary>
    public enum SampleStatus
    {
        Enqueued = 0
    }
}
