using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataAccess.Entities
{
    [Table("DeviceTasks")]
    public class DeviceTask : EntityBase<DeviceTask>
    {
        public IList<DeviceTaskMethodic> DeviceTaskMethodics
        {
            get { return DeviceTaskMethodic.Find(o => o.IdTask == Id); }
        }
    }

    [Table("DeviceTaskMethodics")]
    public class DeviceTaskMethodic : EntityBase<DeviceTaskMethodic>
    {
        public long IdTask { get; set; }

        public int Status { get; set; }

        public string ErrorMessage { get; set; }
    }

    [Table(DeviceTaskMethodicPositionsTable.TableName)]
    public class DeviceTaskMethodicPosition : EntityBase<DeviceTaskMethodicPosition>
    {
        public long IdTaskMethodic { get; set; }

        public long? IdSample { get; set; }

        public long? IdReagentRepeat { get; set; }
    }

    public static class DeviceTaskMethodicPositionsTable
    {
        public const string TableName = "DeviceTaskMethodicPositions";
        public const string IdColumn = "Id";
        public const string IdTaskMethodicColumn = "IdTaskMethodic";
        public const string IdSampleColumn = "IdSample";
        public const string IdReagentRepeatColumn = "IdReagentRepeat";
    }

    [Table("ReagentRepeats")]
    public class ReagentRepeat : EntityBase<ReagentRepeat>
    {
    }

    public static class ReagentRepeatsTable
    {
        public const string IdColumn = "Id";
    }

    [Table("CalibrationTaskMethodics")]
    public class CalibrationTaskMethodic : EntityBase<CalibrationTaskMethodic>
    {
        public long IdTaskMethodic { get; set; }
    }
}
