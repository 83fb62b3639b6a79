using System.Linq;
using DataAccess.Entities;
using DeviceDriverLib;
using DeviceHighDriverLib.CommonControls;
using Utilities.MVVM;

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

        public ObjectRelayCommand RunTaskCommand
        {
            get { return new ObjectRelayCommand(o => RunDeviceTask(), o => CanRunTask && CanRun()); }
        }

        public ObjectRelayCommand RecalculateTaskCommand
        {
            get { return new ObjectRelayCommand(o => RecalculateTask(), o => CanRecalculate()); }
        }

        public ObjectRelayCommand RegisterNewSerieCommand
        {
            get { return new ObjectRelayCommand(o => RegisterNewSerie(), o => CanRegisterNewSerie()); }
        }

        public ObjectRelayCommand EditSerieCommand
        {
            get { return new ObjectRelayCommand(o => EditSerie(), o => CanEditSerie()); }
        }

        /// <summary>
        /// Places the sample with the typed identifier: the stored one, else a new one.
        /// </summary>
        public RelayCommand<SampleId> AddSampleCommand
        {
            get
            {
                return new RelayCommand<SampleId>(o => CreatedSample =
                    Sample.Find(s => s.Prefix == o.Prefix && s.Number == o.Id && s.Suffix == o.Suffix).FirstOrDefault()
                    ?? new Sample { Prefix = o.Prefix, Number = o.Id, Suffix = o.Suffix },
                    o => SelectedTaskMethodic != null && o != null && !string.IsNullOrEmpty(o.Id));
            }
        }
    }
}
