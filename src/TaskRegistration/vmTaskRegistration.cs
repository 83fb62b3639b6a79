/*
 * A rotor-device task registration that declares no members of its own; its constructor passes the
 * task, rotor model, device and read-only flag to the base class.
 */
using DataAccess.Entities;
using DeviceDriverLib;

namespace DeviceHighDriverLib.TaskRegistration
{
    /// <summary>
    /// Регистрация заявки на роторе.
    /// </summary>
    public class vmTaskRegistration : TaskRegistrationBase<viewTaskRegistration>
    {
        public vmTaskRegistration(DeviceTask task, IRotorDeviceModel deviceModel, Device device, bool isReadOnly)
            : base(task, deviceModel, device, isReadOnly)
        {
        }
    }
}
