using System.Collections.Generic;
using DataAccess.Entities;
using DeviceDriverLib;

namespace DeviceHighDriverLib.TaskRegistration.PlateSupport
{
    /// <summary>
    /// Регистрация заявки на планшете.
    /// </summary>
    public class vmPlateRegistration : TaskRegistrationBase<viewPlateRegistration>
    {
        public vmPlateRegistration(DeviceTask task, IRotorDeviceModel deviceModel, Device device, bool isReadOnly)
            : base(task, deviceModel, device, isReadOnly)
        {
            MethodicsPositions.CollectionChanged += (s, e) => SetPlateIndexes();
            SetPlateIndexes();
        }

        public override DeviceUnit SelectedUnit
        {
            get { return base.SelectedUnit; }
            set
            {
                base.SelectedUnit = value;
                SetPlateIndexes();
            }
        }

        /// <summary>
        /// The captured position's first tube may change when its tubes are re-sorted, after the
        /// last collection change, so the cells are set again.
        /// </summary>
        protected override Position CapturePositions(IList<Position> positions, TaskMethodic taskMethodic, Sample sample, ReagentRepeat reagentRepeat, bool onInit)
        {
            var position = base.CapturePositions(positions, taskMethodic, sample, reagentRepeat, onInit);
            SetPlateIndexes();
            return position;
        }

        /// <summary>
        /// Sets each position's row and column on the plate from its number, row by row.
        /// </summary>
        private void SetPlateIndexes()
        {
            if (SelectedUnit == null)
                return;
            foreach (var position in MethodicsPositions)
            {
                foreach (var tube in position.Positions)
                {
                    tube.RowIndex = (tube.PositionNum - 1) / SelectedUnit.ColumnCount;
                    tube.ColumnIndex = (tube.PositionNum - 1) % SelectedUnit.ColumnCount;
                }
                position.NotifyPropertyChanged("DeviceTaskMethodicPosition");
            }
        }
    }
}
