/*
 * Loads, edits, saves and cancels one device task registration. The constructor runs Initialize.
 * Initialize loads the compatibility groups for the device model, prepares the selection
 * collections and a date-filtered sample source, and then either starts a new task or rebuilds an
 * existing one through FillData. FillData reads all stored positions, samples and reagent repeats
 * at once and splits each methodic's positions into placements of one mix count each. SaveAndClose
 * classifies the edits with GetChangedDataType before Save runs, uses that result to choose
 * recalculation or a colour-only refresh, and then Close raises the refresh and save events.
 */
#region References

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using CalculationLib;
using ControlLibrary.Popups;
using ControlLibrary.Popups.MessageBox;
using DataAccess.Entities;
using DataAccess.Providers;
using MethodicDescriptionLib;
using Wintellect.PowerCollections;
using DeviceDriverLib;
using SubSonic.Query;
using Utilities.DataVirtualization;
using Utilities.MVVM;
using DeviceHighDriverLib.CommonControls;
using DeviceHighDriverLib.Helpers;

#endregion

namespace DeviceHighDriverLib.TaskRegistration {
    public partial class TaskRegistrationBase<T> : MultiViewWorkspace<T>, ITaskRegistration where T : FrameworkElement, new() {
        #region Events

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event Action EntitySaved = () => { };
        public event Action<ITaskRegistration> TaskDataUpdated = c => { };
        public event Action<ITaskRegistration, Dictionary<DeviceTaskMethodic, ResultContext>> TaskRecalculated = (c, d) => { };

        #endregion

        private long selectedSampleIndex = -1;
        private long selectedPositionIndex = -1;
        private readonly Dictionary<long, IEnumerable<Biomaterial>> methodicBiomaterials
            = new Dictionary<long, IEnumerable<Biomaterial>>();

        #region Commands

        /// <summary>
        /// A new command instance is built on every get, unlike the commands below, which are
        /// cached in fields on first access.
        /// </summary>
        public ObjectRelayCommand PlaceRequiredReagentsCommand {
            get {
                return new ObjectRelayCommand(o => PlaceRequiredReagents(), o => CanPlaceRequiredReagents());
            }
        }

        public RelayCommand<SampleId> UpdateSamplesFilterCommand {
            get {
                return new RelayCommand<SampleId>(UpdateSamplesFilter, o => SelectedTaskMethodic != null);
            }
        }

        /// <summary>
        /// The command is enabled only while at least one selected position holds a sample.
        /// </summary>
        public ObjectRelayCommand SelectBiomaterialCommand {
            get {
                return new ObjectRelayCommand(o => SelectBiomaterial(),
                    o => SelectedPositions.Any(x => x.DeviceTaskMethodicPosition.IdSample.HasValue));
            }
        }

        public ObjectRelayCommand DeleteSamplesInPositionsCommand {
            get {
                return deleteSamplesInPositionsCommand ?? (deleteSamplesInPositionsCommand =
                    new ObjectRelayCommand(o => DeleteSamplesInPositions(),
                    o => SelectedPositions.Any(x => x.DeviceTaskMethodicPosition.IdSample.HasValue)));
            }
        }

        public ObjectRelayCommand EditEmailCommand {
            get {
                return editEmailCommand ?? (editEmailCommand = new ObjectRelayCommand(t => EditEmail()));
            }
        }

        public ObjectRelayCommand CreateSamplesWithStartIndexCommand {
            get {
                return createSamplesWithStartIndexCommand ??
                       (createSamplesWithStartIndexCommand =
                        new ObjectRelayCommand(o => CreateSamplesInSimplifiedInputMode()));
            }
        }

        /// <summary>
        /// Samples recorded in this list are deleted, together with their orders, when the
        /// registration is cancelled.
        /// </summary>
        private readonly List<Sample> createdSamples = new List<Sample>();
        private string simplifiedInputModePrefix = string.Empty;

        /// <summary>
        /// With no task the button is shown. Otherwise the status must be none of 4, 2 or
        /// Processing, and the workspace must be on the position registration step.
        /// </summary>
        public bool IsSaveBtnVisible {
            get { return Task != null ? (Task.Status != 4 && (Task.Status != DeviceTaskStates.Processing && Task.Status != 2)) && IsPositionRegistrationStep : true; }
        }

        #endregion

        public TaskRegistrationBase(DeviceTask task, IRotorDeviceModel deviceModel, Device device, bool isReadOnly) {
            Initialize(task, deviceModel, device, isReadOnly);
        }

