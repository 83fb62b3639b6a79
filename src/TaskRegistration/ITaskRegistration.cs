using DataAccess.Entities;

namespace DeviceHighDriverLib.TaskRegistration
{
    /// <summary>
    /// A task registration screen, as its events hand it to the host.
    /// </summary>
    public interface ITaskRegistration
    {
        DeviceTask Task { get; }
    }

    /// <summary>
    /// What a position asks of its registration screen.
    /// </summary>
    public interface ITaskRegistrationBase
    {
        bool IsSimplifiedSamplesInputMode { get; }

        bool CheckSampleRenameInSimplifiedInputMode(long idSample, string prefix, string number);
    }
}
