using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using ControlLibrary.Popups.MessageBox;
using ControlLibrary.Popups;
using DataAccess.Entities;
using DataAccess.Providers;
using DeviceDriverLib;
using System.Data;
using DeviceHighDriverLib.CommonControls;
using DeviceHighDriverLib.Helpers;
using SubSonic.Query;
using Utilities.DataVirtualization;
using Utilities.MVVM;

namespace DeviceHighDriverLib.TaskRegistration
{
  /// <summary>
  /// Представляет базовую реализацию регистрации заявок. Также в наличии имеется
  /// упрощённый режим ввода пробирок.
  /// </summary>
  /// <typeparam name="T">Тип визуального представления рабочего пространства.</typeparam>
  public partial class TaskRegistrationBase<T> : MultiViewWorkspace<T>, ITaskRegistration, ITaskRegistrationBase
      where T : FrameworkElement, new()
  {
    public DeviceTask Task { get; set; }
    /// <summary>
    /// Получить текущего пользователя.
    /// </summary>
    protected string UserInfo { get { return DataAccess.Environment.UserInfo; } }
    /// <summary>
    /// Raises PropertyChanged for the member of this class that the expression reads.
    /// </summary>
    protected void OnPropertyChanged(Expression<Func<TaskRegistrationBase<T>, object>> property)
    {
      OnPropertyChanged<TaskRegistrationBase<T>>(property);
    }
    /// <summary>
    /// Получить, находится ли регистрация заявок в режиме просмотра (без возможности редактирования).
    /// </summary>
    public bool IsReadOnly { get; private set; }
    bool isSimplifiedSamplesInputMode;
    public bool IsSimplifiedSamplesInputMode {
      get { return isSimplifiedSamplesInputMode; }
      set {
        isSimplifiedSamplesInputMode = value;
        OnPropertyChanged(o => IsSimplifiedSamplesInputMode);
      }
    }
    /// <summary>
    /// Получить, соответствует ли текущий шаг регистрации выбору позиций.
    /// </summary>
    public bool IsPositionRegistrationStep { get { return step == Steps.PositionRegistration; } }
    /// <summary>
    /// Получить, соответствует ли текущий шаг регистрации не последнему.
    /// </summary>
    public bool IsNotLastStep { get { return step != Steps.PositionRegistration && CanChangeGeneralData; } }
    /// <summary>
    /// Получить, соответствует ли текущий шаг регистрации не первому.
    /// </summary>
    public bool IsNotFirstStep { get { return step != Steps.Prepare && CanChangeGeneralData; } }
    /// <summary>
    /// Получить, можно ли запустить задание.
    /// </summary>
    public bool CanRunTask
    {
      get
      {
        if (Task == null) { return false; }
        // A task can run only from the final step and only while it is in the Prepare or Error
        // status.
        return !IsNotLastStep && (Task.Status == DeviceTaskStates.Prepare || Task.Status == DeviceTaskStates.Error);
      }
    }
    /// <summary>
    /// Получить, можно ли начать обсчёт результатов задани.
    /// </summary>
    public bool IsCalculateBtnVisible
    {
      get
      {
        if (Task == null) { return false; }
        return !IsNotLastStep && Task.CanBeCalculated;
      }
    }
    /// <summary>
    /// Получить, можно ли начать перерасчёт результатов задания.
    /// </summary>
    public bool CanRecalculateTask
    {
      get
      {
        if (Task == null) { return false; }
        // The database check runs once and its result is cached in isTaskContainsCheckedResults.
        // Nothing in this class clears that cache, so later changes to result statuses are not
        // picked up here. If the query throws, the flag stays null and the later .Value call
        // throws.
        if (!isTaskContainsCheckedResults.HasValue)
        {
          try
          {
            isTaskContainsCheckedResults = new Select(new ROTOR_DB_dboDB().Provider, SampleResultsTable.IdColumn).From<DeviceTaskMethodic>()
              .InnerJoin<SampleResult>("Id", "IdTaskMethodic")
              .Where<DeviceTaskMethodic>(m => m.IdTask == Task.Id).AndExpression(SampleResultsTable.ResultStatusColumn).IsEqualTo(SampleResultStatuses.Ready)
                  .Or(SampleResultsTable.ResultStatusColumn).IsEqualTo(SampleResultStatuses.WarningTheNumberOfReactions)
                  .Or(SampleResultsTable.ResultStatusColumn).IsEqualTo(SampleResultStatuses.ErrorTheNumberOfReactions)
              .ToList<long>().Count > 0;
          }
          catch { }
        }
        // Recalculation is offered only on the last step, for a task that can be calculated and
        // has no result in the Ready or either NumberOfReactions status.
        return !IsNotLastStep && Task.CanBeCalculated && !isTaskContainsCheckedResults.Value;
      }
    }
    #region Команды
    /// <summary>
    /// Получить команду перехода к следующему шагу регистрации.
    /// </summary>
    public ObjectRelayCommand NextStepCommand
    {
      get
      {
        // A new command object is built on every read of this property.
        return new ObjectRelayCommand(o =>
        {
          NextStep();
        }, o => (Step == Steps.Prepare) ? CanMoveToGroupSelection : CanSelectPositions);
      }
    }
    /// <summary>
    /// Получить команду перехода к предыдущему шагу регистрации.
    /// </summary>
    public ObjectRelayCommand PrevStepCommand
    {
      get
      {
        return new ObjectRelayCommand(o =>
        {
          PrevStep();
        });
      }
    }
    /// <summary>
    /// Получить команду сохранения заявки.
    /// </summary>
    public ObjectRelayCommand SaveCommand
    {
      get
      {
        return new ObjectRelayCommand(o =>
        {
          SaveAndClose();
        }, o => CanSave());
      }
    }
    /// <summary>
    /// Получить команду отмены сохранения заявки.
    /// </summary>
    public ObjectRelayCommand CancelCommand
    {
      get
      {
        return new ObjectRelayCommand(o =>
        {
          Cancel();
        });
      }
    }
    /// <summary>
    /// Получить команду редактирования комментария к заявке.
    /// </summary>
    public ObjectRelayCommand EditCommentCommand
    {
      get
      {
        return new ObjectRelayCommand(o =>
        {
          EditComment();
        });
      }
    }
    /// <summary>
    /// Получить команду редактирования имени заявки.
    /// </summary>
    public ObjectRelayCommand EditNameCommand
    {
      get
      {
        return new ObjectRelayCommand(o =>
        {
          EditName();
        });
      }
    }
    public ObjectRelayCommand ExportTaskInDeviceFormatCommand
    {
      get
      {
        return new ObjectRelayCommand(o =>
        {
          ExportTaskInDeviceFormat();
        });
      }
    }
    #endregion

    #region Step registration
    /// <summary>
    /// Возможные шаги регистрации заявок.
    /// </summary>
    public enum Steps
    {
      /// <summary>
      /// Подготовка.
      /// </summary>
      Prepare = 0,
      /// <summary>
      /// Регистрация позиций.
      /// </summary>
      PositionRegistration
    }
    Steps step;
    /// <summary>
    /// Получить или установить текущий шаг регистрации.
    /// </summary>
    public Steps Step
    {
      get { return step; }
      set
      {
        if (value != step)
        {
          step = value;
          OnPropertyChanged(o => o.StepIndex);
          OnPropertyChanged(o => o.IsNotLastStep);
          OnPropertyChanged(o => o.CanRunTask);
          OnPropertyChanged(o => o.IsNotFirstStep);
          OnPropertyChanged(o => o.IsPositionRegistrationStep);
          OnPropertyChanged(o => o.IsSaveBtnVisible);
          if (step == Steps.PositionRegistration)
          {
            // MethodicsList is reraised on entering position registration because the group may
            // have changed and reset the list.
            OnPropertyChanged(o => o.MethodicsList);
          }
        }
      }
    }
    public int StepIndex
    {
      get
      {
        return (int)Step;
      }
      set
      {
        Step = (Steps)value;
        // Entering position registration with no methodic selected selects the first one, so the
        // position step always opens on a methodic.
        if (Step == Steps.PositionRegistration && SelectedTaskMethodicIndex == -1)
        {
          SelectedTaskMethodicIndex = 0;
        }
      }
    }
    #endregion

    #region Comment editing
    bool isInEditCommentMode;
    /// <summary>
    /// Получить или установить, находится ли в режиме редактирования комментария заявки.
    /// </summary>
    public bool IsInEditCommentMode
    {
      get { return isInEditCommentMode; }
      set
      {
        if (isInEditCommentMode != value)
        {
          isInEditCommentMode = value;
          OnPropertyChanged(o => IsInEditCommentMode);
        }
      }
    }
    #endregion

    #region Реакционные блоки
    bool canChangeReactionBlock;
    /// <summary>
    /// Получить или задать, можно ли менять реакционную кассету в заявке.
    /// </summary>
    public bool CanChangeReactionBlock
    {
      get { return canChangeReactionBlock; }
      set
      {
        if (canChangeReactionBlock != value)
        {
          canChangeReactionBlock = value;
          OnPropertyChanged(o => CanChangeReactionBlock);
        }
      }
    }
    #endregion

    #region Задания
    bool? isTaskContainsCheckedResults;
    bool canChangeGeneralData;
    /// <summary>
    /// Получить или установить, возможно ли изменение общих данных регистрации заявок.
    /// </summary>
    public bool CanChangeGeneralData
    {
      get { return canChangeGeneralData; }
      set
      {
        if (canChangeGeneralData != value)
        {
          canChangeGeneralData = value;
          // Turning off general data changes also turns off reaction block changes; turning it
          // back on does not restore them.
          if (!canChangeGeneralData)
          {
            CanChangeReactionBlock = false;
          }
          OnPropertyChanged(o => CanChangeGeneralData);
        }
      }
    }
    /// <summary>
    /// Событие, свизяанное с запуском задания.
    /// </summary>
    public event Func<DeviceTask, bool> RunTask;
    #endregion

    #region Прибор
    protected DeviceUnit selectedUnit;
    /// <summary>
    /// Получить, можно ли перейти к выбору группы методик.
    /// </summary>
    public bool CanMoveToGroupSelection
    {
      get { return SelectedUnit != null  && CanChangeGeneralData; }
    }
    /// <summary>
    /// Получить или установцить выбранный прибор.
    /// </summary>
    public virtual DeviceUnit SelectedUnit
    {
      get { return selectedUnit; }
      set
      {
        if (selectedUnit != value)
        {
          // Clearing the unit or moving to a smaller one can drop positions that are already
          // filled. The user is asked only when a surplus position holds a task or the unit is
          // cleared, and declining leaves the old unit and all positions unchanged.
          if (value == null || (selectedUnit != null && selectedUnit.Capacity > value.Capacity))
          {
            bool removePositions = false;
            if (value == null)
              removePositions = true;
            else
              if (MethodicsPositions.Where(o => o.DeviceTaskMethodicPosition.PositionNum > value.Capacity && o.Task != null).Count() > 0)  //недостаточное количество мест
              {
                removePositions = true;
              }

            if (removePositions)
            {
              if (!MessageDialog.AskQuestion(TaskRegistrationBaseRes.ConfirmChangeDeviceUnitMessage, TaskRegistrationBaseRes.WarningWord))
              {
                return;
              }
            }
            if (value == null)
            {
              MethodicsPositions.Clear();
            }
            else
            {
              // Shrinking the unit removes the positions numbered above the new capacity; a
              // position of several tubes makes the list shorter than the capacity, so they are
              // found by number. Example: going from 96 to 48 removes positions 49 through 96.
              foreach (var posToRemove in MethodicsPositions.Where(o => o.DeviceTaskMethodicPosition.PositionNum > value.Capacity).ToList())
              {
                if (posToRemove.Task != null)
                {
                  CleanPosition(posToRemove);
                }
                MethodicsPositions.Remove(posToRemove);
              }
            }
            FilterPlacedData();
            MethodicSamples.Refresh();
            // The reagent cache is reset before selectedUnit is assigned, so the next read of
            // MethodicReagents rebuilds the list for the new unit.
            methodicReagents = null;
            selectedUnit = value;
            OnPropertyChanged(o => o.SelectedUnit);
            OnPropertyChanged(o => o.MethodicReagents);
          }
          else
          {
            // Growing the unit only appends the missing positions, numbered from the old capacity
            // plus one. Example: going from 48 to 96 adds positions 49 through 96, and starting
            // from no unit adds 1 through value.Capacity.
            int startIdx = 1;
            if (selectedUnit != null)
            {
              startIdx = selectedUnit.Capacity + 1;
            }
            for (int i = startIdx; i <= value.Capacity; i++)
            {
              MethodicsPositions.Add(new Position(this) { DeviceTaskMethodicPosition = { PositionNum = i } });
            }
            selectedUnit = value;
            OnPropertyChanged(o => o.SelectedUnit);
          }
          OnPropertyChanged(o => o.CanMoveToGroupSelection);
          OnPropertyChanged(o => o.CanSelectPositions);
        }
      }
    }
    #endregion

    #region Компатибилити группы
    /// <summary>
    /// Получить, можно ли перейти к выбору позиций.
    /// </summary>
    public bool CanSelectPositions
    {
      // Task must be non-null here; unlike the other checks, this getter has no null guard.
      get { return SelectedGroup != null && SelectedUnit != null && !(Task.Status == DeviceTaskStates.Processing); }
    }
    MethodicCompatibility selectedGroup;
    /// <summary>
    /// Получить или установить выбранную компатибилити-группу.
    /// </summary>
    public MethodicCompatibility SelectedGroup
    {
      get
      {
        return selectedGroup;
      }
      set
      {
        if (selectedGroup != value)
        {
          if (selectedGroup != null)
          {
            if (MethodicsPositions.Any(o => o.Task != null))
              //Если есть задачи, то спрашиваем об изменении компатибилити-группы
              if (!MessageDialog.AskQuestion(TaskRegistrationBaseRes.ConfirmChangeCompatibilityGroupMessage, TaskRegistrationBaseRes.WarningWord))
              {
                return;
              }
          }
          selectedGroup = value;
          // Changing the group removes all placed data and drops the methodic list, so the list is
          // rebuilt lazily for the new group. The user is asked first only when a previous group
          // exists and some position holds a task.
          RemoveAll();
          methodicsList = null;
          OnPropertyChanged(o => o.SelectedGroup);
          OnPropertyChanged(o => o.CanSelectPositions);
        }
      }
    }
    /// <summary>
    /// Получить модель прибора.
    /// </summary>
    public IRotorDeviceModel DeviceModel { get; private set; }
    /// <summary>
    /// Получить доступные компатибилити-группы.
    /// </summary>
    public IEnumerable<MethodicCompatibility> CmptGroups { get; private set; }
    /// <summary>
    /// Компатибилити-группы для отображения в интерфейсе.
    /// </summary>
    public IEnumerable<MethodicCompatibility> CmptGroupsDisplay { get { return CmptGroups.OrderBy(g => g.Name); } }
    /// <summary>
    /// Возвращает методики выбранной компатибилити-группы.
    /// </summary>
    ObservableCollection<TaskMethodic> methodicsList;
    public ObservableCollection<TaskMethodic> MethodicsList
    {
      get
      {
        if (methodicsList == null && SelectedGroup != null)
        {
          methodicsList = new ObservableCollection<TaskMethodic>();
          // Methodics in the New or InExperement status are excluded from the list.
          IList<Methodic> methodics = Methodic.Find(o => o.IdCompatibility == SelectedGroup.Id && o.Status != MethodicStatus.New && o.Status != MethodicStatus.InExperement);
          foreach (Methodic methodic in methodics)
          {
            ReagentSerie reagentSerie = null;
            // Only the last used serie that is neither out of date nor for inner use only is
            // preselected; otherwise the methodic starts with no serie.
            if (methodic.LastUsedSerie != null && methodic.LastUsedSerie.Status != ReagentSerie.OutOfDate && methodic.LastUsedSerie.Status != ReagentSerie.ForInnerUseOnly)
            {
              reagentSerie = methodic.LastUsedSerie;
            }
            methodicsList.Add(new TaskMethodic(methodic) { DeviceTaskMethodic = { Serie = reagentSerie } });
          }
        }
        return methodicsList;
      }
    }
    /// <summary>
    /// Инициализация заявки выбранными компатибилити-группами и выбранным прибором
    /// </summary>
    /// <param name="deviceModel">модель рабочей станции</param>
    /// <param name="task">заявка на анализ</param>
    protected virtual void InitializeTask(IRotorDeviceModel deviceModel, DeviceTask task)
    {
    }
    #endregion

    #region Позиции и пробирки
    /// <summary>
    /// Получить выделенные позиции.
    /// </summary>
    public ObservableCollection<Position> MethodicsPositions { get; private set; }
    /// <summary>
    /// Получить список проб для регистрации во временной заявке.
    /// </summary>
    public VirtualizingCollection<Sample> MethodicSamples { get; private set; }
    /// <summary>
    /// Получить список отмеченных проб.
    /// </summary>
    public ObservableCollection<Sample> SelectedSamples { get; private set; }
    /// <summary>
    /// Получить список отмеченных реактивов.
    /// </summary>
    public ObservableCollection<Reagent> SelectedReagents { get; private set; }
    /// <summary>
    /// Получить список отмеченных позиций.
    /// </summary>
    public ObservableCollection<Position> SelectedPositions { get; private set; }
    /// <summary>
    /// Процедура, определяющая пробы в списке, которые отображаются на экране.
    /// </summary>
    public Func<Sample, bool> SampleSearchExpression { get; private set; }
    /// <summary>
    /// Получить или установить индекс выделенной пробы.
    /// </summary>
    public long SelectedSampleIndex
    {
      get { return selectedSampleIndex; }
      set
      {
        selectedSampleIndex = value;
        OnPropertyChanged(o => o.SelectedSampleIndex);
      }
    }
    /// <summary>
    /// Получить или установить индекс выделенной позиции.
    /// </summary>
    public long SelectedPositionIndex
    {
      get { return selectedPositionIndex; }
      set
      {
        selectedPositionIndex = value;
        OnPropertyChanged(o => o.SelectedPositionIndex);
      }
    }
    protected ObservableCollection<Reagent> methodicReagents;
    /// <summary>
    /// Получить список реактивов выделенной методики.
    /// </summary>
    public ObservableCollection<Reagent> MethodicReagents
    {
      get
      {
        if (methodicReagents == null && SelectedTaskMethodic != null)
        {
          methodicReagents = new ObservableCollection<Reagent>(Reagent.Find(o => o.IdMethodic == SelectedTaskMethodic.DeviceTaskMethodic.IdMethodic));
        }
        return methodicReagents;
      }
    }
    int selectedTaskMethodicIndex;
    /// <summary>
    /// Получить или установить индекс выделенной методики.
    /// </summary>
    public int SelectedTaskMethodicIndex
    {
      get { return selectedTaskMethodicIndex; }
      set
      {
        selectedTaskMethodicIndex = value;
        OnPropertyChanged(o=>o.SelectedTaskMethodicIndex);
      }
    }
    
    TaskMethodic selectedTaskMethodic;
    bool selectedTaskMethodicIsChanging;
    /// <summary>
    /// Получить или установить выделенную методику.
    /// </summary>
    public TaskMethodic SelectedTaskMethodic
    {
      get { return selectedTaskMethodic; }
      set
      {
        if (selectedTaskMethodic != value)
        {
          try
          {
            // The flag blocks SelectedReagentSerie's setter while the bindings refresh. Otherwise
            // a serie pushed back by the UI during the switch could be written into the newly
            // selected methodic. The finally block makes sure the flag is reset even if a refresh
            // throws.
            selectedTaskMethodicIsChanging = true;
            selectedTaskMethodic = value;

            //Обновление списка проб в методике
            ((MethodicSamplesProvider)MethodicSamples.ItemsProvider).MethodicId = -1;
            ((MethodicSamplesProvider)MethodicSamples.ItemsProvider).TaskMethodicId = null;
            if (value != null)
            {
              ((MethodicSamplesProvider)MethodicSamples.ItemsProvider).MethodicId = selectedTaskMethodic.DeviceTaskMethodic.IdMethodic;
              if (!SelectedTaskMethodic.DeviceTaskMethodic.IsNew())
              {
                ((MethodicSamplesProvider)MethodicSamples.ItemsProvider).TaskMethodicId = SelectedTaskMethodic.DeviceTaskMethodic.Id;
              }
            }
            methodicReagents = null;
            OnPropertyChanged(o => o.SelectedTaskMethodic);
            OnPropertyChanged(o => o.SelectedTaskMethodicReagentSeries);
            OnPropertyChanged(o => o.SelectedReagentSerie);
            OnPropertyChanged(o => o.MethodicReagents);
            OnPropertyChanged(o => o.CanChangeCursorDirection);

            // Placed data is filtered before the sample list refreshes, so the refreshed list
            // reflects the new methodic. The selected samples are then cleared because they
            // belonged to the old methodic.
            FilterPlacedData();
            MethodicSamples.Refresh();
            SelectedSamples.Clear();
          }
          finally
          {
            selectedTaskMethodicIsChanging = false;
          }
        }
      }
    }
    public virtual bool CanChangeCursorDirection { get { return false; } }
    /// <summary>
    /// Получить или установить выбранную реактивную серию для выбранной методики.
    /// </summary>
    public ReagentSerie SelectedReagentSerie
    {
      get
      {
        if (SelectedTaskMethodic == null)
        {
          return null;
        }
        return SelectedTaskMethodic.DeviceTaskMethodic.Serie;
      }
      set
      {
        if (!selectedTaskMethodicIsChanging && SelectedTaskMethodic != null && SelectedTaskMethodic.DeviceTaskMethodic.Serie != value)
        {
          SelectedTaskMethodic.DeviceTaskMethodic.Serie = value;
          UpdateMethodicReagentsStatus(SelectedTaskMethodic);
        }
      }
    }
    /// <summary>
    /// Получить список реактивных серий выбранной методики.
    /// </summary>
    public List<ReagentSerie> SelectedTaskMethodicReagentSeries
    {
      get
      {
        if (SelectedTaskMethodic == null)
        {
          return null;
        }
        List<ReagentSerie> res = SelectedTaskMethodic.DeviceTaskMethodic.Methodic.ReagentSeries.Where(o => o.Status != ReagentSerie.OutOfDate && o.Status != ReagentSerie.ForInnerUseOnly).ToList();
        // For a saved task, the task methodic's own serie is added even if it is out of date or
        // for inner use only. This keeps the serie already stored on the task present in the list.
        if (!Task.IsNew()) { if (selectedTaskMethodic.DeviceTaskMethodic.Serie != null && !res.Contains(selectedTaskMethodic.DeviceTaskMethodic.Serie)) { res.Add(selectedTaskMethodic.DeviceTaskMethodic.Serie); } }
        return res;
      }

    }

    private IEnumerable<Biomaterial> GetMethodicBiomaterials(long IdMethodic)
    {
      IEnumerable<Biomaterial> resultBiomaterials;
      // Biomaterials are cached per methodic id for the life of this object, so the join query
      // runs at most once per methodic.
      if (!methodicBiomaterials.TryGetValue(IdMethodic, out resultBiomaterials))
      {
        resultBiomaterials = new Select(new ROTOR_DB_dboDB().Provider).From<Biomaterial>().InnerJoin(DatabaseInfo.cschema.BiomaterialsDef.Id, DatabaseInfo.cschema.MethodicBiomaterialsDef.IdBiomaterial).Where(MethodicBiomaterialsTable.IdMethodicColumn).IsEqualTo(IdMethodic).ToList<Biomaterial>();
        methodicBiomaterials.Add(IdMethodic, resultBiomaterials);
      }
      return resultBiomaterials;
    }

    /// <summary>
    /// Получить или установить выбранную пользователем пробирку.
    /// </summary>
    public Sample CreatedSample
    {
      set
      {
        if (value != null)
        {
          // This setter requires a selected methodic; with none it throws before any check runs.
          long selectedIdMethodic = SelectedTaskMethodic.DeviceTaskMethodic.IdMethodic;
          IEnumerable<Biomaterial> resultBiomaterials = GetMethodicBiomaterials(selectedIdMethodic);
          bool isNewSample = value.IsNew();
          // A new sample gets the first biomaterial allowed for the methodic, so the methodic must
          // have at least one; First() throws on an empty list. An existing sample is rejected
          // unless its biomaterial is in that list.
          if (isNewSample)
          {
            need2refreshSamples = true;
            value.IdBiomaterial = resultBiomaterials.First().Id;
            value.Save();
            createdSamples.Add(value);
          }
          else
          {
            if (!resultBiomaterials.Any(o => o.Id == value.IdBiomaterial))
            {
              StringBuilder sb = new StringBuilder();
              sb.AppendFormat(TaskRegistrationBaseRes.ErrorWithBiomaterial, value.DisplayingFullId, value.Biomaterial.Name, SelectedTaskMethodic.MethodicName).AppendLine().AppendLine(TaskRegistrationBaseRes.AllowedBiomaterial);
              foreach (var biomaterial in resultBiomaterials)
              {
                sb.AppendLine(biomaterial.Name);
              }
              MessageDialog.ShowInfo(sb.ToString(), TaskRegistrationBaseRes.WarningWord);
              return;
            }
          }
          // A sample may sit in several positions, but only once per methodic. The check compares
          // against positions whose task belongs to the selected methodic.
          if (!MethodicsPositions.Where(o => o.DeviceTaskMethodicPosition.IdSample == value.Id).Any(o => o.Task.DeviceTaskMethodic.IdMethodic == selectedIdMethodic))
          {
            //Проверяем, есть ли такой заказ
            SampleOrder newOrder = null;
            if (!SampleOrder.Exists(o => o.IdSample == value.Id && o.IdMethodic == selectedIdMethodic))
            {
              newOrder = new SampleOrder { IdSample = value.Id, IdMethodic = selectedIdMethodic };
              newOrder.Save();
            }

            SelectedSamples.Clear();
            SelectedSamples.Add(value);
            bool res = false;
            //Если есть свободные позиции на текущий заказ, то пытаемся создать задачу
            //Проверка необходима, чтобы не нарушать алгоритм сортировки и не помещать группу отдельно и образцы в эту же группу отдельно
            var freePositions = MethodicsPositions.Where(o => o.Task == null || ((o.Task == SelectedTaskMethodic) && o.IsEmpty));
            if (freePositions.Any())
            {
              res = PlaceSamples();
            }
            // When placement fails or no free position exists, the SampleOrder saved above and a
            // sample created here are deleted from the database. A sample that existed before and
            // was only picked here stays.
            if (!res)
            {
              //Если задача не создалась - удаляем заказ и созданную пробирку из базы
              if (newOrder != null) newOrder.Delete();
              if (isNewSample) value.Delete();
              MessageDialog.ShowInfo(TaskRegistrationBaseRes.CannotPlaceSampleMessage, TaskRegistrationBaseRes.WarningWord);
            }
            MethodicSamples.Refresh();
          }
          else
          {
            MessageDialog.ShowInfo(TaskRegistrationBaseRes.SampleAlreadyExistsWarning, TaskRegistrationBaseRes.WarningWord);
          }
        }
      }
    }

    protected DateTime samplesShowFromDate;
    /// <summary>
    /// Получить начальную дату для поиска проб.
    /// </summary>
    public DateTime SamplesShowFromDate
    {
      get
      {
        // When the from date is after the to date, the range widens to MinValue..MaxValue so every
        // sample is shown. Otherwise it runs from today minus OldSamplesIgnoreLastHours up to
        // today. The stored dates only decide which of the two ranges applies.
        if (samplesShowFromDate > samplesShowToDate)
        {
          return DateTime.MinValue;
        }
        else
        {
          return DateTime.Today.AddHours(-DeviceTaskManager.OldSamplesIgnoreLastHours);
        }
      }
      protected set
      {
        samplesShowFromDate=value;
      }
    }
    protected DateTime samplesShowToDate;
    /// <summary>
    /// Получить конечную дату для поиска проб.
    /// </summary>
    public DateTime SamplesShowToDate
    {
      get
      {
        if (samplesShowFromDate > samplesShowToDate)
        {
          return DateTime.MaxValue;
        }
        else
        {
          return DateTime.Today;
        }
      }
      protected set
      {
        samplesShowToDate=value;
      }
    }
    #endregion

    #region Simplified samples input mode
    bool need2refreshSamples = false;
    public string IdPrefix
    {
      get
      {
        // The day's prefix uses the ddMMyy form, so 5 March 2024 gives "050324".
        return DateTime.Today.ToString("ddMMyy");
      }
    }
    int simplifiedInputModeStartIndex;
    public int SimplifiedInputModeStartIndex
    {
      get { return simplifiedInputModeStartIndex; }
      set
      {
        simplifiedInputModeStartIndex = value;
        OnPropertyChanged(o => SimplifiedInputModeStartIndex);
      }
    }
    public string SimplifiedInputModePrefix
    {
      get { return simplifiedInputModePrefix; }
      set
      {
        if ((value == null) || (value == string.Empty))
        {
          simplifiedInputModePrefix = string.Empty;
        }
        else
        {
          simplifiedInputModePrefix = CompleteSampleIdentifier(value, SamplePrefixLen);
        }

        
        if (!SampleIdControl.AutoGeneratePrefix)
        {
          SampleIdControl.GlobalPrefix = simplifiedInputModePrefix;
        }
        OnPropertyChanged(o => SimplifiedInputModePrefix);
      }
    }
    public void UpdateSimplifiedInputModePrefix()
    {
      OnPropertyChanged(o => SimplifiedInputModePrefix);
    }
    public int SamplePrefixLen { get; set; }
    public int SampleIdLen { get; set; }
    public int SampleMaxPrefixLen { get; set; }
    public int SampleMaxIdLen { get; set; }
    public char AppendSampleIdChar { get; set; }

    #endregion

    #region Команды
    /// <summary>
    /// Получить команду для перемещения выбранных проб в последнюю свободную позицию в планировщике реакций.
    /// </summary>
    public ObjectRelayCommand PlaceSamplesCommand { get { return new ObjectRelayCommand(o => { PlaceSamples(); }, o => !IsReadOnly && SelectedSamples.Count > 0); } }
    /// <summary>
    /// Получить команду для перемещения выбранных реактивов в первую свободную позицию в планировщике реакций.
    /// </summary>
    public ObjectRelayCommand PlaceReagentsCommand { get { return new ObjectRelayCommand(o => { PlaceReagents(); }, o => !IsReadOnly && SelectedReagents.Count > 0); } }

    /// <summary>
    /// Получить, есть ли среди отмеченных позиций хоть одна, занятая методикой.
    /// </summary>
    public bool CanClearTaskSelectedPositions()
    {
      return SelectedPositions.Where(o => o.Task != null).Count() > 0;
    }

    /// <summary>
    /// Получить команду для резервирования отмеченных позиций под выбранную методику.
    /// </summary>
    public ObjectRelayCommand ReservePositionsCommand { get { return new ObjectRelayCommand(o => { ReservePositions(); }, o => SelectedTaskMethodic != null && SelectedPositions.Count > 0); } }

    public ObjectRelayCommand RunTaskCommand
    {
      get { return new ObjectRelayCommand(o => RunDeviceTask(), o => CanRunTask && CanRun() && CanSave()); }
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
      get { return new ObjectRelayCommand(o => EditSerie(), o => CanEditSerie() && CanRegisterNewSerie()); }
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
          o => !IsReadOnly && SelectedTaskMethodic != null && o != null && !string.IsNullOrEmpty(o.Id));
      }
    }

    /// <summary>
    /// Получить команду удаления методик с отмеченных позиций.
    /// </summary>
    public ObjectRelayCommand ClearSelectedPositionsCommand
    {
      get
      {
        return new ObjectRelayCommand(o =>
        {
          if (MessageDialog.AskQuestion(PlateSupport.PlateRegistrationRes.ConfirmClearSelectedPositionsMessage, TaskRegistrationBaseRes.WarningWord))
          {
            DeleteSelected();
          }
        }, o => CanClearTaskSelectedPositions());
      }
    }

    /// <summary>
    /// Получить команду переименования пробы в отмеченной позиции.
    /// </summary>
    public ObjectRelayCommand RenameSampleCommand
    {
      get
      {
        return new ObjectRelayCommand(o => RenameSample(SelectedPositions[0]),
          o => SelectedPositions.Count == 1 && SelectedPositions[0].DeviceTaskMethodicPosition.IdSample.HasValue);
      }
    }

    /// <summary>
    /// Shows the rename dialog: OK saves the new identifier, Cancel puts back the saved one.
    /// </summary>
    void RenameSample(Position position)
    {
      var dialog = new PlateSupport.vmSampleRename(position, () => !position.IsError);
      PopupDialog.ShowMinimized(dialog);
      if (dialog.IsConfirmed)
      {
        SaveSampleData(position);
      }
      else
      {
        position.Prefix = position.RealPrefix;
        position.Number = position.RealNumber;
        position.Suffix = position.RealSuffix;
      }
    }

    private Utilities.MVVM.ObjectRelayCommand deleteSamplesInPositionsCommand;
    private Utilities.MVVM.ObjectRelayCommand editEmailCommand;
    private Utilities.MVVM.ObjectRelayCommand createSamplesWithStartIndexCommand;

    protected System.Action OnRemoveSelected;

    protected System.Action OnRemoveAll;

    #endregion

    List<ReagentSerie> seriesBeforeRegister;
  }
}