        /// <summary>
        /// This virtual method is called from the constructor, so an override runs before the
        /// derived class's constructor body has run.
        /// </summary>
        public virtual void Initialize(DeviceTask task, IRotorDeviceModel deviceModel, Device device, bool isReadOnly) {
            IsReadOnly = isReadOnly;
            DeviceModel = deviceModel;
            // The query runs at once because of ToList. It returns each compatibility group once,
            // and only groups with a methodic that is neither archived nor deleted and whose
            // analysis template belongs to a device model with this model's name.
            CmptGroups = new Select(new DataAccess.Entities.ROTOR_DB_dboDB().Provider,
                "DISTINCT " + DataAccess.Entities.MethodicCompatibilitiesTable.IdColumnQualifiedName,
                DataAccess.Entities.MethodicCompatibilitiesTable.NameColumnQualifiedName)
                .From<DataAccess.Entities.MethodicCompatibility>()
                .InnerJoin(DatabaseInfo.cschema.MethodicCompatibilitiesDef.Id, DatabaseInfo.cschema.MethodicsDef.IdCompatibility)
                .InnerJoin(DatabaseInfo.cschema.MethodicCompatibilitiesDef.IdAnalisysTemplate, DatabaseInfo.cschema.AnalisysTemplatesDef.Id)
                .Where(DatabaseInfo.cschema.MethodicsDef.Status).NotIn(new[] { (int)MethodicState.Archived, (int)MethodicState.Deleted })
                .And(DatabaseInfo.cschema.AnalisysTemplatesDef.DeviceModelName).IsEqualTo(deviceModel.Name)
                .ToList<DataAccess.Entities.MethodicCompatibility>();

            MethodicsPositions = new ObservableCollection<Position>();
            SelectedSamples = new ObservableCollection<Sample>();
            SelectedReagents = new ObservableCollection<Reagent>();
            SelectedPositions = new ObservableCollection<Position>();

            // When FilterDataByUser is set, the sample source keeps only samples created by the
            // current user.
            var sampleProvider = new MethodicSamplesProvider {
                MethodicId = -1,
            };
            if (DeviceTaskManager.FilterDataByUser)
                sampleProvider.SearchExpression = o => o.CreatedBy == UserInfo;

            MethodicSamples = new VirtualizingCollection<Sample>(sampleProvider);
            // Reserved colours are cleared before FillData reserves them again, so calling
            // Initialize a second time starts from a free palette.
            colorList.Reset();

            // A new task gets its device model from the database by name and a name built from the
            // current time as year-month-day hour-minute.
            if (task == null) {
                Task = new DeviceTask { Device = device, DeviceModel = DataAccess.Entities.DeviceModel.Find(o => o.Name == deviceModel.Name).FirstOrDefault(), Name = DateTime.Now.ToString("yyyy-MM-dd HH-mm") };
                InitializeTask(deviceModel, Task);

                DisplayName = TaskRegistrationBaseRes.NewDeviceTaskText;

                // With a single unit, that unit is chosen automatically, the step moves forward,
                // and the reaction block is locked.
                if (deviceModel.Units.Length == 1) {
                    SelectedUnit = deviceModel.Units[0];
                    NextStep();
                    CanChangeReactionBlock = false;
                } else {
                    CanChangeReactionBlock = true;
                }
            } else {
                // An existing task is rebuilt from storage and opened directly on the position
                // registration step.
                Task = task;
                FillData();
                Step = Steps.PositionRegistration;
                OnPropertyChanged(o => CanMoveToGroupSelection);

                DisplayName = string.Format("{0} №\u00A0{1}", TaskRegistrationBaseRes.EditingDeviceTaskText, task.Id);
            }

            // The window runs from midnight today minus OldSamplesIgnoreLastHours up to the end of
            // SamplesShowToDate. The lambda reads the properties each time it is evaluated, so
            // later changes to the dates take effect. For example, 24 hours covers yesterday and
            // today.
            SamplesShowFromDate = DateTime.Today.AddHours(-DeviceTaskManager.OldSamplesIgnoreLastHours);
            SamplesShowToDate = DateTime.Today;
            SampleSearchExpression = o => o.CreatedOn >= SamplesShowFromDate && o.CreatedOn <= SamplesShowToDate.AddDays(1d);
            sampleProvider.Filter = SampleSearchExpression;

            CanChangeGeneralData = true;
            // Setting the DataContext to null first forces WPF to re-evaluate the bindings even
            // when the context was already this instance.
            Content.DataContext = null;
            Content.DataContext = this;
        }

