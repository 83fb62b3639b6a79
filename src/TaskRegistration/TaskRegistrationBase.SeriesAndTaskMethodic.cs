/*
 * Handles part of the task-registration workspace: it recalculates a saved task, builds the sample
 * search filter, opens a child view to register or edit reagent series, reports reagent warnings,
 * sets the biomaterial of selected samples, and holds the nested TaskMethodic and Position row
 * models. RecalculateTask groups MethodicsPositions by methodic and validates them through
 * DeviceTaskManager. It then saves, resets the task status and runs the calculation, and the
 * workspace closes itself when a methodic reached an executed state. Series registration keeps a
 * snapshot in seriesBeforeRegister when the child view opens, and the close handler compares
 * against that snapshot. Each Position edits the first entry of its Positions collection and
 * revalidates the sample identifier through its parent after each change.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using ControlLibrary.Popups.MessageBox;
using Utilities.MVVM;
using Utilities.Converters;
using DataAccess.Entities;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using SubSonic.Query;
using System.Linq;
using DataAccess;
using DataAccess.Providers;
using System.Collections.ObjectModel;
using DataAccess.Enums;
using CalculationLib;
using System.Windows.Media;
using ControlLibrary.Popups;
using System.Windows.Controls;
using DeviceHighDriverLib.CommonControls;
using DeviceHighDriverLib.Helpers;

namespace DeviceHighDriverLib.TaskRegistration
{
    public partial class TaskRegistrationBase<T> : MultiViewWorkspace<T>, ITaskRegistration where T : FrameworkElement, new()
    {
        #region METHODS.
        /// <summary>
        /// Recalculation happens only when the task has methodics and CanRecalculateTask allows it.
        /// The method validates, saves, marks the task Designed, flags the source results dirty,
        /// rewrites the task files and calculates. It reports success only when the stored results
        /// and methodic states show that something was executed.
        /// </summary>
        public void RecalculateTask()
        {
            if (Task.DeviceTaskMethodics.Count() == 0)
            {
                return;
            }
            // The finally block hides the progress dialog on every exit. This covers the early
            // returns that happen before the dialog is shown and any exception thrown by saving or
            // calculating.
            try
            {
                if (!CanRecalculateTask)
                {
                    MessageDialog.ShowInfo(TaskRegistrationBaseRes.TaskHasAuthorisedResults);
                    return;
                }

                // Maps each distinct methodic to its positions and leaves out positions without a
                // TaskMethodic. For example, positions tagged A, A, B give two keys: A with two
                // positions and B with one.
                var allMethodicsPositions = new Dictionary<DeviceTaskMethodic, ICollection<DeviceTaskMethodicPosition>>();
                foreach (var methodic in MethodicsPositions.Where(o => o.Task != null).Select(o => o.Task.DeviceTaskMethodic).Distinct().ToList())
                {
                    allMethodicsPositions.Add(methodic, MethodicsPositions.Where(o => o.Task != null && o.Task.DeviceTaskMethodic == methodic).Select(o => o.DeviceTaskMethodicPosition).ToList());
                }
                // Methodics not yet linked to a task get this workspace's Task before the filling
                // check, so the check sees every methodic attached to the current task.
                foreach (var methodic in allMethodicsPositions.Keys)
                {
                    if (methodic.Task == null)
                    {
                        methodic.Task = this.Task;
                    }
                }

                // If the filling check fails, the method returns before anything is saved or the
                // status is changed.
                if (!DeviceTaskManager.CheckMethodicsFilling(allMethodicsPositions))
                {
                    return;
                }

                ProgressBarDialog.Show(TaskRegistrationBaseRes.WaitMessage);

                Save();

                // The progress dialog is hidden while the status is reset to Designed and saved,
                // then shown again for the long calculation steps that follow.
                ProgressBarDialog.Hide();
                Task.Status = (int)TaskState.Designed;
                Task.Save();
                ProgressBarDialog.Show(TaskRegistrationBaseRes.WaitMessage);

                DeviceTaskManager.SetSourceResultsDirty(Task);
                //выполнение пересчета
                DeviceTaskManager.UpdateSavedTaskFiles(DeviceModel, Task);
                var contexts = DeviceTaskManager.CalculateTask(DeviceModel, Task);
                var results = SampleResult.Find(o => o.IdTask == Task.Id);
                // Success needs either a null contexts result or at least one stored SampleResult
                // for the task. Beyond that, at least one methodic must have a status whose
                // integer value lies between PartiallyExecuted and NotExecuted inclusive. Any
                // other outcome falls through to the no-results message.
                if (contexts == null || results.Count > 0)
                {
                    if (Task.DeviceTaskMethodics.ToList().Any(o => o.Status >= (int)MethodicState.PartiallyExecuted && o.Status <= (int)MethodicState.NotExecuted))
                    {
                        //расчет завершен успешно, если завершено хотя бы выполнение одной методики
                        TaskRecalculated(this, contexts);
                        // After TaskRecalculated is raised, the workspace closes itself, so the
                        // caller sees the recalculated task instead of this editor.
                        CloseCommand.Execute(null);
                        return;
                    }
                }
                MessageDialog.ShowInfo(TaskRegistrationBaseRes.NoResultsAfterRecalculateMessage);
            }
            finally
            {
                ProgressBarDialog.Hide();
            }
        }

        /// <summary>
        /// Builds a lambda o =&gt; ... for Sample that joins with AndAlso only the identifier parts
        /// that are not empty. For example, prefix "AB", an empty id and suffix "1" give o.Prefix
        /// == "AB" &amp;&amp; o.Suffix == "1". When there are no parts and no user filter, the
        /// provider's SearchExpression is set to null.
        /// </summary>
        private void UpdateSamplesFilter(SampleId sampleId)
        {
            var parameter = Expression.Parameter(typeof(Sample), "o");

            // Despite its name, this variable gathers the whole combined condition, not only the
            // prefix test.
            Expression prefix = null;
            if (!string.IsNullOrEmpty(sampleId.Prefix))
            {
                prefix = Expression.Property(parameter, "Prefix");
                prefix = Expression.Equal(prefix, Expression.Constant(sampleId.Prefix));
            }
            if (!string.IsNullOrEmpty(sampleId.Id))
            {
                Expression number = Expression.Property(parameter, "Number");
                number = Expression.Equal(number, Expression.Constant(sampleId.Id));
                prefix = prefix != null ? Expression.AndAlso(prefix, number) : number;
            }
            if (!string.IsNullOrEmpty(sampleId.Suffix))
            {
                Expression suffix = Expression.Property(parameter, "Suffix");
                suffix = Expression.Equal(suffix, Expression.Constant(sampleId.Suffix));
                prefix = prefix != null ? Expression.AndAlso(prefix, suffix) : suffix;
            }

            if (DeviceTaskManager.FilterDataByUser)
            {
                //показывать только созданные под пользователем образцы
                Expression user = Expression.Property(parameter, "CreatedBy");
                // Expression.Equal needs an equality operator between the CreatedBy property type
                // and the UserInfo constant type, otherwise it throws while the filter is being
                // built.
                user = Expression.Equal(user, Expression.Constant(DataAccess.Environment.UserInfo));
                prefix = prefix != null ? Expression.AndAlso(prefix, user) : user;
            }

            if (prefix != null)
            {
                ((MethodicSamplesProvider)MethodicSamples.ItemsProvider).SearchExpression = Expression.Lambda<Func<Sample, bool>>(prefix, parameter);
            }
            else
            {
                ((MethodicSamplesProvider)MethodicSamples.ItemsProvider).SearchExpression = null;
            }
            // Refresh makes the sample list reload through the provider with the new search
            // expression.
            MethodicSamples.Refresh();
        }
        #endregion

        #region SERIES MANAGEMENT

        /// <summary>
        /// Starts a new series preset with the selected methodic and swaps the workspace content to
        /// the registration view. It keeps the current series list so the close handler can pick
        /// out the series that was added. CanRegisterNewSerie guards the null chain used here.
        /// </summary>
        public void RegisterNewSerie()
        {
            var serie = new ReagentSerie { Methodic = SelectedTaskMethodic.DeviceTaskMethodic.Methodic };
            IMultiViewWorkspace registerSerie = DeviceModel.GetRegisterSerieViewModel(serie, true);
            registerSerie.RequestClose += vmRegisterSerie_Closed;
            seriesBeforeRegister = SelectedTaskMethodicReagentSeries;
            this.ChangeContent(registerSerie);
        }

        /// <summary>
        /// Reuses the registration view for the selected series. If the list gains no series, the
        /// close handler leaves the selection as it is.
        /// </summary>
        public void EditSerie()
        {
            IMultiViewWorkspace registerSerie = DeviceModel.GetRegisterSerieViewModel(SelectedReagentSerie, false);
            registerSerie.RequestClose += vmRegisterSerie_Closed;
            seriesBeforeRegister = SelectedTaskMethodicReagentSeries;
            this.ChangeContent(registerSerie);
        }

        public bool CanEditSerie()
        {
            return SelectedReagentSerie != null;
        }

        /// <summary>
        /// The list change is raised first so the series list is read again, and only then compared
        /// with the snapshot. For example, before {S1, S2} and after {S1, S2, S3} selects S3.
        /// Clearing the snapshot keeps a later close from comparing against stale data.
        /// </summary>
        void vmRegisterSerie_Closed(object sender, EventArgs e)
        {
            OnPropertyChanged<TaskRegistrationBase<T>>(o => o.SelectedTaskMethodicReagentSeries);

            if (seriesBeforeRegister != null)
            {
                var difference = SelectedTaskMethodicReagentSeries.Except(seriesBeforeRegister);
                if (difference.FirstOrDefault() != null)
                {
                    SelectedReagentSerie = difference.FirstOrDefault();
                    OnPropertyChanged<TaskRegistrationBase<T>>(o => o.SelectedReagentSerie);
                }
                seriesBeforeRegister = null;
            }
        }

        public bool CanRegisterNewSerie()
        {
            return DeviceModel != null && DeviceModel.GetRegisterSerieViewModel != null &&
                   SelectedTaskMethodic != null && SelectedTaskMethodic.DeviceTaskMethodic != null &&
                   SelectedTaskMethodic.DeviceTaskMethodic.Methodic != null;
        }


        #endregion

        #region PERMISSIONS
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as (position has a task and its
        /// methodic has no IdSerie) or IsError. A position without a task still blocks
        /// recalculation when it is in error.
        /// </summary>
        public bool CanRecalculate()
        {
            if (!CanSave())
            {
                return false;
            }
            return !MethodicsPositions.Any(o => o.Task != null && o.Task.DeviceTaskMethodic.IdSerie == null || o.IsError);
        }

        /// <summary>
        /// Running is blocked only by positions in error. Missing series are not checked here.
        /// </summary>
        public bool CanRun()
        {
            return !MethodicsPositions.Any(o => o.IsError);
        }
        #endregion

        #region WARNINGS
        /// <summary>
        /// Warnings are produced only for tasks that are Designed or PartiallyExecuted. Each key is
        /// a methodic's short name and each value is the converter's display text for its reagent
        /// state. Two methodics with the same short name would make Add throw ArgumentException.
        /// </summary>
        public Dictionary<string, string> GetTaskWarnings()
        {
            var warningMessages = new Dictionary<string, string>();

            if (Task.Status == (int)TaskState.Designed || Task.Status == (int)TaskState.PartiallyExecuted)
            {
                foreach (var methodic in Task.DeviceTaskMethodics)
                {
                    // The states Enough and None give no warning. Every other reagent state does.
                    if (methodic.ReagentsState != (int)DataAccess.Enums.ReagentsState.Enough && 
                        methodic.ReagentsState != (int)DataAccess.Enums.ReagentsState.None)
                    {
                        warningMessages.Add(methodic.Methodic.ShortName, BasicEnumConverter<DataAccess.Enums.ReagentsStateEnumConverter, DataAccess.Enums.ReagentsState>.Convert((DataAccess.Enums.ReagentsState)methodic.ReagentsState));
                    }
                }
            }

            return warningMessages;
        }
        #endregion

        #region SampleTypeSettings
        
        /// <summary>
        /// Устанавливает тип биоматериала для выделенных образцов.
        /// </summary>
        private void SelectBiomaterial()
        {
            var selectedPositions = SelectedPositions.Where(o => o.Task != null);
            if (selectedPositions.Count() == 0)
            {
                return;
            }

            // Loads the sample orders of all selected samples in one IN query. IdSample.Value
            // throws InvalidOperationException if a selected position with a task has no sample
            // id.
            var methodicSampleOrders = new Select(new DataAccess.Entities.ROTOR_DB_dboDB().Provider)
                .From<SampleOrder>()
                .Where(DataAccess.Entities.DatabaseInfo.cschema.SampleOrdersDef.IdSample)
                .In(selectedPositions.Select(o => o.DeviceTaskMethodicPosition.IdSample.Value)).ToList<SampleOrder>();

            var methodicIds = methodicSampleOrders.Select(o => o.IdMethodic).Distinct();
            IEnumerable<Biomaterial> availableBiomaterials = null;

            // The allowed biomaterials are the intersection across all ordered methodics. For
            // example, {Blood, Plasma} and {Plasma, Serum} leave {Plasma}. The result stays null
            // when no sample orders were found.
            foreach (var item in methodicIds)
            {
                var methodicBiomaterials = GetMethodicBiomaterials(item);
                availableBiomaterials = availableBiomaterials == null ? methodicBiomaterials : availableBiomaterials.Intersect(methodicBiomaterials);
            }

            if (availableBiomaterials == null || availableBiomaterials.Count() == 0)
            {
                MessageDialog.ShowInfo(TaskRegistrationBaseRes.NotHaveAvailableBiomaterialsMessage);
                return;
            }

            var biomaterialSelectDialog = new vmBiomaterialSelectDialog { Biomaterials = availableBiomaterials };

            PopupDialog.ShowMinimized(biomaterialSelectDialog);

            // The confirmed biomaterial is read as soon as the dialog call returns. It is null
            // when nothing was confirmed, and then no sample is changed.
            if (biomaterialSelectDialog.ConfirmedBiomaterial != null)
            {
                foreach (var position in selectedPositions)
                {
                    position.DeviceTaskMethodicPosition.Sample.Biomaterial = biomaterialSelectDialog.ConfirmedBiomaterial;
                    position.DeviceTaskMethodicPosition.Sample.Save();

                    position.NotifyPositionChanged();

                    // Other positions that share the same IdSample but hold a different Sample
                    // object get the biomaterial copied in memory without a Save call here. Each
                    // of them is notified so every row shows the new value.
                    foreach (var item in MethodicsPositions.Where(o => o.DeviceTaskMethodicPosition.IdSample == position.DeviceTaskMethodicPosition.IdSample))
                    {
                        if (position.DeviceTaskMethodicPosition.Sample != item.DeviceTaskMethodicPosition.Sample)
                        {
                            item.DeviceTaskMethodicPosition.Sample.Biomaterial = biomaterialSelectDialog.ConfirmedBiomaterial;
                        }
                        item.NotifyPositionChanged();
                    }
                }

                // Reagent status is recomputed only for methodics whose id appears among the
                // loaded sample orders.
                foreach (var methodic in MethodicsList.Where(o => methodicIds.Contains(o.DeviceTaskMethodic.Methodic.Id)))
                {
                    UpdateMethodicReagentsStatus(methodic);
                }
            }
        }

        #endregion
        
        public void NotifyIsErrorChanged()
        {

        }

        /// <summary>
        /// The base version returns the first entry, so it assumes MethodicsPositions is not empty.
        /// </summary>
        protected virtual Position GetFirstPosition()
        {
            return MethodicsPositions[0];
        }

        #region HELPERS
        /// <summary>
        /// A row model for one methodic in the task. It wraps a DeviceTaskMethodic, keeps its
        /// reaction mixes in display order, holds the row colors, and passes its reagent state
        /// through to the entity.
        /// </summary>
        public class TaskMethodic : INotifyPropertyChanged
        {
            private readonly ReactionMix[] reactionMixes;
            private Brush background;
            private Brush foreground;
            private ReagentsState reagentsState;

            /// <summary>
            /// The event starts with an empty handler, so it can be raised without a null check.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged = (s, a) => { };

            public DeviceTaskMethodic DeviceTaskMethodic { get; set; }

            /// <summary>
            /// Количество позиций (проб) необходимое для выполнения методики.
            /// </summary>
            public int MinimumPositionsCount { get; set; }

            /// <summary>
            /// Builds a new DeviceTaskMethodic from a catalog methodic and relays that entity's
            /// change events through this wrapper.
            /// </summary>
            public TaskMethodic(Methodic methodic)
            {
                this.DeviceTaskMethodic = new DeviceTaskMethodic { Methodic = methodic, PublicationDate = methodic.PublicationDate };
                DeviceTaskMethodic.PropertyChanged += OnPropertyChanged;

                // Mixes are sorted by OrderID only when at least one of them has a nonzero
                // OrderID. When all are zero, the source order is kept.
                if (methodic.ReactionMixes.Any(o => o.OrderID != 0))
                {
                    reactionMixes = methodic.ReactionMixes.OrderBy(o => o.OrderID).ToArray();
                }
                else
                {
                    reactionMixes = methodic.ReactionMixes.ToArray();
                }
                SetDefaultColors();

                CalculateMinimumPositionsCount();
            }

            /// <summary>
            /// Wraps an existing entity and reads its mixes from the entity rather than from the
            /// catalog methodic. Unlike the other constructor, it does not subscribe to the
            /// entity's PropertyChanged, so changes raised by the entity are not relayed.
            /// </summary>
            public TaskMethodic(DeviceTaskMethodic methodic)
            {
                this.DeviceTaskMethodic = methodic;

                if (methodic.ReactionMixes.Any(o => o.OrderID != 0))
                {
                    reactionMixes = methodic.ReactionMixes.OrderBy(o => o.OrderID).ToArray();
                }
                else
                {
                    reactionMixes = methodic.ReactionMixes.ToArray();
                }

                SetDefaultColors();

                CalculateMinimumPositionsCount();
            }

            public string MethodicName
            {
                get
                {
                    return DeviceTaskMethodic.Methodic.ShortName;
                }
            }

            public ReactionMix[] ReactionMixes
            {
                get
                {
                    return reactionMixes;
                }
            }

            public Brush Background
            {
                get
                {
                    return background;
                }
                set
                {
                    if (background != value)
                    {
                        background = value;
                        PropertyChanged(this, new PropertyChangedEventArgs("Background"));
                    }
                }
            }

            public Brush Foreground
            {
                get
                {
                    return foreground;
                }
                set
                {
                    if (foreground != value)
                    {
                        foreground = value;
                        PropertyChanged(this, new PropertyChangedEventArgs("Foreground"));
                    }
                }
            }

            public Brush ReagentsBackground { get; set; }
            public Brush SamplesBackground { get; set; }

            public void SetDefaultColors()
            {
                Background = Brushes.White;
                Foreground = Brushes.Black;
            }

            /// <summary>
            /// The backing field starts at the enum default, and neither constructor copies the
            /// entity's ReagentsState into it. Setting a different value writes the integer through
            /// to the entity before notifying.
            /// </summary>
            public ReagentsState ReagentsState
            {
                get
                {
                    return reagentsState;
                }
                set
                {
                    if (reagentsState != value)
                    {
                        reagentsState = value;
                        this.DeviceTaskMethodic.ReagentsState = (int)value;
                        PropertyChanged(this, new PropertyChangedEventArgs("ReagentsState"));
                    }
                }
            }

            /// <summary>
            /// Relayed events keep the entity as sender, not this wrapper.
            /// </summary>
            private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                PropertyChanged(sender, e);
            }
            /// <summary>
            /// Uses the catalog methodic's mix and reagent counts. For example, 2 mixes and 3
            /// required reagents give 2 + 3 × 2 = 8 positions.
            /// </summary>
            private void CalculateMinimumPositionsCount()
            {
                if (DeviceTaskMethodic != null)
                {
                    //отношение 1:1 (подготовка + смесь) для всех пробирок
                    var count = DeviceTaskMethodic.Methodic.ReactionMixes.Count();
                    //1:N для базовых реагентов
                    var requiredReagentsCount = DeviceTaskMethodic.Methodic.Reagents.Where(o => o.RequireConstraint == (int)RequireConstraint.Required).Count();
                    MinimumPositionsCount = (count) + (requiredReagentsCount) * (count);
                }
            }
        }

        public partial class Position : INotifyPropertyChanged
        {
            private Position parentPosition;
            protected ITaskRegistrationBase parent;
            private bool isError;
            private TaskMethodic task;
            private Brush background;

            /// <summary>
            /// Setting a parent adds this position to the parent's Childs once. Clearing or
            /// replacing the parent does not remove it from the old parent's list.
            /// </summary>
            public Position ParentPosition
            {
                get { return parentPosition; }
                set
                {
                    parentPosition = value;
                    if (parentPosition != null && !parentPosition.Childs.Contains(this))
                    {
                        parentPosition.Childs.Add(this);
                    }
                }
            }

            public List<Position> Childs { get; private set; }

            /// <summary>
            /// Every identifier and mix property reads the first entry, so Positions must hold at
            /// least one item.
            /// </summary>
            public DeviceTaskMethodicPosition DeviceTaskMethodicPosition
            {
                get
                {
                    return this.Positions[0];
                }
            }

            public ReagentRepeat ReagentRepeat { get; set; }

            public ObservableCollection<DeviceTaskMethodicPosition> Positions { get; set; }

            public string Prefix
            {
                get
                {
                    if (DeviceTaskMethodicPosition.IdSample != null)
                    {
                        return DeviceTaskMethodicPosition.Sample.Prefix;
                    }
                    return string.Empty;
                }
                // Only positions with a sample id accept a new value. Otherwise the value is
                // dropped without notification. After each accepted change the identifier is
                // revalidated, which can set IsError.
                set
                {
                    if (DeviceTaskMethodicPosition.IdSample != null)
                    {
                        DeviceTaskMethodicPosition.Sample.Prefix = value;
                        CheckExistence();
                        PropertyChanged(this, new PropertyChangedEventArgs("Prefix"));
                    }
                }
            }

            public string DisplayingPrefix
            {
                get
                {
                    if (DeviceTaskMethodicPosition.IdSample != null)
                    {
                        return DeviceTaskMethodicPosition.Sample.DisplayingPrefix;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// With no TaskMethodic this returns a fresh empty ReactionMix, so callers get an
            /// object instead of null.
            /// </summary>
            public ReactionMix ReactionMix
            {
                get
                {
                    if (Task == null)
                    {
                        return new ReactionMix();
                    }
                    return DeviceTaskMethodicPosition.ReactionMix;
                }
            }

            /// <summary>
            /// The list has entries only when the methodic has more than one mix. The current mix
            /// is marked selected by matching names.
            /// </summary>
            public List<ReactionMixWrapper> ReactionMixesList
            {
                get
                {
                    var list = new List<ReactionMixWrapper>();
                    if (this.Task != null && this.Task.DeviceTaskMethodic != null && Task.DeviceTaskMethodic.ReactionMixes.Count > 1)
                    {
                        list = this.Task.DeviceTaskMethodic.ReactionMixes.Select(o => new ReactionMixWrapper { ReactionMix = o, IsSelected = o.Name == this.ReactionMix.Name }).ToList();
                    }
                    return list;
                }
            }

            /// <summary>
            /// Reagent positions have no sample, so the reagent's name is shown in the number
            /// column.
            /// </summary>
            public string Number
            {
                get
                {
                    if (DeviceTaskMethodicPosition.IdSample != null)
                    {
                        return DeviceTaskMethodicPosition.Sample.Number;
                    }
                    if (DeviceTaskMethodicPosition.ReagentRepeat != null)
                    {
                        return DeviceTaskMethodicPosition.ReagentRepeat.Reagent.Name;
                    }
                    return string.Empty;
                }
                set
                {
                    if (DeviceTaskMethodicPosition.IdSample != null)
                    {
                        DeviceTaskMethodicPosition.Sample.Number = value;
                        CheckExistence();
                        PropertyChanged(this, new PropertyChangedEventArgs("Number"));
                    }
                }
            }

            public string Suffix
            {
                get
                {
                    if (DeviceTaskMethodicPosition.IdSample != null)
                    {
                        return DeviceTaskMethodicPosition.Sample.Suffix;
                    }
                    return string.Empty;
                }
                set
                {
                    if (DeviceTaskMethodicPosition.IdSample != null)
                    {
                        DeviceTaskMethodicPosition.Sample.Suffix = value;
                        CheckExistence();
                        PropertyChanged(this, new PropertyChangedEventArgs("Suffix"));
                    }
                }
            }

            public string DisplayingSuffix
            {
                get
                {
                    if (DeviceTaskMethodicPosition.IdSample != null)
                    {
                        return DeviceTaskMethodicPosition.Sample.DisplayingSuffix;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// These hold the identifier as it was when last set or saved. Prefix, Number and
            /// Suffix, in contrast, show edits that have not been saved yet.
            /// </summary>
            public string RealPrefix { get; private set; }
            public string RealNumber { get; private set; }
            public string RealSuffix { get; private set; }

            public void SetSample(Sample sample)
            {
                DeviceTaskMethodicPosition.Sample = sample;
                RememberCurrentSampleIdentifier();
            }

            /// <summary>
            /// Returns false without saving when there is no sample or the identifier is in error,
            /// so an identifier flagged as a duplicate never reaches the database.
            /// </summary>
            public bool SaveSample()
            {
                if (DeviceTaskMethodicPosition.Sample != null && !IsError)
                {
                    DeviceTaskMethodicPosition.Sample.Save();
                    RememberCurrentSampleIdentifier();
                    return true;
                }
                return false;
            }

            private void RememberCurrentSampleIdentifier()
            {
                if (DeviceTaskMethodicPosition.Sample != null)
                {
                    RealPrefix = DeviceTaskMethodicPosition.Sample.Prefix;
                    RealNumber = DeviceTaskMethodicPosition.Sample.Number;
                    RealSuffix = DeviceTaskMethodicPosition.Sample.Suffix;
                }
            }

            /// <summary>
            /// In simplified input mode the parent decides whether the rename is allowed, and only
            /// prefix and number are passed. IsError is left unchanged when there is no sample. In
            /// the other mode the check uses the sample's creation time, or the current time when
            /// there is no sample.
            /// </summary>
            private void CheckExistence()
            {
                if (parent.IsSimplifiedSamplesInputMode)
                {
                    if (DeviceTaskMethodicPosition.Sample != null)
                    {
                        IsError = !parent.CheckSampleRenameInSimplifiedInputMode(DeviceTaskMethodicPosition.IdSample.Value, Prefix, Number);
                    }
                }
                else
                {
                    // Если же режим ввода с загрузкой данных из ИС.
                    // Проверим созданы ли уже образцы с введёнными идентификаторами.
                    var dt = DeviceTaskMethodicPosition.Sample == null ? DateTime.Now : DeviceTaskMethodicPosition.Sample.CreatedOn;
                    IsError = DeviceTaskManager.IsSampleExist(DeviceTaskMethodicPosition.IdSample, Prefix, Number, Suffix, dt);
                }
            }

            public bool IsError
            {
                get
                {
                    return isError;
                }
                protected set
                {
                    if (isError != value)
                    {
                        isError = value;
                        NotifyPropertyChanged("IsError");
                    }
                }
            }

            /// <summary>
            /// The same message is returned whichever check set IsError.
            /// </summary>
            public string Error
            {
                get
                {
                    return TaskRegistrationBaseRes.SampleExistError;
                }
            }
        }
        #endregion
    }
}
