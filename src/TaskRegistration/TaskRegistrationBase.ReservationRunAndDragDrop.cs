/*
 * Places methodics onto the rack positions of a task and rearranges positions by drag and drop. It
 * works on the shared MethodicsPositions list, the sample provider's exclusion set and the
 * methodic colour pool. Reservation finds runs of consecutive position numbers among the selected
 * positions, clears and splits whatever sat there, then merges each run into one head position
 * holding one reaction mix per cell. Drag and drop runs doDrop twice: first with a recording
 * callback so canDoDrop can judge whether every occupied target group would move whole, then with
 * moveIt, which swaps numbers and list slots. Running and exporting save the task before handing
 * it to the device model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

using DataAccess;
using DataAccess.Entities;
using Utilities.MVVM;
using CommonLib;
using DataAccess.Enums;
using DataAccess.Providers;
using CalculationLib;
using MethodicDescriptionLib;
using Utilities.DataVirtualization;

using DeviceDriverLib;


namespace DeviceHighDriverLib.TaskRegistration
{
    public partial class TaskRegistrationBase<T> : MultiViewWorkspace<T>, ITaskRegistration, ITaskRegistrationBase where T : FrameworkElement, new()
    {
        #region Events

        /// <summary>
        /// Counts the positions still bound to the methodic; at zero its background goes back to
        /// colorList and the methodic returns to default colours. Callers must detach the position
        /// first, as CleanPosition does, or the count never reaches zero.
        /// </summary>
        private void FreeColorsIfNeeded(TaskMethodic methodic)
        {
            // Проверить методики по ряду, если нет то удалить цвета и заново назначить
            int remainingPositionsCount = MethodicsPositions.Where(o => o.Task == methodic).Count();
            if (remainingPositionsCount == 0)
            {
                colorList.FreeBackground(methodic.Background);
                methodic.SetDefaultColors();
            }
        }

        #endregion

        


        #region Protected methods

        /// <summary>
        /// Rebuilds the provider's exclusion set from scratch, which hides samples already placed
        /// for any task whose IdMethodic equals the selected one's. With no selection the set stays
        /// empty. Matching is by IdMethodic, so a different TaskMethodic sharing that methodic also
        /// counts.
        /// </summary>
        protected void FilterPlacedData()
        {
            ((MethodicSamplesProvider)MethodicSamples.ItemsProvider).MinusItems.Clear();
            if (SelectedTaskMethodic != null)
            {
                var minus = from o in MethodicsPositions
                            where o.Task != null &&
                                  o.Task.DeviceTaskMethodic.IdMethodic == SelectedTaskMethodic.DeviceTaskMethodic.IdMethodic &&
                                  o.DeviceTaskMethodicPosition.IdSample.HasValue
                            select o.DeviceTaskMethodicPosition.IdSample;
                ((MethodicSamplesProvider)MethodicSamples.ItemsProvider).MinusItems.AddRange(minus);
            }
        }

        /// <summary>
        /// Fills the selected positions with the selected methodic, one range per run of
        /// consecutive numbers as long as its reaction mix count, one cell per mix.
        /// </summary>
        private void ReservePositions()
        {
            if (SelectedTaskMethodic == null)
            {
                return;
            }

            // Количество доступных ячеек
            int pointsCount = SelectedTaskMethodic.DeviceTaskMethodic.Methodic.ReactionMixes.Count();
            // A count of zero must return here, because GetAvailableRanges would then treat every
            // start as a range without ever advancing its index.
            if (pointsCount == 0)
            {
                return;
            }

            // Sorting by PositionNum is required because GetAvailableRanges reads consecutive
            // numbers in list order. The ToList copy receives the split rows, so SelectedPositions
            // itself is not extended. Int32.MaxValue means no limit on the number of ranges.
            List<List<Position>> ranges = GetAvailableRanges(SelectedPositions.OrderBy(o => o.DeviceTaskMethodicPosition.PositionNum).ToList(), pointsCount, SelectedTaskMethodic, Int32.MaxValue);

            //чтобы обновить статус реагентов ранее работавших методик
            List<TaskMethodic> taskUsedMethodic = new List<TaskMethodic>();
            foreach (List<Position> range in ranges)
            {
                foreach (Position position in range)
                {
                    // Other methodics losing cells are collected so their reagent status can be
                    // recomputed after cleanup; CleanPosition already frees their colours if this
                    // was their last cell.
                    if ((position.Task != null) && (position.Task != SelectedTaskMethodic))
                    {
                        if (!taskUsedMethodic.Contains(position.Task))
                        {
                            taskUsedMethodic.Add(position.Task);
                        }
                    }
                    CleanPosition(position);
                }
            }

            // Refresh lets the sample list show again the samples whose ids CleanPosition removed
            // from the exclusion set.
            MethodicSamples.Refresh();

            //чтобы обновить статус реагентов ранее работавших методик
            foreach (TaskMethodic taskMethodic in taskUsedMethodic)
            {
                UpdateMethodicReagentsStatus(taskMethodic);
            }

            if (ranges.Count != 0)
            {
                // SelectColorsIfNeeded runs only when something will be placed. Each range becomes
                // one merged head; sample and reagent are null and onInit is false, so no
                // background is set by CapturePositions.
                SelectColorsIfNeeded(SelectedTaskMethodic);

                // Обработка найденных диапазонов
                foreach (List<Position> range in ranges)
                {
                    // Сформировать пробирки
                    CapturePositions(range, SelectedTaskMethodic, null, null, false);
                }

                //чтобы обновить статус реагентов текущей методики
                UpdateMethodicReagentsStatus(SelectedTaskMethodic);
            }
        }
        
        // pointsCount = Количество точек новых разведений или количество доливок реактива
        private List<List<Position>> GetAvailableRanges(IList<Position> sourcePositions, int pointsCount, TaskMethodic taskMethodic, int maxRangesCount)
        {
            // Результирующий список
            List<List<Position>> list = new List<List<Position>>();

            // Список всех занятых ячеек
            List<int> busy = new List<int>();
            // busy holds the number of every cell, including cells merged into a head, in list
            // order, so the run search depends on sourcePositions being sorted.
            foreach (Position position in sourcePositions)
            {
                busy.AddRange(position.Positions.OrderBy(o => o.PositionNum).Select(o => o.PositionNum));
            }

            // Список методик на перетирке
            List<TaskMethodic> overwrittenTaskMethodics = new List<TaskMethodic>();

            // Поиск доступных ячеек
            for (int i = 0; i < busy.Count;)
            {
                // Проверить возможность использовать текущую позицию в качестве начального индекса
                int startPosition = busy[i];
                bool hasRange = true;

                // i advances once per matched cell, so a full match moves i past the range and a
                // miss resumes at the first unmatched point. Example with busy 1,2,3,5,6 and
                // pointsCount 2: start 1 matches 1,2 (i=2); start 3 fails at 4 (i=3); start 5
                // matches 5,6. The ranges are 1-2 and 5-6. j=0 always matches, so i always
                // advances.
                for (int j = 0; j < pointsCount; j++)
                {
                    long off = startPosition + j;
                    if (busy.Any(o => o == off))
                    {
                        i++;
                        continue;
                    }
                    else
                    {
                        hasRange = false;
                        break;
                    }
                }

                // Забрать ячейки start..end
                if (hasRange)
                {
                    // Поделить методики, если методика занимает более 1 строки
                    List<Position> range = new List<Position>(sourcePositions.Where(o => o.DeviceTaskMethodicPosition.PositionNum >= startPosition &&
                                                                                         o.DeviceTaskMethodicPosition.PositionNum < startPosition + pointsCount));
                    foreach (Position position in range)
                    {
                        // A head covering several cells is split so each cell becomes its own row
                        // before the range is taken. Another methodic losing cells this way is
                        // remembered for a reagent status update at the end.
                        if (position.Positions.Count > 1)
                        {
                            if (position.Task != null)
                            {
                                if (position.Task != taskMethodic)
                                {
                                    if (!overwrittenTaskMethodics.Contains(position.Task))
                                    {
                                        overwrittenTaskMethodics.Add(position.Task);
                                    }
                                }
                            }

                            List<Position> newPositions = SplitPosition(position);
                            // Split rows are inserted right after their head in sourcePositions as
                            // well, keeping that list in number order.
                            int index = sourcePositions.IndexOf(position);
                            for (int j = 0; j < newPositions.Count; j++)
                            {
                                Position newPosition = newPositions[j];
                                sourcePositions.Insert(index + j + 1, newPosition);
                            }
                        }
                    }

                    // The range is queried again so that rows created by the split are included.
                    range = new List<Position>(sourcePositions.Where(o => o.DeviceTaskMethodicPosition.PositionNum >= startPosition &&
                                                                          o.DeviceTaskMethodicPosition.PositionNum < startPosition + pointsCount));

                    list.Add(range);

                    // Искать до тех пор, пока не найдем range
                    if (list.Count == maxRangesCount)
                    {
                        break;
                    }
                }
            }
            //чтобы обновить статус реагентов ранее работавших методик
            foreach (TaskMethodic overwrittenTaskMethodic in overwrittenTaskMethodics)
            {
                UpdateMethodicReagentsStatus(overwrittenTaskMethodic);
            }
            return list;
        }

        /// <summary>
        /// Turns a merged position into single-cell rows. The head is cleaned and keeps its first
        /// cell; each further cell becomes a new cleaned Position inserted after it in
        /// MethodicsPositions, in the same order. Example: a head holding cells 4,5,6 ends up
        /// holding 4, with new rows for 5 and 6 at startIndex+1 and startIndex+2, returned in that
        /// order. Childs is emptied last.
        /// </summary>
        protected virtual List<Position> SplitPosition(Position startPosition)
        {
            List<Position> newPositions = new List<Position>();

            // Очистить позицию
            CleanPosition(startPosition);

            // Добавить новые строки
            int startIndex = MethodicsPositions.IndexOf(startPosition);
            int i = 0;
            while (startPosition.Positions.Count > 1)
            {
                // Index 1 is always taken and then removed, so the loop shrinks the cell list
                // until only the first cell remains.
                DeviceTaskMethodicPosition deviceTaskMethodicPosition = startPosition.Positions[1];
                Position newPosition = new Position(this, new ObservableCollection<DeviceTaskMethodicPosition> { deviceTaskMethodicPosition });
                CleanPosition(newPosition);

                MethodicsPositions.Insert(startIndex + i + 1, newPosition);

                startPosition.Positions.RemoveAt(1);
                newPositions.Add(newPosition);

                i++;
            }

            // Очистить дочерние элементы
            if (startPosition.Childs.Count > 0)
            {
                startPosition.Childs.Clear();
            }

            return newPositions;
        }

        /// <summary>
        /// Detaches a position from its methodic: its sample id leaves the exclusion set so the
        /// sample is offered again, and sample, reagent repeat, reaction mix and task are cleared.
        /// </summary>
        protected void CleanPosition(Position position)
        {
            if (position.DeviceTaskMethodicPosition.IdSample.HasValue)
            {
                ((IMinusItemsProvider)MethodicSamples.ItemsProvider).MinusItems.Remove(position.DeviceTaskMethodicPosition.IdSample);
            }

            position.DeviceTaskMethodicPosition.Sample = null;
            position.DeviceTaskMethodicPosition.ReagentRepeat = null;
            position.DeviceTaskMethodicPosition.ReactionMix = null;

            var oldMethodic = position.Task;
            // Task is cleared before FreeColorsIfNeeded so this position no longer counts toward
            // the methodic's remaining positions.
            position.Task = null;

            if (oldMethodic != null)
            {
                FreeColorsIfNeeded(oldMethodic);
            }

            position.NotifyPositionChanged();
        }



        /// <summary>
        /// Merges a run of positions into its first one. The head gets the methodic, sample,
        /// reagent repeat and mix 0; each later row gets mix i when one exists, is added as a cell
        /// of the head, points to it as ParentPosition and leaves MethodicsPositions. Example: rows
        /// 7,8,9 with three mixes give head 7 holding cells 7,8,9 with mixes 0,1,2. An empty list
        /// returns null.
        /// </summary>
        protected virtual Position CapturePositions(IList<Position> positions, TaskMethodic taskMethodic, Sample sample, ReagentRepeat reagentRepeat, bool onInit)
        {
            if (positions.Count == 0)
            {
                return null;
            }

            // Зарезервированная ячейка
            Position position = positions[0];
            position.Task = taskMethodic;
            position.SetSample(sample);
            position.DeviceTaskMethodicPosition.ReagentRepeat = reagentRepeat;
            position.ReagentRepeat = reagentRepeat;

            if (taskMethodic.ReactionMixes.Length > 0)
            {
                position.DeviceTaskMethodicPosition.ReactionMix = taskMethodic.ReactionMixes[0];
            }

            // The head's background is set only outside initial loading; when both sample and
            // reagent repeat are given, the samples background wins because it is assigned last.
            if (!onInit)
            {
                if (reagentRepeat != null)
                {
                    position.Background = taskMethodic.ReagentsBackground;
                }
                if (sample != null)
                {
                    position.Background = taskMethodic.SamplesBackground;
                }
            }

            if (positions.Count > 1)
            {
                // Забрать ячейки и объединить (каждое разведение в одной ячейке)
                for (int i = 1; i < positions.Count; i++)
                {
                    Position childPosition = positions[i];
                    if (childPosition != null)
                    {
                        childPosition.Task = taskMethodic;
                        // Unlike the head, child rows get the sample written straight onto the
                        // record rather than through SetSample, and their background is set even
                        // when onInit is true.
                        childPosition.DeviceTaskMethodicPosition.Sample = sample;
                        childPosition.DeviceTaskMethodicPosition.ReagentRepeat = reagentRepeat;
                        childPosition.ReagentRepeat = reagentRepeat;
                        if (i < taskMethodic.ReactionMixes.Length)
                        {
                            childPosition.DeviceTaskMethodicPosition.ReactionMix = taskMethodic.ReactionMixes[i];
                        }

                        if (reagentRepeat != null)
                        {
                            childPosition.Background = taskMethodic.ReagentsBackground;
                        }
                        if (sample != null)
                        {
                            childPosition.Background = taskMethodic.SamplesBackground;
                        }

                        childPosition.NotifyPositionChanged();

                        position.Positions.Add(childPosition.DeviceTaskMethodicPosition);
                        childPosition.ParentPosition = position;
                        MethodicsPositions.Remove(childPosition);
                    }
                }

                position.SortPositions();
            }

            position.NotifyPositionChanged();

            return position;
        }
        /// <summary>
        /// Hook for derived classes to veto RunDeviceTask; the base allows every run.
        /// </summary>
        public virtual bool CheckIfCanRunTask()
        {
            return true;
        }
        
        #endregion
        #region Public methods

        /// <summary>
        /// Deferred close delegate; non-null means it is already subscribed to
        /// DeviceModel.CloseTaskEditor, which keeps repeated runs from adding it twice.
        /// </summary>
        private Action closeTaskEditorHandler;

        public void RunDeviceTask()
        {
            if (!CheckIfCanRunTask()) return;
            // Read before Save, so Close receives whether the task was new before this run.
            bool isCreated = Task.IsNew();
            Save();
            // RunTask is always called first; the editor closes at once only when it returns true
            // and the device model asks for closing after start. A failed run also takes the
            // deferred path.
            if (RunTask(Task) && DeviceModel.IsCloseTaskEditorAfterRunStart)
            {
                 Close(isCreated);
            }
            else
            {
                // If the editor is not closed now, closing is deferred until the device model
                // raises CloseTaskEditor. The handler is added once, with the flag of the first
                // run, and Close removes it.
                if (closeTaskEditorHandler == null)
                {
                    closeTaskEditorHandler = () => {Close(isCreated);};
                    DeviceModel.CloseTaskEditor += closeTaskEditorHandler;
                }
            }
            
        }

        public void ExportTaskInDeviceFormat()
        {
            // The task is saved first, so the export follows a save of the current editor state.
            Save();
            DeviceModel.ExportTaskInDeviceFormat(Task);
        }

        /// <summary>
        /// Runs the same doDrop walk used for the real move, but with a recording callback instead
        /// of moveIt, then judges the recorded sources and targets.
        /// </summary>
        public virtual bool CanDoDrop(object dropPlace, IList<object> items)
        {
            return canDoDrop(dropPlace, items, doDrop);
        }

        protected bool canDoDrop(object dropPlace, IEnumerable<object> items, Func<object, IEnumerable<object>, Func<Position, Position, bool>, bool> callback)
        {
            // Cast throws if any item is not a Position; sorting by number makes the walk place
            // items in ascending order.
            Position[] positions = items.Cast<Position>().OrderBy(o => o.DeviceTaskMethodicPosition.PositionNum).ToArray();
            if (positions.Length == 0)
            {
                return false;
            }
            
            if (dropPlace == null)
            {
                return false;
            }

            List<Position> sourceList = new List<Position>();
            Dictionary<Position, int> destinations = new Dictionary<Position, int>();
            // The recording callback moves nothing. It collects each distinct source group (the
            // parent of a child cell, else the row) and counts how many dropped cells land on each
            // non-empty target group. It always returns true, so a false from doDrop means the
            // walk ran past the unit capacity.
            if (!callback(dropPlace, positions, (sourcePosition, destPosition) =>
            {
                try
                {
                    Position source = sourcePosition.ParentPosition ?? sourcePosition;
                    if (!sourceList.Contains(source))
                    {
                        sourceList.Add(source);
                    }

                    if (!destPosition.IsEmpty)
                    {
                        Position dest = destPosition.ParentPosition ?? destPosition;
                        if (destinations.ContainsKey(dest))
                        {
                            destinations[dest]++;
                        }
                        else
                        {
                            destinations.Add(dest, 1);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                return true;
            }))
            {
                return false;
            }

            // Обработка ситуации, когда выбрали элементы из нескольких ячеек (ситуацию обрабатывает AvailableSelect)
            int destinationsCount = destinations.Count;
            bool res = true;
            // A source group that is also a target must be hit exactly as many times as it has
            // cells; it is then taken out of the target set.
            foreach (Position itemPosition in sourceList)
            {
                // Сделать ситуацию, когда нацелились в тот же контейнер обработанной
                if (destinations.ContainsKey(itemPosition))
                {
                    res &= destinations[itemPosition] == itemPosition.Positions.Count;
                    destinations.Remove(itemPosition);
                }
            }
            // Rejects a drop that only lands groups whole onto themselves. Example: dragging
            // single row A onto A gives destinations {A:1}, equal to its one cell, so nothing
            // would change.
            if ((destinationsCount == sourceList.Count && destinations.Count == 0) && res)
            {
                return false;
            }

            // Every other occupied target group must be covered entirely. Example: one cell
            // dropped onto a three-cell group B gives {B:1}, and 1 != 3 refuses the drop; drops
            // onto empty rows record nothing and pass.
            return !destinations.Any(o => o.Key.Positions.Count != o.Value);
        }
        

        /// <summary>
        /// Walks the sources and their children in order, pairing each with the row at the next
        /// position number starting from the drop target, and hands each pair to callback. Example:
        /// two items dropped on 5, the first with two children, go to 5, then 6 and 7, then 8.
        /// Returns false once a number exceeds selectedUnit.Capacity or callback fails; earlier
        /// calls are not undone.
        /// </summary>
        public bool doDrop(object dropPlace, IEnumerable<object> items, Func<Position, Position, bool> callback)
        {
            var positions = items.Cast<Position>().OrderBy(o => o.DeviceTaskMethodicPosition.PositionNum).ToArray();
            Position destPosition = (Position)dropPlace;
            int num = destPosition.DeviceTaskMethodicPosition.PositionNum;
            foreach (Position sourcePosition in positions)
            {
                if (num > selectedUnit.Capacity)
                {
                    // Нет нужного места
                    return false;
                }

                // Выполнить перемещение или замену
                if (!callback(sourcePosition, destPosition))
                {
                    // Не смогли
                    return false;
                }

                // Найдем дочерние элементы
                IList<Position> destChilds = destPosition.Childs;
                foreach (Position sourceChildPosition in sourcePosition.Childs)
                {
                    num++;
                    if (num > selectedUnit.Capacity)
                    {
                        // Нет нужного места
                        return false;
                    }

                    // Выполнить перемещение или замену
                    destPosition = GetPositionByNum(num) ?? GetPositionByNum(destChilds, num) ?? GetPositionByNum(sourcePosition.Childs, num);
                    // When the new target has children, those become the fallback list for the
                    // following lookups.
                    if (destPosition.Childs.Count > 0)
                    {
                        destChilds = destPosition.Childs;
                    }

                    if (!callback(sourceChildPosition, destPosition))
                    {
                        // Не смогли
                        return false;
                    }
                }

                num++;
                // The next target is looked up in MethodicsPositions first, then among the current
                // target's children, then among the source's children. With moveIt as callback,
                // numbers have already been swapped when this lookup runs.
                destPosition = GetPositionByNum(num) ?? GetPositionByNum(destChilds, num) ?? GetPositionByNum(sourcePosition.Childs, num);
            }

            return true;
        }

        /// <summary>
        /// Performs the drop with moveIt, whatever doDrop returns. The finally block makes the
        /// dropped items the selection again even if the move stops early or throws.
        /// </summary>
        public virtual void DoDrop(object dropPlace, IList<object> items)
        {
            try
            {
                doDrop(dropPlace, items, moveIt);
            }
            finally
            {
                SelectedPositions.Clear();
                foreach (Position item in items)
                {
                    SelectedPositions.Add(item);
                }
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Builds a text of every row as its two-digit number and list index; for example, number 5
        /// at index 3 gives "05(i=03);".
        /// </summary>
        protected void dump()
        {
            StringBuilder positionsText = new StringBuilder();
            for (int i = 0; i < MethodicsPositions.Count; i++)
            {
                int positionNum = MethodicsPositions[i].DeviceTaskMethodicPosition.PositionNum;
                positionsText.Append(String.Format("{0:00}(i={1:00});", positionNum, i));
            }
        }
        /// <summary>
        /// Swaps two rows: each takes the other's PositionNum and list slot. Either row may be
        /// absent from MethodicsPositions; then only the present one is re-inserted, next to its
        /// new number, and if both are absent only the numbers change. Always returns true.
        /// </summary>
        private bool moveIt(Position sourcePosition, Position destPosition)
        {
            int sourceNum = sourcePosition.DeviceTaskMethodicPosition.PositionNum;
            int destNum = destPosition.DeviceTaskMethodicPosition.PositionNum;

            dump();

            // Найдем и удалим исходную пробирку
            int sourceIndex = MethodicsPositions.IndexOf(sourcePosition);
            int destIndex = MethodicsPositions.IndexOf(destPosition);
            if (sourceIndex > -1)
            {
                MethodicsPositions.RemoveAt(sourceIndex);
            }

            dump();

            // Удалим конечную пробирку
            if (destIndex > -1)
            {
                // Once the source is removed, a destination that followed it has shifted left by
                // one, hence destIndex - 1.
                MethodicsPositions.RemoveAt(sourceIndex == -1 || destIndex < sourceIndex ? destIndex : destIndex - 1);
            }

            dump();

            // Поменять номера
            sourcePosition.DeviceTaskMethodicPosition.PositionNum = destNum;
            destPosition.DeviceTaskMethodicPosition.PositionNum = sourceNum;

            // Обмен позиций (обоих элементов)
            if(sourceIndex>-1 && destIndex > -1)
            {
                // The insertion order keeps both indices valid. Example: in [A,B,C,D] with source
                // D at 3 and target B at 1, the removals give [A,C]; inserting D at 1 and then B
                // at 3 gives [A,D,C,B].
                if (sourceIndex > destIndex)
                {
                    MethodicsPositions.Insert(destIndex, sourcePosition);
                    MethodicsPositions.Insert(sourceIndex, destPosition);
                }
                else 
                {
                    MethodicsPositions.Insert(sourceIndex, destPosition);
                    MethodicsPositions.Insert(destIndex, sourcePosition);
                }
            }
            else if (destIndex > -1)
            {
                // Only the target was listed. It goes right after the row with the greatest number
                // below its new one, found after the swap and the removals.
                sourceIndex = getNearest(destPosition) + 1;
                MethodicsPositions.Insert(sourceIndex, destPosition);               
            }
            else if (sourceIndex >-1)
            {
                destIndex = getNearest(sourcePosition) + 1;
                MethodicsPositions.Insert(destIndex, sourcePosition);
            }

            return true;
        }

        protected Position GetPositionByNum(int positionNum)
        {
            return GetPositionByNum(MethodicsPositions, positionNum);
        }
        /// <summary>
        /// Returns the first row whose own PositionNum matches, or null.
        /// </summary>
        protected Position GetPositionByNum(IEnumerable<Position> positions, int positionNum)
        {
            return positions.FirstOrDefault(o => o.DeviceTaskMethodicPosition.PositionNum == positionNum);
        }

        protected int getNearest(Position pos)
        {
            return getNearest(pos.DeviceTaskMethodicPosition.PositionNum);
        }

        protected int getNearest(DeviceTaskMethodicPosition methodicPos)
        {
            return getNearest(methodicPos.PositionNum);
        }

        /// <summary>
        /// Returns the list index of the row with the largest PositionNum below the given one, or
        /// -1 when none is lower or that number is 0, so callers inserting at result + 1 put the
        /// row first. Example: numbers 1,2,4 and target 3 give the index of the row numbered 2.
        /// </summary>
        protected int getNearest(int PositionNum)
        {
            var positionNums = MethodicsPositions.Select(o => o.DeviceTaskMethodicPosition.PositionNum);
            int neighborhood = -1;
            var lowerNums =  from num in positionNums where num < PositionNum select num;
            if (lowerNums.Count() > 0)
            {
                neighborhood = lowerNums.Max();
            }
            if (neighborhood > 0)
            {
                return MethodicsPositions.IndexOf(MethodicsPositions.First(o => o.DeviceTaskMethodicPosition.PositionNum == neighborhood));
            }
            return -1;
        }
        /// <summary>
        /// Swaps two list slots and the two rows' PositionNums, so each number stays with its slot.
        /// Example: slots 2 and 5 holding numbers 3 and 6; afterwards slot 2 holds the former
        /// slot-5 row, now numbered 3.
        /// </summary>
        private void exchangePositions(int toIndex, int fromIndex)
        {
            Position tPosition = MethodicsPositions[toIndex];
            Position fPosition = MethodicsPositions[fromIndex];
            MethodicsPositions[toIndex] = fPosition;
            MethodicsPositions[fromIndex] = tPosition;

            int toPositionNum = tPosition.DeviceTaskMethodicPosition.PositionNum;
            int fromPositionNum = fPosition.DeviceTaskMethodicPosition.PositionNum;
            tPosition.DeviceTaskMethodicPosition.PositionNum = fromPositionNum;
            fPosition.DeviceTaskMethodicPosition.PositionNum = toPositionNum;
        }

        /// <summary>
        /// Checks whether the rows from toIndex onward can take the position: one row for a
        /// position without a methodic, otherwise one per reaction mix of its methodic. Example:
        /// three mixes and toIndex 4 need rows 4, 5 and 6 to exist, all without a Task; running off
        /// the list end returns false.
        /// </summary>
        protected bool IsTargetPlaceEmpty(int toIndex, Position position)
        {
            int count = position.Task == null ? 1 : position.Task.DeviceTaskMethodic.ReactionMixes.Count;
            for (int i = 0; i < count; i++)
            {
                if (toIndex >= MethodicsPositions.Count)
                {
                    // Требуется добавление ячеек
                    return false;
                }

                if (MethodicsPositions[toIndex].Task != null)
                {
                    // Место занято
                    return false;
                }

                toIndex++;
            }

            return true;
        }

        protected void FixPositionsNumbers()
        {
        }
        
        #endregion
        
        #region Методы

        /// <summary>
        /// After a successful SaveSample, copies prefix, number and suffix to every row with the
        /// same IdSample that holds a different Sample instance. All those rows are refreshed,
        /// including the source row; rows sharing the same instance are only notified.
        /// </summary>
        public void SaveSampleData(Position position)
        {
            if (position.SaveSample())
            {
                var list = MethodicsPositions.Where(o => o.IdSample == position.IdSample);
                foreach (Position p in list)
                {
                    if (position.DeviceTaskMethodicPosition.Sample != p.DeviceTaskMethodicPosition.Sample)
                    {
                        p.DeviceTaskMethodicPosition.Sample.Prefix = position.DeviceTaskMethodicPosition.Sample.Prefix;
                        p.DeviceTaskMethodicPosition.Sample.Number = position.DeviceTaskMethodicPosition.Sample.Number;
                        p.DeviceTaskMethodicPosition.Sample.Suffix = position.DeviceTaskMethodicPosition.Sample.Suffix;
                    }
                    p.NotifyPositionChanged();
                }
            }
        }
        #endregion
    }






}