        /// <summary>
        /// Rebuilds the methodic list with reserved colours, restores the stored placements onto
        /// the rotor positions, and then appends any methodics of the selected group that the task
        /// does not yet contain.
        /// </summary>
        protected virtual void FillData() {
            SelectedUnit = DeviceModel.Units[Task.RotorIndex];
            SelectedGroup = Task.Compatibility;

            methodicsList = new ObservableCollection<TaskMethodic>();

            var converter = new ColorConverter();
            var taskMethodicIds = new List<long>();
            foreach (DeviceTaskMethodic tm in Task.DeviceTaskMethodics) {
                // The stored colour is parsed from its string and reserved. The returned pair
                // supplies the main background as its key and the foreground, reagent and sample
                // brushes as its triple.
                var color = colorList.ReserveBackground(new SolidColorBrush((Color)converter.ConvertFrom(tm.Color)));
                var item = new TaskMethodic(tm) {
                    Background = color.Key,
                    Foreground = color.Value.First,
                    ReagentsBackground = color.Value.Second,
                    SamplesBackground = color.Value.Third,
                };
                // A task methodic with no series falls back to the methodic's last used series.
                if (!tm.IdSerie.HasValue)
                    tm.Serie = tm.Methodic.LastUsedSerie;

                methodicsList.Add(item);
                taskMethodicIds.Add(tm.Id);
            }

            // Three bulk queries load positions, samples and reagent repeats, instead of one query
            // for each position.
            if (taskMethodicIds.Count > 0) {
                var provider = new DataAccess.Entities.ROTOR_DB_dboDB().Provider;

                var posQuery = new Select(provider).From<DeviceTaskMethodicPosition>()
                    .Where(DeviceTaskMethodicPositionsTable.IdTaskMethodicColumn).In(taskMethodicIds);
                // In the order they were stored, so each run below is one placement.
                var positions = posQuery.ExecuteTypedList<DeviceTaskMethodicPosition>().OrderBy(o => o.Id).ToList();

                var sampleIds = positions.Where(o => o.IdSample.HasValue).Select(o => o.IdSample)
                    .Distinct().ToList();
                var samples = new List<Sample>();
                if (sampleIds.Count > 0) {
                    var samplesQuery = new Select(provider).From<Sample>()
                        .Where(DataAccess.Entities.SamplesTable.IdColumn).In(sampleIds);
                    samples = samplesQuery.ExecuteTypedList<Sample>();
                }

                var reagentRepeatIds = positions.Where(o => o.IdReagentRepeat.HasValue)
                    .Select(o => o.IdReagentRepeat)
                    .Distinct().ToList();
                var reagents = new List<ReagentRepeat>();
                if (reagentRepeatIds.Count > 0) {
                    var reagentsQuery = new Select(provider).From<ReagentRepeat>()
                        .Where(DataAccess.Entities.ReagentRepeatsTable.IdColumn).In(reagentRepeatIds);
                    reagents = reagentsQuery.ExecuteTypedList<ReagentRepeat>();
                }

                // Positions are visited in Id order. Each run of mixCount matched positions
                // becomes one placement, which takes its sample or reagent from the run's first
                // stored position. For example, with mixCount 2, ids 10, 11, 12 and 13 give the
                // placements (10, 11) and (12, 13).
                foreach (TaskMethodic methodic in MethodicsList) {
                    int mixCount = methodic.DeviceTaskMethodic.ReactionMixes.Count;
                    if (mixCount != 0) {
                        var taskPositions = new List<Position>();
                        DeviceTaskMethodicPosition someTaskPosition = null;

                        foreach (DeviceTaskMethodicPosition position in
                            positions.Where(o => o.IdTaskMethodic == methodic.DeviceTaskMethodic.Id)) {

                            if (someTaskPosition == null)
                                someTaskPosition = position;

                            // A stored position whose number has no rotor slot in
                            // MethodicsPositions is skipped and does not count toward the run, but
                            // it can still be the run's first position.
                            var posData = MethodicsPositions.FirstOrDefault(o => 
                                o.DeviceTaskMethodicPosition.PositionNum == position.PositionNum);

                            if (posData != null) {
                                // Every slot in a run gets the colour of the run's first stored
                                // position.
                                if (!string.IsNullOrEmpty(someTaskPosition.Color))
                                    posData.Background = new SolidColorBrush((Color)converter.ConvertFrom(someTaskPosition.Color));

                                // Each slot is left holding only this stored position, so earlier
                                // contents are dropped.
                                posData.Positions.Clear();
                                posData.Positions.Add(position);
                                taskPositions.Add(posData);
                            }

                            // A trailing run that is shorter than mixCount is never captured.
                            if (taskPositions.Count == mixCount) {
                                if (someTaskPosition.IdSample.HasValue) {
                                    CapturePositions(taskPositions, methodic,
                                        samples.FirstOrDefault(o => o.Id == someTaskPosition.IdSample), null, true);
                                } else if (someTaskPosition.IdReagentRepeat.HasValue) {
                                    CapturePositions(taskPositions, methodic, null,
                                        reagents.FirstOrDefault(o => o.Id == someTaskPosition.IdReagentRepeat), true);
                                } else {
                                    CapturePositions(taskPositions, methodic, null, null, true);
                                }
                                taskPositions.Clear();
                                someTaskPosition = null;

                            }
                        }
                    }
                    // Reagent status is updated for every methodic, including those with no
                    // reaction mixes.
                    UpdateMethodicReagentsStatus(methodic);
                }
            }

            // Methodics of the group that are neither archived nor deleted and not yet in the list
            // are added with their last used series, so the user can place them.
            if (SelectedGroup != null) {
                var missingMethodics = SelectedGroup.Methodics
                    .Where(o => o.Status != MethodicState.Archived && o.Status != MethodicState.Deleted)
                    .ToList()
                    .Except(methodicsList.Select(o => o.DeviceTaskMethodic.Methodic));

                foreach (Methodic methodic in missingMethodics) {
                    var item = new TaskMethodic(methodic) { DeviceTaskMethodic = { Serie = methodic.LastUsedSerie } };
                    methodicsList.Add(item);
                }
            }

            OnPropertyChanged(o => SelectedUnit);
        }

