/*
 * Maps a device task, its methodics, their plate positions, the reagent repeats placed there and
 * the calibration links. Each entity keeps a foreign-key id next to a cached object field: getters
 * hand both to Load, and setters write the object and its id together so they stay in step. Child
 * lists (a task's methodics, a task methodic's positions) are queried again on every read by
 * matching the parent's Id. DeviceTaskMethodic raises PropertyChanged for its serie and reagents
 * state so bound views can follow them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace DataAccess.Entities
{
    [Table("DeviceTasks")]
    public class DeviceTask : EntityBase<DeviceTask>
    {
        private Device _device;
        private DeviceModel _deviceModel;
        private MethodicCompatibility _compatibility;

        public enum Statuses
        {
            New = 0
        }

        public string Name { get; set; }

        public string Comment { get; set; }

        public string Email { get; set; }

        public string ArchivePassword { get; set; }

        /// <summary>
        /// Compared with both TaskState and DeviceTaskStates values; 0 is TaskState.Designed,
        /// DeviceTaskStates.Prepare and Statuses.New alike.
        /// </summary>
        public int Status { get; set; }

        public int RotorIndex { get; set; }

        public long IdCompatibility { get; set; }

        public long? IdDevice { get; set; }

        public long? IdDeviceModel { get; set; }

        /// <summary>
        /// Set when the run's measured data must be read again before the next calculation.
        /// </summary>
        public bool IsSourceDataDirty { get; set; }

        /// <summary>
        /// Set when the task's results must be calculated again.
        /// </summary>
        public bool IsSourceResultsDirty { get; set; }

        /// <summary>
        /// A task that has been run, fully or in part, has data to calculate.
        /// </summary>
        public bool CanBeCalculated
        {
            // True only for 2 and 3; e.g. Status 5 (DeviceTaskStates.Error) gives false.
            get { return Status == (int)Enums.TaskState.Executed || Status == (int)Enums.TaskState.PartiallyExecuted; }
        }

        public Device Device
        {
            get { return Load(ref _device, IdDevice); }
            set
            {
                _device = value;
                // A null device clears IdDevice, so the task is left with no device.
                IdDevice = value == null ? (long?)null : value.Id;
            }
        }

        public DeviceModel DeviceModel
        {
            get { return Load(ref _deviceModel, IdDeviceModel); }
            set
            {
                _deviceModel = value;
                IdDeviceModel = value == null ? (long?)null : value.Id;
            }
        }

        public MethodicCompatibility Compatibility
        {
            // There is no setter; the compatibility is changed through IdCompatibility.
            get { return Load(ref _compatibility, IdCompatibility); }
        }

        public IList<DeviceTaskMethodic> DeviceTaskMethodics
        {
            // A new query on every read, so a caller that loops should keep the list rather than
            // read this again.
            get { return DeviceTaskMethodic.Find(o => o.IdTask == Id); }
        }
    }

    [Table("DeviceTaskMethodics")]
    public class DeviceTaskMethodic : EntityBase<DeviceTaskMethodic>, INotifyPropertyChanged
    {
        private long? _idSerie;
        private int _reagentsState;
        private DeviceTask _task;
        private Methodic _methodic;
        private ReagentSerie _serie;

        /// <summary>
        /// Starts with an empty handler, so the setters can raise the event without a null check
        /// even when nothing is subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (s, a) => { };

        public long IdTask { get; set; }

        public long IdMethodic { get; set; }

        public long? IdSerie
        {
            get { return _idSerie; }
            set
            {
                _idSerie = value;
                // Raised on every set, even when the value is unchanged.
                PropertyChanged(this, new PropertyChangedEventArgs("IdSerie"));
            }
        }

        /// <summary>
        /// Holds MethodicState values after a run.
        /// </summary>
        public int Status { get; set; }

        public string ErrorMessage { get; set; }

        public string Color { get; set; }

        public DateTime PublicationDate { get; set; }

        /// <summary>
        /// A <see cref="Enums.ReagentsState"/> value.
        /// </summary>
        public int ReagentsState
        {
            get { return _reagentsState; }
            set
            {
                _reagentsState = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ReagentsState"));
            }
        }

        public bool IsUseUserProcessingSettings { get; set; }

        public bool IsNeedToRecalculateProcessedResults { get; set; }

        public DeviceTask Task
        {
            get { return Load(ref _task, IdTask); }
            set
            {
                _task = value;
                // value must not be null, since value.Id is read.
                IdTask = value.Id;
            }
        }

        public Methodic Methodic
        {
            get { return Load(ref _methodic, IdMethodic); }
            set
            {
                _methodic = value;
                // value must not be null, since value.Id is read.
                IdMethodic = value.Id;
            }
        }

        public ReagentSerie Serie
        {
            get { return Load(ref _serie, IdSerie); }
            set
            {
                _serie = value;
                // Goes through the IdSerie property, so PropertyChanged fires for "IdSerie" first
                // and then for "Serie".
                IdSerie = value == null ? (long?)null : value.Id;
                PropertyChanged(this, new PropertyChangedEventArgs("Serie"));
            }
        }

        /// <summary>
        /// The reaction mixes of the methodic.
        /// </summary>
        public List<ReactionMix> ReactionMixes
        {
            // Builds a new list on every read, so adding to it leaves the methodic's own reaction
            // mixes unchanged.
            get { return Methodic.ReactionMixes.ToList(); }
        }

        public IList<DeviceTaskMethodicPosition> DeviceTaskMethodicPositions
        {
            get { return DeviceTaskMethodicPosition.Find(o => o.IdTaskMethodic == Id); }
        }

        /// <summary>
        /// The calibration done in this task methodic, if it is one.
        /// </summary>
        public CalibrationTaskMethodic GetCalibrationTaskMethodic()
        {
            // Id is copied into a local so the query's lambda captures the value, not this object.
            long id = Id;
            // An unsaved task methodic returns null without a query.
            return IsNew() ? null : CalibrationTaskMethodic.Find(o => o.IdTaskMethodic == id).FirstOrDefault();
        }

        /// <summary>
        /// The calibration of a reagent serie on a device, if there is one.
        /// </summary>
        public static CalibrationTaskMethodic GetCalibrationTaskMethodic(long? idSerie, long? idDevice)
        {
            // Only the first match is returned when several rows link the same serie and device.
            return CalibrationTaskMethodic.Find(o => o.IdSerie == idSerie && o.IdDevice == idDevice).FirstOrDefault();
        }
    }

    [Table(DeviceTaskMethodicPositionsTable.TableName)]
    public class DeviceTaskMethodicPosition : EntityBase<DeviceTaskMethodicPosition>
    {
        private DeviceTaskMethodic _taskMethodic;
        private Sample _sample;
        private ReagentRepeat _reagentRepeat;
        private ReactionMix _reactionMix;

        public long IdTaskMethodic { get; set; }

        public long? IdSample { get; set; }

        public long? IdReagentRepeat { get; set; }

        public long? IdReactionMix { get; set; }

        public int PositionNum { get; set; }

        public int PositionOrder { get; set; }

        /// <summary>
        /// A plate position's row and column.
        /// </summary>
        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public string Color { get; set; }

        /// <summary>
        /// The methodic of the position's reaction mix, else of its task methodic.
        /// </summary>
        public long IdMethodic
        {
            // The reaction mix wins when there is one; e.g. with IdReactionMix null the task
            // methodic is loaded and its IdMethodic returned.
            get { return ReactionMix != null ? ReactionMix.IdMethodic : Load(ref _taskMethodic, IdTaskMethodic).IdMethodic; }
        }

        public Sample Sample
        {
            get { return Load(ref _sample, IdSample); }
            set
            {
                _sample = value;
                // A null sample clears IdSample, leaving the position without a sample.
                IdSample = value == null ? (long?)null : value.Id;
            }
        }

        public ReagentRepeat ReagentRepeat
        {
            get { return Load(ref _reagentRepeat, IdReagentRepeat); }
            set
            {
                _reagentRepeat = value;
                IdReagentRepeat = value == null ? (long?)null : value.Id;
            }
        }

        public ReactionMix ReactionMix
        {
            get { return Load(ref _reactionMix, IdReactionMix); }
            set
            {
                _reactionMix = value;
                IdReactionMix = value == null ? (long?)null : value.Id;
            }
        }
    }

    public static class DeviceTaskMethodicPositionsTable
    {
        /// <summary>
        /// The same name serves the Table attribute and the column-name constants.
        /// </summary>
        public const string TableName = "DeviceTaskMethodicPositions";
        public const string IdColumn = "Id";
        public const string IdTaskMethodicColumn = "IdTaskMethodic";
        public const string IdSampleColumn = "IdSample";
        public const string IdReagentRepeatColumn = "IdReagentRepeat";
    }

    [Table("ReagentRepeats")]
    public class ReagentRepeat : EntityBase<ReagentRepeat>
    {
        private Reagent _reagent;

        public long IdReagent { get; set; }

        public Reagent Reagent
        {
            get { return Load(ref _reagent, IdReagent); }
            set
            {
                _reagent = value;
                // value must not be null, since value.Id is read.
                IdReagent = value.Id;
            }
        }
    }

    public static class ReagentRepeatsTable
    {
        public const string IdColumn = "Id";
    }

    /// <summary>
    /// Links a reagent serie's calibration on a device to the task methodic that did it.
    /// </summary>
    [Table("CalibrationTaskMethodics")]
    public class CalibrationTaskMethodic : EntityBase<CalibrationTaskMethodic>
    {
        /// <summary>
        /// Saved with the task methodic's Id; GetCalibrationTaskMethodic finds the link by it.
        /// </summary>
        public long IdTaskMethodic { get; set; }

        public long? IdSerie { get; set; }

        public long? IdDevice { get; set; }
    }
}
