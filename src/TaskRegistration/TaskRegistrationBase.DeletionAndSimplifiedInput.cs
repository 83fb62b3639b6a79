/*
 * Removes samples and graphic positions from a task layout, and fills positions with automatically
 * numbered samples in simplified input mode, keeping each methodic's reagent state and colors in
 * step. Deletion first drops positions whose sample order has authorized results. It then deletes
 * the remaining orders through DataBaseHelper and deletes samples no longer placed anywhere,
 * before RemoveSelected splits the positions back. Simplified input walks runs of consecutively
 * numbered positions, one run per sample, each run as long as the methodic's reaction mix count.
 * For each run it creates or reuses a sample and its order. Several methods share
 * SelectedPositions as a working list, filling it before calling RemoveSelected or
 * CheckFreePositionsAndGetFirst and clearing it afterwards.
 */
#region using

using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using DataAccess.Entities;
using DataAccess.Enums;
using DataAccess.Providers;
using ControlLibrary.Popups;
using ControlLibrary.Popups.MessageBox;
using DataAccess;
using CommonLib;
using CalculationLib;
using System.Windows.Documents;
using DeviceDriverLib;
using System.Windows.Controls;
using System.Text;
using System.Xml.Linq;
using MethodicDescriptionLib;
using DeviceHighDriverLib.Properties;
using DeviceHighDriverLib.Helpers;
using Utilities.MVVM;
using System.Windows.Input;
using Wintellect.PowerCollections;
using System.Data;

#endregion

namespace DeviceHighDriverLib.TaskRegistration
{
    public partial class TaskRegistrationBase<T> : MultiViewWorkspace<T>, ITaskRegistrationBase where T : FrameworkElement, new()
    {
        /// <summary>
        /// Deletes sample orders and samples of the selected positions that hold a sample, then
        /// clears those positions from the layout. A position whose order for its methodic has at
        /// least one authorized result is left out of every step, including the final removal, and
        /// is named in a warning. The selection is refilled with the processed positions before
        /// RemoveSelected, so a caller that needs the original selection must copy it first, as
        /// DeleteSelected does.
        /// </summary>
        public void DeleteSamplesInSelectedPositions()
        {
            // Определить позиции с выбранными пробирками, убедиться что на этих пробирках нет результатов и удалить
            Position[] deletedPositions = SelectedPositions.Where(o => o.DeviceTaskMethodicPosition.Sample != null).ToArray();
            // Positions kept because of authorized results, and their sample ids joined with ", "
            // for the warning text.
            var noDeletedPositions = new List<Position>();
            var noDeletedSamples = new StringBuilder();
            foreach (var pos in deletedPositions)
            {
                // Looks up the order of this sample for this position's methodic; a position
                // without such an order goes on to deletion like any other.
                var order = SampleOrder.SingleOrDefault(o => o.IdSample == pos.DeviceTaskMethodicPosition.Sample.Id
                                                             && o.IdMethodic ==
                                                             pos.DeviceTaskMethodicPosition.IdMethodic);
                if (order != null)
                {
                    if (order.SampleResults.Count(o => o.ResultStatus == (int)E_ResultStatus.Authorized) > 0)
                    {
                        noDeletedPositions.Add(pos);
                        noDeletedSamples.Append((noDeletedSamples.Length == 0 ? "" : ", ") +
                                                pos.DeviceTaskMethodicPosition.Sample.DisplayingFullId);
                    }
                }

            }
            if (noDeletedPositions.Count > 0)
            {
                MessageDialog.ShowWarning(
                    string.Format(
                        TaskRegistrationBaseRes.CanNotClearPositionsWithAuthorizedResultsWarning,
                        noDeletedSamples.ToString()));
                // Except drops the warned positions and yields each remaining position once.
                deletedPositions = deletedPositions.Except(noDeletedPositions).ToArray();
            }
            // Ids of the stored sub-positions behind each graphic position; SelectMany flattens
            // them, since one graphic position can cover several.
            long[] samPosIds = deletedPositions.SelectMany(o => o.Positions).Select(o => o.Id).ToArray();
            // Each pair is a sample id and its task methodic id. IdSample.Value assumes every
            // remaining position has a sample id set.
            var samplePositions = deletedPositions.Select(o => new Pair<long, long>(o.DeviceTaskMethodicPosition.IdSample.Value, o.DeviceTaskMethodicPosition.IdTaskMethodic)).ToArray();
            // Enumerated once, since each enumeration runs the deletes; with no position nothing
            // is deleted.
            var deletedSampleIds = deletedPositions.Length == 0 ? new List<long>() :
                DataBaseHelper.DeleteOrderOnPositionsAndCheckSamples(samPosIds,
                                                                     samplePositions).ToList();

            // Удаление пробирок


            // The helper yields the samples that still stand on other stored positions; a sample
            // that stands on another position on the screen is kept too; only the others are
            // deleted.
            var otherPositions = MethodicsPositions.Except(deletedPositions).ToArray();
            // Samples are read from the positions here, while they are still attached, because
            // RemoveSelected runs only at the end.
            var deletedSampleEntity = deletedPositions.Select(o => o.DeviceTaskMethodicPosition.Sample)
                .Where(o => !deletedSampleIds.Contains(o.Id) && !otherPositions.Any(p => p.IdSample == o.Id)).ToArray();
            foreach (var sample in deletedSampleEntity)
            {
                sample.Delete();
            }

            // Удалить графические позиции
            SelectedPositions.Clear();
            // The selection is refilled with exactly the processed positions, so RemoveSelected
            // splits only those and the warned positions stay on the layout.
            foreach (var pos in deletedPositions)
            {
                SelectedPositions.Add(pos);
            }
            RemoveSelected();
        }