        private readonly ColorList colorList = new ColorList();

        /// <summary>
        /// Deletes the samples created during this session and then closes. Orders are removed
        /// before the samples they reference.
        /// </summary>
        private void Cancel() {
            if (createdSamples.Count != 0) {
                new Delete<SampleOrder>(new DataAccess.Entities.ROTOR_DB_dboDB().Provider)
                    .Where(DataAccess.Entities.SampleOrdersTable.IdSampleColumn)
                    .In(createdSamples.Select(o => o.Id))
                    .Execute();

                new Delete<Sample>(new DataAccess.Entities.ROTOR_DB_dboDB().Provider)
                    .Where(DataAccess.Entities.SamplesTable.IdColumn)
                    .In(createdSamples.Select(o => o.Id))
                    .Execute();
            }

            CloseCommand.Execute(null);
        }

        /// <summary>
        /// The change type and isCreated are both taken before Save runs. If Save throws, the
        /// finally block still hides the progress dialog and clears Topmost, but the exception
        /// propagates, so no message appears and the editor stays open.
        /// </summary>
        private void SaveAndClose() {
            bool isCreated;
            try {
                ProgressBarDialog.Show();

                ChangedDataType changedData = ChangedDataType.None;
                // The change type is computed only for tasks that can be calculated. Otherwise it
                // stays None, and nothing is recalculated or refreshed here.
                if (Task.CanBeCalculated)
                    changedData = GetChangedDataType();

                isCreated = Task.IsNew();
                Save();

                // General changes mark the source results dirty, recalculate, and raise
                // TaskRecalculated with a null dictionary. A colour-only change only raises
                // TaskDataUpdated. None does neither.
                switch (changedData) {
                    case ChangedDataType.General:
                        DeviceTaskManager.SetSourceResultsDirty(Task);
                        DeviceTaskManager.CalculateTask(DeviceModel, Task);
                        TaskRecalculated(this, null);
                        break;
                    case ChangedDataType.Color:
                        TaskDataUpdated(this);
                        break;
                }
            } finally {
                Application.Current.MainWindow.Topmost = false;
                ProgressBarDialog.Hide();
            }
            MessageDialog.ShowInfo(TaskRegistrationBaseRes.DeviceTaskSuccessfullySaved);
            Close(isCreated);
        }

