/*
 * Saves a task-registration workspace and places samples and reagents on its position grid. Save
 * numbers the positions in order and compares the grid with the stored methodic positions. It then
 * saves the task, its methodics, reagent repeats, positions and sample orders. Methodics left with
 * no positions are deleted, and the saved event is raised on the UI dispatcher. Placement walks
 * the cells in MethodicsPositions by position number, wrapping at the unit capacity.
 * CheckFreePositionsAndGetFirst first checks that there is room for every item times its reaction
 * mixes, and the cells are then filled in place or through CapturePositions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ControlLibrary.Popups.EditBoxes;
using ControlLibrary.Popups.MessageBox;
using DataAccess.Entities;
using DataAccess.Providers;
using DeviceDriverLib;
using DeviceHighDriverLib.CommonControls;
using DeviceHighDriverLib.Helpers;
using DeviceHighDriverLib.Properties;
using MethodicDescriptionLib;
using SubSonic.DataProviders;
using SubSonic.Query;
using Utilities.MVVM;

namespace DeviceHighDriverLib.TaskRegistration
{
	public partial class TaskRegistrationBase<T> : MultiViewWorkspace<T>, ITaskRegistration where T : FrameworkElement, new()
	{
		#region PositionSelectingCommands

		/// <summary>
		/// Removes every grid cell of the given task methodic by loading them into
		/// SelectedPositions and reusing RemoveSelected. The selection is emptied before and after,
		/// so the user's own selection is neither included nor left behind.
		/// </summary>
		protected void ClearPositions(TaskMethodic taskMethodic)
		{
			SelectedPositions.Clear();
			foreach (Position o in MethodicsPositions.Where(o => o.Task == taskMethodic))
				SelectedPositions.Add(o);
			RemoveSelected();
			SelectedPositions.Clear();
		}

		#endregion

		/// <summary>
		/// Flattens the inner positions of all cells and numbers them 1..n by ascending
		/// PositionNum. For example, PositionNums 5, 2 and 9 get orders 2, 1 and 3. Save calls this
		/// first so the orders are stored with the positions.
		/// </summary>
		protected virtual void orderPositions()
		{
			DeviceTaskMethodicPosition[] methodicPositions =
				MethodicsPositions.SelectMany(o => o.Positions).OrderBy(o => o.PositionNum).ToArray();
			for (int i = 0; i < methodicPositions.Length; i++)
				methodicPositions[i].PositionOrder = i + 1;
		}

		private void Save()
		{
			orderPositions();
			//Deleted methodic of task. We should delete all samples for this wiped methodics
			IEnumerable<DeviceTaskMethodic> markEmptyMethodics = null;
			// Holds the sample ids of each emptied methodic, collected before the positions are
			// deleted further down.
			var methodicSampleIds = new Dictionary<long, List<long?>>();
			bool isCalculationRequired = false;

			if (!Task.IsNew())
			{
				// Methodics that still own at least one occupied cell on the grid.
				IEnumerable<DeviceTaskMethodic> nonEmptyMetodics =
					MethodicsPositions.Where(o => o.Task != null).Select(o => o.Task.DeviceTaskMethodic).Distinct();

				// Except is deferred, so this set is recomputed from MethodicsPositions each time
				// it is enumerated below.
				markEmptyMethodics = Task.DeviceTaskMethodics.ToList().Except(nonEmptyMetodics);
				foreach (DeviceTaskMethodic methodic in nonEmptyMetodics)
				{
					var savedPositions = methodic.DeviceTaskMethodicPositions.ToArray();

					var currentPositions = new List<DeviceTaskMethodicPosition>();
					foreach (Position position in MethodicsPositions.Where(o => o.Task != null && o.Task.DeviceTaskMethodic == methodic))
					{
						currentPositions.AddRange(position.Positions);
					}

					// Stored rows that no longer appear in any grid cell of this methodic.
					var removedPositions = savedPositions.Except(currentPositions);
					var savedPositionNumbers = savedPositions.Select(o => o.PositionNum).OrderBy(o => o).ToArray();

					// Compares sorted position numbers. Any difference, for example stored {1,2}
					// against current {1,3}, drops the user processing settings and flags the
					// processed results for recalculation.
					if (!currentPositions.Select(o => o.PositionNum).OrderBy(o => o).ToArray().SequenceEqual(savedPositionNumbers))
					{
						//Position was changed
						methodic.IsUseUserProcessingSettings = false;
						methodic.IsNeedToRecalculateProcessedResults = true;
					}

					//Just set samples with this id to the new
					IEnumerable<long?> samplesToSetAsNew =
						savedPositions.Select(o => o.IdSample).ToArray().Except(currentPositions.Select(o => o.IdSample));

					foreach (var position in removedPositions)
						position.Delete();

					SetOrdersNew(samplesToSetAsNew, methodic.IdMethodic, methodic.Id);
				}

				// Ids are copied into lists now because these methodics' positions are removed
				// later in Save.
				foreach (DeviceTaskMethodic methodic in markEmptyMethodics)
					methodicSampleIds.Add(methodic.Id, methodic.DeviceTaskMethodicPositions.Select(o => o.IdSample).ToList());
			}
			else
				isCalculationRequired = true;
			
			//Selected unit
		    var rotorIndex = -1;
			// Looks up the index of the unit whose Name matches SelectedUnit. It stays -1 when
			// nothing matches.
			for (int i = 0; i < DeviceModel.Units.Length; i++)
			    if (DeviceModel.Units[i].Name == SelectedUnit.Name)
			    {
			        rotorIndex = i;
			        break;
			    }

		    Task.RotorIndex = rotorIndex;

			Task.IdCompatibility = SelectedGroup.Id;
			// The task is saved before its children so that Task.Id exists for IdTask below.
			Task.Save();

			foreach (Position methodicsPosition in MethodicsPositions.Where(o => o.Task != null))
			{
				// Writes the methodic only when it is new or changed. It takes the task id and the
				// cell's color as a string.
				if (methodicsPosition.Task.DeviceTaskMethodic.IsNew() || methodicsPosition.Task.DeviceTaskMethodic.IsDirty())
				{
					methodicsPosition.Task.DeviceTaskMethodic.IdTask = Task.Id;
                    methodicsPosition.Task.DeviceTaskMethodic.Color = methodicsPosition.Task.Background.ToString();
                    Methodic methodic = methodicsPosition.Task.DeviceTaskMethodic.Methodic;
                    // The methodic's last used serie is updated only when it differs from this
                    // task methodic's serie.
                    if (methodic.IdLastUsedSerie != methodicsPosition.Task.DeviceTaskMethodic.IdSerie)
                    //if not used, change last used serie
                    {
                        methodic.LastUsedSerie = methodicsPosition.Task.DeviceTaskMethodic.Serie;
                        methodic.Save();
                    }
                    if (methodicsPosition.Task.DeviceTaskMethodic.IsNew() || methodicsPosition.Task.DeviceTaskMethodic.IsDirty())
    					methodicsPosition.Task.DeviceTaskMethodic.Save();
				}
				// The reagent repeat is saved before the positions so its Id can be copied into
				// IdReagentRepeat.
				if (methodicsPosition.ReagentRepeat != null)
					methodicsPosition.ReagentRepeat.Save();
				foreach (DeviceTaskMethodicPosition position in methodicsPosition.Positions)
				{
					// Positions take the methodic's Id, which is assigned by the methodic save
					// above.
					position.IdTaskMethodic = methodicsPosition.Task.DeviceTaskMethodic.Id;
                    position.Color = methodicsPosition.Background.ToString();//if not changed - it can be reagents background
					if (methodicsPosition.ReagentRepeat != null)
						position.IdReagentRepeat = methodicsPosition.ReagentRepeat.Id;
                    if (position.IsNew() || position.IsDirty())
                        position.Save();
				}

				// Links the matching sample order (same sample and methodic) to this task
				// methodic. A waiting order moves to ConfigOrdered only while the task status is
				// New.
				if (methodicsPosition.DeviceTaskMethodicPosition.IdSample != null)
				{
					var sampleOrder =
						SampleOrder.SingleOrDefault(
							o => o.IdSample == methodicsPosition.DeviceTaskMethodicPosition.IdSample && o.IdMethodic == methodicsPosition.Task.DeviceTaskMethodic.IdMethodic);
					if (sampleOrder != null)
					{
						if ((SampleOrder.OrderStatus)sampleOrder.Status == SampleOrder.OrderStatus.Wait && Task.Status == (int)DeviceTask.Statuses.New)
							sampleOrder.Status = (int)SampleOrder.OrderStatus.ConfigOrdered;
						sampleOrder.IdTaskMethodic = methodicsPosition.Task.DeviceTaskMethodic.Id;
                        if (sampleOrder.IsNew() || sampleOrder.IsDirty())
    						sampleOrder.Save();
					}
				}
			}

			if (markEmptyMethodics != null)
			{
				// For each emptied methodic, in this order: sample orders go back to Wait, file
				// results are deleted, then its position and calibration rows are deleted by
				// IdTaskMethodic. Finally its results and the methodic row itself are deleted.
				foreach (DeviceTaskMethodic markEmptyMethodic in markEmptyMethodics)
				{
					SetOrdersNew(methodicSampleIds[markEmptyMethodic.Id], markEmptyMethodic.IdMethodic, markEmptyMethodic.Id);
					DeviceTaskManager.DeleteDeviceTaskMethodicFileResults(markEmptyMethodic);
					// The id is copied into a local so the delete query's expression captures a
					// plain value.
					long id = markEmptyMethodic.Id;
					IDataProvider provider = new ROTOR_DB_dboDB().Provider;
					new Delete<DeviceTaskMethodicPosition>(provider).Where<DeviceTaskMethodicPosition>(o => o.IdTaskMethodic == id).Execute();
					new Delete<CalibrationTaskMethodic>(provider).Where<CalibrationTaskMethodic>(o => o.IdTaskMethodic == id).Execute();

					//Deletion of results if it's taskMethodic was deleted
					DataBaseHelper.DeleteResults(markEmptyMethodic);
					markEmptyMethodic.Delete();
				}
			}

			createdSamples.Clear();

			// Only a newly created task marks its source data dirty.
			if (isCalculationRequired)
				DeviceTaskManager.SetSourceDataDirty(Task);

			// Invoke runs RaiseTaskSaved synchronously on the UI thread at Normal priority.
			Application.Current.Dispatcher.Invoke(new Action<DeviceTask>(DeviceTaskManager.RaiseTaskSaved), DispatcherPriority.Normal, Task);
		}

		/// <summary>
		/// For each non-null sample id, finds the order matching methodic, sample and task
		/// methodic. It resets that order to Wait and detaches it from the task methodic. Null ids
		/// and ids with no matching order are skipped.
		/// </summary>
		private static void SetOrdersNew(IEnumerable<long?> sampleIds, long idMethodic, long idTaskMethodic)
		{
			foreach (long? id in sampleIds)
			{
				if (id != null)
				{
					long idSample = id.Value;
					var sampleOrder =
						SampleOrder.SingleOrDefault(o => o.IdMethodic == idMethodic && o.IdSample == idSample && o.IdTaskMethodic == idTaskMethodic);
					if (sampleOrder != null)
					{
						sampleOrder.Status = (int)SampleOrder.OrderStatus.Wait;
						sampleOrder.IdTaskMethodic = null;
						sampleOrder.Save();
					}
				}
			}
		}

		/// <summary>
		/// Saving is refused in the Prepare step, while position selection is disabled, or when any
		/// grid cell reports an error.
		/// </summary>
		private bool CanSave()
		{
			if (Step == Steps.Prepare)
				return false;
			if (CanSelectPositions == false)
				return false;
			//Check for errors on grid
			return MethodicsPositions.All(methodicsPosition => methodicsPosition.IsError == false);
		}

		private void PrevStep()
		{
			// Step is stepped by its underlying enum value.
			Step = Step - 1;
		}

		private void NextStep()
		{
			Step = Step + 1;
		}

        /// <summary>
        /// The Task object itself is unchanged, so the property change is raised explicitly to
        /// refresh bindings.
        /// </summary>
        private void EditComment()
		{
			Task.Comment = EditBoxBase<EditBoxView>.ShowWithTitle(TaskRegistrationBaseRes.EditCommentsText, EditBoxMode.Text, Task.Comment);
			OnPropertyChanged(o => o.Task);
		}

		private void EditName()
		{
			Task.Name = EditBoxBase<EditBoxView>.ShowWithTitle(TaskRegistrationBaseRes.TaskNameText, EditBoxMode.Line, Task.Name);
			OnPropertyChanged(o => o.Task);
		}

		/// <summary>
		/// An empty email is prefilled from the last values in settings. Those prefilled values
		/// stay on Task even if the dialog returns null. A confirmed entry is written both to the
		/// task and to settings.
		/// </summary>
		private void EditEmail()
		{
            if (string.IsNullOrEmpty(Task.Email))
            {
                Task.Email = Settings.Default.LastDeviceTaskEmail;
                Task.ArchivePassword = Settings.Default.LastDeviceTaskArchivePassword;
            }

			var info = DeviceTaskEmailExportDialog.vmDeviceTaskEmailExport.Show(Task.Email, Task.ArchivePassword);
			if (info != null)
			{
				Task.Email = info.Email;
				Task.ArchivePassword = info.Password;
                Settings.Default.LastDeviceTaskEmail = info.Email;
				Settings.Default.LastDeviceTaskArchivePassword = info.Password;
				Settings.Default.Save();
			}
		}
		
		#region Place samples

		/// <summary>
		/// Returns false, changing nothing, when there is no selected methodic, no selected
		/// samples, no reaction mixes, or no run of free cells large enough.
		/// </summary>
		protected virtual bool PlaceSamples()
		{
			if (SelectedTaskMethodic == null)
				return false;
			if (SelectedSamples.Count == 0)
				return false;

			int reactionMixCount = SelectedTaskMethodic.DeviceTaskMethodic.Methodic.ReactionMixes.Count();

			if (reactionMixCount == 0)
				return false;

			//Get first position in unit
			Position model = CheckFreePositionsAndGetFirst(SelectedSamples.Count, reactionMixCount);
			if (model == null)
				return false;

			SelectColorsIfNeeded(SelectedTaskMethodic);

			// Taken before SelectedSamples is cleared; used afterwards to focus the cell of the
			// last sample.
			Sample sampleToSelect = SelectedSamples.Last();

			foreach (Sample sample in SelectedSamples)
			{
				int targetCount = reactionMixCount;
				// Skips cells owned by another methodic or already holding an item.
				while (IsPositionFilled(model))
				{
					model = CalculateNextPosition(model, true);
				}

				// An empty cell already reserved for this methodic is reused as a single cell
				// rather than capturing a new run.
				if (model.Task == SelectedTaskMethodic)
				{
					//find it and set it to sample
					foreach (DeviceTaskMethodicPosition t in model.Positions)
					{
						t.Sample = sample;
					}
					// Remembers the identifier, which the rename check and its cancel read.
					model.SetSample(sample);

					// The sample color replaces the background only if the cell still shows the
					// plain methodic color.
					if (model.Background.ToString() == SelectedTaskMethodic.Background.ToString())
						model.Background = SelectedTaskMethodic.SamplesBackground;
					model.NotifyPositionChanged();
				}
				else
				{
					Position firstPosition = model;
					var positions = new List<Position>();

					// Collects one cell per reaction mix. For example, 3 mixes starting at cell 5
					// give cells 5, 6 and 7. The last step passes the run's first cell as the base
					// for the next move.
					while (targetCount-- > 0)
					{
						positions.Add(model);
						if (targetCount > 0)
						{
							model = CalculateNextPosition(model);
						}
						else
						{
							//On last iteration we should get back to firPosition to capture calibration positions
							model = CalculateNextPosition(model, firstPosition, true);
						}
					}

					CapturePositions(positions, SelectedTaskMethodic, sample, null, false);
				}

				(MethodicSamples.ItemsProvider as MethodicSamplesProvider).MinusItems.Add(sample.Id);
			}
			SelectedSamples.Clear();
			MethodicSamples.Refresh();

			UpdateMethodicReagentsStatus(SelectedTaskMethodic);

			//focus to last captured variant
			Position lastPosition =
				MethodicsPositions.FirstOrDefault(
					o => o.DeviceTaskMethodicPosition.IdSample == sampleToSelect.Id && o.Task.DeviceTaskMethodic.IdMethodic == SelectedTaskMethodic.DeviceTaskMethodic.IdMethodic);
			if (lastPosition != null)
			{
				// Setting -1 first forces a change notification even if the index is unchanged.
				SelectedPositionIndex = -1;
				SelectedPositionIndex = MethodicsPositions.IndexOf(lastPosition);
			}
			return true;
		}

		protected bool IsPositionFilled(Position position)
		{
			bool filled = false;
			// A cell counts as free when it has no task, or when it belongs to the selected
			// methodic and is empty.
			if (position.Task != null)
			{
				if (position.Task != SelectedTaskMethodic || !position.IsEmpty)
					//Position contains samples from other taskMethodic or already filed for selected metodiccolors
					filled = true;
			}
			return filled;
		}

		/// <summary>
		///  Used to extend requirements in inherited classes
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		protected virtual bool IsValidPosition(Position position)
		{
			return true;
		}

		/// <summary>
		/// Starts at the first selected cell if it passes IsValidPosition, otherwise at
		/// GetFirstPosition. It then walks forward counting free cells into groups of mixCount. A
		/// reserved cell contributes its methodic's mix count. A filled cell met mid-group, or a
		/// non-increasing number mid-group, aborts the search. Only an exact total of itemsCount ×
		/// mixCount returns the first free cell. For example, 2 samples with 2 mixes on free cells
		/// 1 to 4 count 1, 2 (match 2), then 1, 2 (match 4), and cell 1 is returned.
		/// </summary>
		protected virtual Position CheckFreePositionsAndGetFirst(int itemsCount, int mixCount)
		{
			int targetCount = itemsCount * mixCount;
			Position firstPosition = null;
			if (SelectedPositions.Count > 0)
				firstPosition = SelectedPositions[0];
			Position first = GetFirstPosition();
			if (firstPosition == null || !IsValidPosition(firstPosition))
				firstPosition = first;
			else
				first = firstPosition;

			Position start = first;
			Position returnValue = null;

			int matchCount = 0;

			Position testPos = null;
			int testedCount = 0;

			int prevNumber = 0;

			while (matchCount < targetCount)
			{
				if (IsPositionFilled(first))
				{
					if (testedCount > 0)
					{
						matchCount = 0;
						break;
					}
				}
				else
				{
					if (returnValue == null)
						returnValue = first;
					int currentNumber = first.DeviceTaskMethodicPosition.PositionNum;
					// The order check is skipped for the first cell and passes while numbers
					// increase under ComparePositionNumbers.
					bool ignoreCheck = prevNumber == 0 || ComparePositionNumbers(prevNumber, currentNumber);
					prevNumber = currentNumber;
					if (first.Task == null)
						testedCount++;
					else
						testedCount += first.Task.DeviceTaskMethodic.ReactionMixes.Count;

					if (testedCount >= mixCount)
					{
						matchCount += testedCount;
						testedCount = 0;
					}

					// A break in numbering is tolerated only at the start of a group, where
					// testedCount is 1.
					if (!ignoreCheck && testedCount != 1)
					{
						matchCount = 0;
						break;
					}
				}

				// Inside a group the walk moves plainly. At a group boundary the group start is
				// passed as the base and then becomes the new start.
				if (testedCount > 0)
					first = CalculateNextPosition(first);
				else
				{
					first = CalculateNextPosition(first, start, true);
					start = first;
				}

				// testPos records the first cell reached. Coming back to its number means a full
				// lap, so the search stops.
				if (testPos == null)
					testPos = first;
					//check if we come to start again and exit in case of true
				else if (testPos.DeviceTaskMethodicPosition.PositionNum == first.DeviceTaskMethodicPosition.PositionNum)
					break;

				if (first == firstPosition)
					break;
			}

			if (matchCount == targetCount)
				return returnValue;
			return null;
		}

		protected Position CalculateNextPosition(Position position)
		{
			return CalculateNextPosition(position, null, false);
		}

		protected Position CalculateNextPosition(Position position, bool useCursorDirection)
		{
			return CalculateNextPosition(position, null, useCursorDirection);
		}

		/// <summary>
		/// Moves the number up by one, wrapping from selectedUnit.Capacity to 1, and skips numbers
		/// with no cell. With capacity 10, cell 10 is followed by cell 1. Here the base position
		/// and cursor flag do not affect the result.
		/// </summary>
		protected virtual Position CalculateNextPosition(Position position, Position basePosition, bool useCursorDirection)
		{
			int posNum = position.DeviceTaskMethodicPosition.PositionNum;
			Position nextPosition;
			do
			{
				if (posNum == selectedUnit.Capacity)
					posNum = 1;
				else
					posNum++;
				nextPosition = MethodicsPositions.FirstOrDefault(o => o.DeviceTaskMethodicPosition.PositionNum == posNum);
			} while (nextPosition == null);
			return nextPosition;
		}

		/// <summary>
		/// Defines the order of cell numbers for the run check in CheckFreePositionsAndGetFirst.
		/// </summary>
		protected virtual bool ComparePositionNumbers(int smaller, int bigger)
		{
			return smaller < bigger;
		}

		#endregion

		#region Place reagents
		/// <summary>
		/// Works like PlaceSamples for SelectedReagents, taken in ReagentsOrder order. It shows a
		/// warning when no run is large enough, and does not clear the selection.
		/// </summary>
		protected virtual void PlaceReagents()
		{
			if (SelectedTaskMethodic == null)
				return;

			if (SelectedReagents.Count == 0)
				return;

			int reactionMixCount = SelectedTaskMethodic.DeviceTaskMethodic.Methodic.ReactionMixes.Count();

			if (reactionMixCount == 0)
				return;

			var reagents = SelectedReagents.OrderBy(o => o.ReagentsOrder).ToList();
			//Get first position in unit
			Position model = CheckFreePositionsAndGetFirst(SelectedReagents.Count, reactionMixCount);
			if (model == null)
			{
				MessageDialog.ShowWarning(TaskRegistrationBaseRes.CannotPlaceReagentsMessage);
				return;
			}
			SelectColorsIfNeeded(SelectedTaskMethodic);
			Position lastPosition = null;
			foreach (Reagent reagent in reagents)
			{
				int targetCount = reactionMixCount;
				while (IsPositionFilled(model))
					model = CalculateNextPosition(model, true);

				if (model.Task == SelectedTaskMethodic)
				{
					// A reserved cell of this methodic gets a new ReagentRepeat, shared with each
					// inner position, and the reagent background.
					model.ReagentRepeat = new ReagentRepeat { Reagent = reagent };
					foreach (DeviceTaskMethodicPosition position in model.Positions)
					{
						position.ReagentRepeat = model.ReagentRepeat;
					}
					model.Background = SelectedTaskMethodic.ReagentsBackground;
					model.NotifyPositionChanged();
					if (reagent == reagents.Last())
						lastPosition = model;
					continue;
				}
				Position firstPosition = model;
				var positions = new List<Position>();

				while (targetCount-- > 0)
				{
					positions.Add(model);
					if (targetCount > 0)
						model = CalculateNextPosition(model);
					else
						model = CalculateNextPosition(firstPosition, true);
				}

				var reagentRepeat = new ReagentRepeat { Reagent = reagent };
				// CapturePositions returns the cell that is later focused for the last reagent.
				Position markModel = CapturePositions(positions, SelectedTaskMethodic, null, reagentRepeat, false);

				if (reagent == reagents.Last())
					lastPosition = markModel;
			}

			UpdateMethodicReagentsStatus(SelectedTaskMethodic);
			if (lastPosition != null)
			{
				SelectedPositionIndex = -1;
				SelectedPositionIndex = MethodicsPositions.IndexOf(lastPosition);
			}
		}

		private bool CanPlaceRequiredReagents()
		{
			// Without a calibration task methodic, reagents with Type 1 and RequireConstraint 1
			// also count alongside those with RequireConstraint 0.
			if (MethodicReagents == null || SelectedTaskMethodic == null)
				return false;

			if (SelectedTaskMethodic.DeviceTaskMethodic.GetCalibrationTaskMethodic() == null)
				return MethodicReagents.Any(o => o.RequireConstraint == 0 || (o.Type == 1 && o.RequireConstraint == 1));
			return MethodicReagents.Any(o => o.RequireConstraint == 0);
		}

		private void PlaceRequiredReagents()
		{
			if (SelectedTaskMethodic == null)
				return;

			// Replaces the reagent selection with the required reagents not yet placed. It adds
			// the unplaced Reference reagents with the Concentration constraint when the serie has
			// no calibration on this device, then runs PlaceReagents.
			var reagentsToPlace =
				GetNotPlacedReagents(SelectedTaskMethodic, MethodicReagents, null, E_ReagentConstraint.Required).ToList();

			//If does not contain calibration - need to use also reference
			if (DeviceTaskMethodic.GetCalibrationTaskMethodic(SelectedTaskMethodic.DeviceTaskMethodic.IdSerie, Task.IdDevice) == null)
			{
				//Concentrantion constraint
				reagentsToPlace.AddRange(
					GetNotPlacedReagents(SelectedTaskMethodic, MethodicReagents, E_ReagentType.Reference,
					                     E_ReagentConstraint.Concentration));
			}

			SelectedReagents.Clear();
			foreach (Reagent selectedReagent in reagentsToPlace)
				SelectedReagents.Add(selectedReagent);
			PlaceReagents();
		}
		#endregion

		#region Delete samples

		private void DeleteSamplesInPositions()
		{
			// Samples are deleted only after the user confirms the warning dialog.
			if (MessageDialog.AskQuestion(TaskRegistrationBaseRes.ConfirmDeleteSampleMessage, 
                TaskRegistrationBaseRes.WarningWord))
				DeleteSamplesInSelectedPositions();
		}

		#endregion
		
	}
}