        /// <summary>
        /// Deletes samples of the selected positions and then clears every originally selected
        /// position from the layout. The selection is copied first because
        /// DeleteSamplesInSelectedPositions refills it. Adding the copy back means positions
        /// skipped for authorized results, and positions without a sample, are split as well, while
        /// their samples stay stored.
        /// </summary>
        public void DeleteSelected()
        {
            var positions = new List<Position>();
            foreach (var pos in SelectedPositions)
            {
                positions.Add(pos);
            }
            DeleteSamplesInSelectedPositions();
            foreach (var pos in positions)
            {
                SelectedPositions.Add(pos);
            }
            // Ends with an empty selection.
            RemoveSelected();
            SelectedPositions.Clear();
        }

        /// <summary>
        /// Selects every methodic position and deletes their samples and orders where allowed.
        /// RemoveAll then resets the whole layout, including positions whose samples were kept for
        /// authorized results.
        /// </summary>
        public void DeleteAll()
        {
            SelectedPositions.Clear();
            foreach (var pos in MethodicsPositions)
            {
                SelectedPositions.Add(pos);
            }
            DeleteSamplesInSelectedPositions();
            RemoveAll();
            SelectedPositions.Clear();
        }

        /// <summary>
        /// Fills runs of positions with new or existing samples for the selected task methodic,
        /// numbering them upward from SimplifiedInputModeStartIndex. Each sample takes as many
        /// consecutive positions as the methodic has reaction mixes. With no selected methodic, or
        /// zero reaction mixes, nothing happens.
        /// </summary>
        public void CreateSamplesInSimplifiedInputMode()
        {
            // Определить количество проб
            if (SelectedTaskMethodic == null) return;
            var methodicSamplesCount =
                SelectedTaskMethodic.DeviceTaskMethodic.Methodic.ReactionMixes.Count();
            if (methodicSamplesCount == 0)
            {
                return;
            }

            // Определить список выделенных позиций и установить, если выделенных позиций нет
            if (SelectedPositions.Count == 0)
            {
                // Without a selection, a block of methodicSamplesCount positions is proposed,
                // starting from the first free one and extended by CalculateNextPosition. For 3
                // reaction mixes that is the first free position and the two after it.
                var posEntity = CheckFreePositionsAndGetFirst(1, methodicSamplesCount);
                if (posEntity != null)
                {
                    SelectedPositions.Add(posEntity);
                    for (int i = 1; i < methodicSamplesCount; i++)
                    {
                        posEntity = CalculateNextPosition(posEntity);
                        SelectedPositions.Add(posEntity);
                    }
                }
                else
                {
                    MessageDialog.ShowInfo(TaskRegistrationBaseRes.NoOneSelectedPositionMessage,
                                           TaskRegistrationBaseRes.WarningWord);
                    return;
                }
            }
            var selectedPositions = new List<Position>();
            var selectedPositionNums = new List<int>();


            // Сформировать список выбранных номеров позиций
            foreach (var selectedPosition in SelectedPositions)
            {
                // Numbers are taken from every sub-position of each selected position because
                // RemoveSelected splits the selection. The positions are then looked up again by
                // number.
                selectedPositionNums.AddRange(selectedPosition.Positions.Select(o => o.PositionNum));
            }
            // Сформировать новый список позиций
            RemoveSelected();
            // First throws if a number has no matching position after the split.
            foreach (var selectedPositionNum in selectedPositionNums)
            {
                selectedPositions.Add(
                    MethodicsPositions.First(o => o.DeviceTaskMethodicPosition.PositionNum == selectedPositionNum));
            }
            // Префикс образца
            string prefix;
            // An empty prefix stays empty instead of being padded; any other prefix is cut or
            // padded to SamplePrefixLen.
            if (SimplifiedInputModePrefix == string.Empty)
            {
                prefix = string.Empty;
            }
            else
            {
                prefix = CompleteSampleIdentifier(SimplifiedInputModePrefix, SamplePrefixLen);
            }

            Position currentSelectedPosition = null;
            var currentMethodicId = SelectedTaskMethodic.DeviceTaskMethodic.IdMethodic;
            var methodicBiomaterials = GetMethodicBiomaterials(currentMethodicId);
            // Local counter of sample numbers. It is written back to SimplifiedInputModeStartIndex
            // only if at least one number was taken.
            var startIndex = SimplifiedInputModeStartIndex;
            IList<Position> selectedPositionList;

            // Each pass gets the next run of consecutively numbered positions after the last
            // position used; the loop ends when no complete run is left.
            while ((selectedPositionList = CalculateNextPositionsInSimplifiedInputMode(currentSelectedPosition, selectedPositions, methodicSamplesCount)) != null)
            {
                currentSelectedPosition = selectedPositionList[selectedPositionList.Count - 1];
                // Номер пробирки
                string number;
                // Skips numbers already used with this prefix in the same task methodic. With
                // SampleIdLen 4 and startIndex 7, the first try is 7 padded on the left with
                // AppendSampleIdChar to four characters; if that is taken, 8 is tried next.
                // startIndex always ends one past the accepted number.
                do
                {
                    number =
                        CompleteSampleIdentifier(startIndex.ToString(), SampleIdLen);
                    startIndex++;
                } while (MethodicsPositions.Any(o => o.Number == number && o.Prefix == prefix && o.Task.DeviceTaskMethodic == SelectedTaskMethodic.DeviceTaskMethodic));



                // When a position in another task methodic already shows this prefix and number,
                // its sample is reused instead of a new one being created.
                Sample sample = null;

                // Есть ли позиция с таким номером
                var existPosition = MethodicsPositions.FirstOrDefault(
                    o => o.Number == number && o.Prefix == prefix
                         && o.Task.DeviceTaskMethodic != SelectedTaskMethodic.DeviceTaskMethodic);

                // Если позиция существует
                if (existPosition != null)
                {
                    // Проверка - есть ли такая пробирка в таком биоматериале
                    sample = existPosition.DeviceTaskMethodicPosition.Sample;
                    // A reused sample must have a biomaterial allowed for this methodic. Otherwise
                    // the run is left empty, its number is still consumed, and the loop goes on
                    // with the next run.
                    if (methodicBiomaterials.All(o => o.Id != sample.IdBiomaterial))
                    {
                    var msg = new StringBuilder();
                        msg.AppendFormat(TaskRegistrationBaseRes.ErrorWithBiomaterial,
                                         sample.DisplayingFullId, sample.Biomaterial.Name, SelectedTaskMethodic.MethodicName);
                    msg.AppendLine().AppendLine(TaskRegistrationBaseRes.AllowedBiomaterial);
                        foreach(var biomaterialAllowed in methodicBiomaterials)
                        {
                            msg.AppendLine(biomaterialAllowed.Name);
                        }
                    // Выводим ошибку, но продолжаем процесс
                        MessageDialog.ShowInfo(msg.ToString(), TaskRegistrationBaseRes.WarningWord);
                        continue;
                    }
                }
                else
                {
                    // создаем пробирку и сохраняем ее в базу
                    sample = new Sample
                                 {
                                     Prefix = prefix,
                                     Number = number,
                                     Suffix = string.Concat("@[sm]", DateTime.Now.ToString("dd.MM.yy-H:mm:ss")),
                                     IdBiomaterial = methodicBiomaterials.First().Id
                                 };

                    // New samples get the methodic's first allowed biomaterial, and First throws
                    // if there is none. The suffix marks simplified input and holds the creation
                    // time. Save must come before the order below, which uses sample.Id.
                    sample.Save();
                    createdSamples.Add(sample);

                    // Флаг обновления таблички с образцами
                    need2refreshSamples = true;
                }

                // Если не существует заказа - создать
                if (!SampleOrder.Exists(o => o.IdSample == sample.Id && o.IdMethodic == currentMethodicId))
                {
                    // Если не существует - создать
                    var sampleOrder = new SampleOrder
                                          {
                                              IdSample = sample.Id,
                                              IdMethodic = currentMethodicId
                                          };

                    // An order links the sample to the methodic; a reused sample that already has
                    // an order for this methodic gets no second one.
                    sampleOrder.Save();
                }

                // Must run before CapturePositions, because it assigns colors only while the
                // methodic holds no positions, so it acts for the first sample placed.
                SelectColorsIfNeeded(SelectedTaskMethodic);

                // Установить исследование на выбранные позиции
                CapturePositions(selectedPositionList, SelectedTaskMethodic, sample, null, false);
            }
            // startIndex advances for every accepted number, including runs skipped for
            // biomaterial, so equality means no complete run was found among the selected
            // positions.
            if (startIndex == SimplifiedInputModeStartIndex)
            {
                MessageDialog.ShowInfo(
                    string.Format(TaskRegistrationBaseRes.NotEnoughSelectedPositionsMessage,
                                  methodicSamplesCount), TaskRegistrationBaseRes.WarningWord);
                return;
            }
            // The last filled position becomes the only selection before the next free block is
            // requested. The result becomes a fresh selection of methodicSamplesCount positions,
            // ready for the next call.
            SelectedPositions.Clear();
            SelectedPositions.Add(currentSelectedPosition);
            var nextFreePosition = CheckFreePositionsAndGetFirst(1, methodicSamplesCount);
            SelectedPositions.Clear();
            if (nextFreePosition != null)
            {
                SelectedPositions.Add(nextFreePosition);
                for (int i = 0; i < methodicSamplesCount - 1; i++)
                {
                    nextFreePosition = CalculateNextPosition(nextFreePosition);
                    SelectedPositions.Add(nextFreePosition);
                }
            }
            // Stores the counter so the next call continues numbering after the last number used.
            SimplifiedInputModeStartIndex = startIndex;

            MethodicSamples.Refresh();
            UpdateMethodicReagentsStatus(SelectedTaskMethodic);
        }