        /// <summary>
        /// The task list refresh is raised a second time after closing, whatever the value of
        /// need2refreshSamples. RaiseTaskSaved fires only for newly created tasks. A close deferred by
        /// RunDeviceTask is removed, so it cannot run again.
        /// </summary>
        private void Close(bool isCreated) {
            // The close-editor handler is unsubscribed before anything else, so a deferred close
            // cannot run this method a second time.
            DeviceModel.CloseTaskEditor -= closeTaskEditorHandler;
            EntitySaved();
            if (need2refreshSamples)
                DeviceTaskManager.RaiseNeedRefreshTaskList();

            CloseCommand.Execute(null);
            DeviceTaskManager.RaiseNeedRefreshTaskList();
            if (isCreated)
                DeviceTaskManager.RaiseTaskSaved(Task);
        }

        /// <summary>
        /// Returns the requested samples that currently occupy any rotor position. For example,
        /// asking for samples 5 and 7 when only 7 is placed returns {7}. Duplicate sample Ids in
        /// the input make ToDictionary throw an ArgumentException.
        /// </summary>
        public void CanDeleteSamples(List<Sample> samplesToDelete, out Set<Sample> cancelSamples) {
            var cancelSmpl = new Set<Sample>();
            var sampleDict = samplesToDelete.ToDictionary(sample => sample.Id);
            foreach (Position positionData in MethodicsPositions) {
                foreach (DeviceTaskMethodicPosition position in positionData.Positions) {
                    if (position.IdSample.HasValue) {
                        if (sampleDict.ContainsKey(position.IdSample.Value)) {
                            cancelSmpl.Add(sampleDict[position.IdSample.Value]);
                        }
                    }
                }
            }
            cancelSamples = cancelSmpl;
        }

        /// <summary>
        /// Compares the edited rotor positions with the positions stored on the task. Any
        /// structural difference returns General at once. A colour difference alone gives Color,
        /// and no difference gives None.
        /// </summary>
        private ChangedDataType GetChangedDataType() {
            var taskMethodics = Task.DeviceTaskMethodics.ToList();

            var taskDict = taskMethodics.ToDictionary(taskMethodic => taskMethodic,
                    taskMethodic => taskMethodic.DeviceTaskMethodicPositions.ToList());

            bool onlyColorChanged = false;
            foreach (Position positionData in MethodicsPositions) {
                // Slots that hold no methodic are ignored.
                if (positionData.Task == null)
                    continue;

                // A placed methodic that is not among the task's stored methodics counts as a
                // general change.
                if (!taskDict.ContainsKey(positionData.Task.DeviceTaskMethodic)) {
                    return ChangedDataType.General;
                }

                // A series that differs from the stored one counts as a general change.
                if (positionData.Task.DeviceTaskMethodic.IdSerie != taskMethodics
                    .First(o => o.Id == positionData.Task.DeviceTaskMethodic.Id)
                    .IdSerie) {
                    return ChangedDataType.General;
                }

                List<DeviceTaskMethodicPosition> taskMethodicPositions = taskDict[positionData.Task.DeviceTaskMethodic];
                foreach (var position in positionData.Positions) {
                    // Stored positions are matched by position number within the same task
                    // methodic.
                    var someTaskMethodicPosition = taskMethodicPositions.FirstOrDefault(o => o.PositionNum == position.PositionNum);
                    if (someTaskMethodicPosition == null) {
                        return ChangedDataType.General;
                    }

                    // A different sample, a different reagent repeat, or a repeat that points to
                    // another reagent all count as general changes.
                    if (someTaskMethodicPosition.IdSample != position.IdSample ||
                        someTaskMethodicPosition.IdReagentRepeat != position.IdReagentRepeat ||
                        (someTaskMethodicPosition.ReagentRepeat != null &&
                        position.ReagentRepeat != null &&
                        someTaskMethodicPosition.ReagentRepeat.IdReagent != position.ReagentRepeat.IdReagent)) {
                        return ChangedDataType.General;
                    }
                    // The stored colour string is compared with the brush's ToString text. A
                    // mismatch only sets the flag, because a later structural difference can still
                    // return General.
                    if (someTaskMethodicPosition.Color != positionData.Background.ToString()) {
                        onlyColorChanged = true;
                    }
                    // Each matched stored position is removed, so anything left afterwards is a
                    // stored position that is no longer on the rotor.
                    taskMethodicPositions.Remove(someTaskMethodicPosition);
                }
            }

            // Any stored position left over means a placement was removed, which is a general
            // change.
            if (taskDict.Any(data => data.Value.Count > 0)) {
                return ChangedDataType.General;
            }
            return onlyColorChanged ? ChangedDataType.Color : ChangedDataType.None;
        }
    }
}