        /// <summary>
        /// Fits source to count characters: longer text keeps its first count characters, and
        /// shorter text is padded on the left with AppendSampleIdChar. With count 3, "12345"
        /// becomes "123" and "7" becomes two fill characters followed by "7". A count of 0 or below
        /// returns source unchanged.
        /// </summary>
        private string CompleteSampleIdentifier(string source, int count)
        {
            if (count > 0 && source.Length > count)
            {
                source = source.Substring(0, count);
            }

            if (count > 0 && source.Length < count)
            {
                source = source.PadLeft(count, AppendSampleIdChar);
            }
            return source;
        }

        /// <summary>
        /// Returns the next pointsCount positions of the list whose PositionNum values follow one
        /// another without a gap, all numbered above currentPosition, or null if the list runs out
        /// first. A null currentPosition starts below every number. The list need not be sorted,
        /// since each step scans it for the smallest number above the previous one. Among positions
        /// with equal numbers, only the first one found is ever picked.
        /// </summary>
        protected virtual IList<Position> CalculateNextPositionsInSimplifiedInputMode(Position currentPosition, List<Position> positions, int pointsCount)
        {
            var findPositions = new List<Position>();
            bool first = true;
            int posNum = currentPosition == null ? int.MinValue : currentPosition.DeviceTaskMethodicPosition.PositionNum;
            while (findPositions.Count < pointsCount)
            {
                Position next = null;
                int nextPosNum = int.MaxValue;
                foreach (var pos in positions)
                {
                    if (pos.DeviceTaskMethodicPosition.PositionNum > posNum && pos.DeviceTaskMethodicPosition.PositionNum < nextPosNum)
                    {
                        nextPosNum = pos.DeviceTaskMethodicPosition.PositionNum;
                        next = pos;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                if (first)
                {
                    first = false;
                }
                else
                {
                    // A gap in numbering breaks the run: the collected positions are dropped and a
                    // new run starts from this one. For example, with 3 points and numbers 4, 5,
                    // 7, 8, 9, the run 4, 5 is dropped at 7 and 7, 8, 9 is returned. The new run is
                    // checked from its second position on, so 4, 5, 7, 9, 10, 11 gives 9, 10, 11.
                    if (nextPosNum - posNum != 1)
                    {
                        findPositions.Clear();
                    }
                }
                findPositions.Add(next);
                posNum = nextPosNum;
            }
            if (findPositions.Count == pointsCount)
            {
                return findPositions;
            }
            return null;
        }

        /// <summary>
        /// Returns true when no position holding a different sample shows the given real prefix and
        /// number, so the rename would not repeat an identifier on the layout. Positions of the
        /// renamed sample itself, and positions without a sample, are ignored.
        /// </summary>
        public bool CheckSampleRenameInSimplifiedInputMode(long sampleId, string newPrefix, string newNumber)
        {
            return !MethodicsPositions.Any<Position>(o => o.DeviceTaskMethodicPosition != null
                && o.DeviceTaskMethodicPosition.IdSample.HasValue 
                && o.DeviceTaskMethodicPosition.IdSample.Value != sampleId
                && o.RealPrefix == newPrefix
                && o.RealNumber == newNumber);
        }

        /// <summary>
        /// Splits each selected position back into plain positions and recomputes the reagent state
        /// of each task methodic involved, once per methodic.
        /// </summary>
        public void RemoveSelected()
        {
            if (SelectedPositions.Count == 0) return;

            var methodics = new List<TaskMethodic>();
            // The loop runs over a snapshot, so changes made to SelectedPositions while positions
            // are split do not affect it.
            foreach (var position in SelectedPositions.ToList())
            {
                // For the methodic being edited, the sample id is removed from the samples
                // provider's MinusItems before the position is split.
                if (SelectedTaskMethodic == position.Task &&
                    position.DeviceTaskMethodicPosition.IdSample.HasValue)
                {
                    ((MethodicSamplesProvider)MethodicSamples.ItemsProvider).MinusItems.Remove(position.DeviceTaskMethodicPosition.IdSample);
                }
                if (position.Task != null
                    && !methodics.Contains(position.Task))
                {
                    methodics.Add(position.Task);
                }
                SplitPosition(position);

                // OnRemoveSelected is raised once per removed position, not once per call.
                if (OnRemoveSelected != null)
                {
                    OnRemoveSelected();
                }
            }
            // Refresh and status updates run after the whole loop, so each affected methodic is
            // evaluated once, with its final positions.
            MethodicSamples.Refresh();
            foreach (var methodic in methodics)
            {
                UpdateMethodicReagentsStatus(methodic);
            }
        }

        /// <summary>
        /// Clears every methodic position: its sample and reagent repeat are dropped, any attached
        /// task methodic gets Undefined state and default colors and is detached, and the position
        /// is split.
        /// </summary>
        public virtual void RemoveAll()
        {
            foreach (var position in MethodicsPositions.ToList())
            {
                position.DeviceTaskMethodicPosition.Sample = null;
                position.DeviceTaskMethodicPosition.ReagentRepeat = null;
                if (position.Task != null)
                {
                    position.Task.ReagentsState = ReagentsState.Undefined;
                    position.Task.SetDefaultColors();
                    position.Task = null;
                }
                position.NotifyPositionChanged();
                SplitPosition(position);
            }
            // Resetting lets SelectColorsIfNeeded start the color sequence over for the next
            // methodic placed.
            colorList.Reset();
            ((MethodicSamplesProvider)MethodicSamples.ItemsProvider).MinusItems.Clear();
            MethodicSamples.Refresh();
            if (OnRemoveAll != null)
            {
                OnRemoveAll();
            }
        }

        /// <summary>
        /// Sets the methodic's ReagentsState from what its positions hold. Checks run in a fixed
        /// order and the first failing one decides: no positions, no series, missing required kits,
        /// missing required control blood, the group 20 biomaterial check, missing one-of kits,
        /// missing one-of control blood. If all pass, the state is ReagentsNotUsed or
        /// ReadyForStart. A methodic without reagents keeps its previous state once the first two
        /// checks pass.
        /// </summary>
        protected void UpdateMethodicReagentsStatus(TaskMethodic taskMethodic)
        {
            if (taskMethodic == null)
            {
                return;
            }
            if (!MethodicsPositions.Any(o => o.Task == taskMethodic))
            {
                taskMethodic.ReagentsState = ReagentsState.Undefined;
                return;
            }

            if (!taskMethodic.DeviceTaskMethodic.IdSerie.HasValue)
            {
                taskMethodic.ReagentsState = ReagentsState.InsufficientReagents;
                return;
            }

            var reagents = taskMethodic.DeviceTaskMethodic.Methodic.Reagents.ToList();
            if (reagents.Count > 0)
            {
                // Методика - недостаточно наборов
                if (GetNotPlacedReagents(taskMethodic, reagents, E_ReagentType.ReagentKit, E_ReagentConstraint.RequireAll).Count() > 0)
                {
                    taskMethodic.ReagentsState = ReagentsState.InsufficientReagentsKits;
                    return;
                }
                // Методика - недостаточно контрольных кровей
                if (GetNotPlacedReagents(taskMethodic, reagents, E_ReagentType.ControlBlood, E_ReagentConstraint.RequireAll).Count() > 0)
                {
                    taskMethodic.ReagentsState = ReagentsState.InsufficientReagentsControlBlood;
                    return;
                }
                // Методика группы 20 - пробы с биоматериалом 1 или 2 недопустимы
                if (taskMethodic.DeviceTaskMethodic.Methodic.IdGroup == 20)
                {
                    // Only positions carrying a sample are checked, and the first match ends the
                    // method.
                    var samplePositions = MethodicsPositions
                        .Where(o => o.Task == taskMethodic && o.DeviceTaskMethodicPosition.IdSample.HasValue)
                        .Select(o => o.DeviceTaskMethodicPosition);
                    foreach (var samplePosition in samplePositions)
                    {
                        if (samplePosition.Sample.IdBiomaterial == 1 || samplePosition.Sample.IdBiomaterial == 2)
                        {
                            taskMethodic.ReagentsState = ReagentsState.InvalidBiomaterial;
                            return;
                        }
                    }
                }
                // Методика - отсутствует положительный или отрицательный контроль
                if (GetNotPlacedReagents(taskMethodic, reagents, E_ReagentType.ReagentKit, E_ReagentConstraint.RequireOneRequired).Count() > 0)
                {
                    taskMethodic.ReagentsState = ReagentsState.SingleReagentsKits;
                    return;
                }
                // Методика – для образцов крови отсутствует (+) контроль регистрации
                if (GetNotPlacedReagents(taskMethodic, reagents, E_ReagentType.ControlBlood, E_ReagentConstraint.RequireOne).Count() > 0)
                {
                    taskMethodic.ReagentsState = ReagentsState.AbsenceRegistrationControl;
                    return;
                }

                var positions =
                    MethodicsPositions.Where(o => o.Task == taskMethodic && o.DeviceTaskMethodicPosition.IdSample.HasValue);
                
                // Reagents placed with no sample position give ReagentsNotUsed; at least one
                // sample position gives ReadyForStart.
                taskMethodic.ReagentsState = positions.Count() == 0
                                                 ? ReagentsState.ReagentsNotUsed
                                                 : ReagentsState.ReadyForStart;
            }
        }

        /// <summary>
        /// Returns the methodic's reagents with the given constraint, and the given type if one is
        /// passed, that no position of this task methodic holds through its reagent repeat. Callers
        /// only test whether anything is left.
        /// </summary>
        private IEnumerable<Reagent> GetNotPlacedReagents(TaskMethodic taskMethodic, IEnumerable<Reagent> reagents,
            E_ReagentType? type, E_ReagentConstraint status)
        {
            IEnumerable<Reagent> all;
            IEnumerable<Reagent> placed;

            if (type.HasValue)
            {
                all = reagents.Where(o => o.RequireConstraint == (int)status && o.Type == (int)(type.Value));
                placed = MethodicsPositions.Where(o => o.Task == taskMethodic && o.DeviceTaskMethodicPosition.ReagentRepeat != null && 
                    o.DeviceTaskMethodicPosition.ReagentRepeat.Reagent.Type == (int)(type.Value) &&
                    o.DeviceTaskMethodicPosition.ReagentRepeat.Reagent.RequireConstraint == (int)status).Select(o => o.DeviceTaskMethodicPosition.ReagentRepeat.Reagent);
            }
            else
            {
                // With no type, reagents of every type are compared.
                all = reagents.Where(o => o.RequireConstraint == (int)status);
                placed = MethodicsPositions.Where(o => o.Task == taskMethodic && o.DeviceTaskMethodicPosition.ReagentRepeat != null && 
                    o.DeviceTaskMethodicPosition.ReagentRepeat.Reagent != null && o.DeviceTaskMethodicPosition.ReagentRepeat.Reagent.RequireConstraint == (int)status).Select(o => o.DeviceTaskMethodicPosition.ReagentRepeat.Reagent);
            }

            return all.Except(placed);
        }

        /// <summary>
        /// Gives a methodic colors from colorList only while it holds no positions, so a methodic
        /// keeps its colors once it is placed. The entry's key is the background, and its value
        /// supplies the foreground, reagents background and samples background in that order.
        /// </summary>
        protected void SelectColorsIfNeeded(TaskMethodic methodic)
        {
            if (
                MethodicsPositions.Where(o => o.Task == methodic).Count() == 0)
            {
                var colors = colorList.GetNextBackground();
                methodic.Background = colors.Key;
                methodic.Foreground = colors.Value.First;
                methodic.ReagentsBackground = colors.Value.Second;
                methodic.SamplesBackground = colors.Value.Third;
            }
        }
    }
}
