using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Utilities.MVVM;
using DataAccess.Entities;
using DeviceDriverLib;
using System.Windows.Documents;
using Wintellect.PowerCollections;
using CalculationLib;
using System.ComponentModel;
using Utilities.Converters;
using MethodicDescriptionLib;
using System.Text;
using DataAccess.Enums;
using DataAccess;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using DeviceTaskDescriptionLib;
using DeviceHighDriverLib.TaskRegistration;

namespace DeviceHighDriverLib.TaskRegistration
{
	/// <summary>
	/// TaskRegistrationBase view model provides functionality for creation 
	/// and editing of typified plans of applying biological material to 
	/// reaction plate depending on method and devices ability. 
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public partial class TaskRegistrationBase<T> : MultiViewWorkspace<T>, ITaskRegistration where T : FrameworkElement, new()
	{
		#region Позиции

		/// <summary>
		/// Позиция пробирки/ячейки
		/// </summary>
		public partial class Position : INotifyPropertyChanged
		{
			/// <summary>
			/// Дополнительная информация о позиции
			/// </summary>
			public string AdditionalInfo
			{
				get
				{
                    // Sample positions get a repeat-reason suffix, while positions without a
                    // sample show the reagent type or, once a task is assigned, the reserved
                    // marker. A sample position whose order is missing or not a status-2 repeat
                    // falls through to an empty string.
                    if (DeviceTaskMethodicPosition.IdSample.HasValue && Task != null)
                    {
						// Подставляем инфу о типе повтора
						SampleOrder order =
							DataAccess.Entities.SampleOrder.SingleOrDefault(o => o.IdMethodic == Task.DeviceTaskMethodic.IdMethodic
								&& o.IdSample == DeviceTaskMethodicPosition.IdSample);
						if (order != null)
						{
							if (order.Status == 2)
							{
								if (order.Reason != null)
								{
									// Status 2 with a stored Reason is the only case that yields a
									// suffix. The reason is cast to OrderRepeatReason, so the
									// stored value must be a member of that enum. The leading
									// space separates it from the preceding text.
									return " (" + BasicEnumConverter<OrderRepeatReasonEnumConverter, OrderRepeatReason>.Convert((OrderRepeatReason)order.Reason) + ")";
								}
							}
						}
					}
					else
					{
						// A reagent position shows its reagent type even when no task is assigned.
						// A position with neither sample, reagent nor task shows nothing.
						if (DeviceTaskMethodicPosition.ReagentRepeat != null)
						{
							return "(" + Converter.ConvertTo(DeviceTaskMethodicPosition.ReagentRepeat.Reagent.Type, typeof(string)) + ")";
						}
						else if (Task != null)
						{
							return "(" + TaskRegistrationBaseRes.ReservedPositionText + ")";
						}
					}
					return string.Empty;
				}
			}

            public string BiomaterialName
            {
                get
                {
					if (DeviceTaskMethodicPosition.IdSample.HasValue)
					{
						if (Task != null)
						{
							// The leading space lets the name be appended directly after other
							// position text. It is shown only once a task is assigned.
							return " " + DeviceTaskMethodicPosition.Sample.Biomaterial.Name;
						}
					}
					return string.Empty;
                }
            }

			/// <summary>
			/// Task that will be placed in this position
			/// </summary>
			public TaskMethodic Task
			{
				get
				{
					return task;
				}

				set
				{
					if (task != value)
					{
						task = value;

						// Clearing the task also drops any explicit background, so the position
						// falls back to the task colour or to none. An explicit background
						// survives when one task is replaced by another.
						if (value == null)
						{
							Background = null;
						}

						// Assigning a task resets the error flag. Foreground and Background are
						// raised here because both are derived from the task.
						this.IsError = false;
						PropertyChanged(this, new PropertyChangedEventArgs("Task"));
						PropertyChanged(this, new PropertyChangedEventArgs("Foreground"));
						PropertyChanged(this, new PropertyChangedEventArgs("Background"));
					}
				}
			}

			public Brush Foreground
			{
				get
				{
					if (Task != null)
					{
						return Task.Foreground;
					}
					return null;
				}
			}

			public Brush Background
			{
				get
				{
					// An explicit background takes precedence over the task colour. Setting it to
					// null restores the task-derived colour.
					if (background == null)
					{
						if (Task != null)
						{
							return Task.Background;
						}
						return null;
					}
					return background;
				}
				set
				{
					background = value;
					PropertyChanged(this, new PropertyChangedEventArgs("Background"));
				}
			}

			/// <summary>
			/// Пустая позиция
			/// </summary>
			public bool IsEmpty
			{
				get
				{
					// A position counts as empty only when it has neither a sample nor a reagent
					// repeat. An assigned task alone does not make it occupied.
					return !DeviceTaskMethodicPosition.IdSample.HasValue &&
						DeviceTaskMethodicPosition.ReagentRepeat == null;
				}
			}

			/// <summary>
			/// Пустая позиция
			/// </summary>
			/// <param name="taskRegistrationBase"></param>
			public Position(ITaskRegistrationBase taskRegistrationBase)
				: this(taskRegistrationBase, new ObservableCollection<DeviceTaskMethodicPosition>
			                                       	{
			                                       		new DeviceTaskMethodicPosition() // пустая позиция
			                                       	})
			{
			}

			/// <summary>
			/// One static converter instance is shared by every position for reagent-type display
			/// text.
			/// </summary>
			protected static readonly E_ReagentTypeTypeConverter Converter = new E_ReagentTypeTypeConverter();

			/// <summary>
			/// The empty default delegate lets PropertyChanged be raised without a null check even
			/// when no view has subscribed.
			/// </summary>
			public event PropertyChangedEventHandler PropertyChanged = delegate { };

			/// <summary>
			/// Создаёт позицию со всеми данными
			/// </summary>
			/// <param name="taskRegistrationBase">taskRegistrationBase</param>
			/// <param name="positions">позиции</param>
			/// <exception cref="ArgumentException">Если <paramref name="positions"/> = null, 
			/// или содержит 0 элементов</exception> 
			public Position(ITaskRegistrationBase taskRegistrationBase,
				ObservableCollection<DeviceTaskMethodicPosition> positions)
			{
				// At least one DeviceTaskMethodicPosition is required. The single-argument
				// constructor satisfies this by supplying one blank entry.
				if (positions == null 
					|| positions.Count == 0)
				{
					throw new ArgumentException("positions");
				}

				parent = taskRegistrationBase;
				Positions = positions;
				Childs = new List<Position>();
			}

			/// <summary>
			/// Вызывает события, которые уведомят вью
			/// об необходимости обновления данных
			/// </summary>
			public virtual void NotifyPositionChanged()
			{
				// Raises every display-related property so the view re-reads the prefix, number,
				// suffix and info texts after the underlying positions change.
				PropertyChanged(this, new PropertyChangedEventArgs("Prefix"));
				PropertyChanged(this, new PropertyChangedEventArgs("DisplayingPrefix"));
				PropertyChanged(this, new PropertyChangedEventArgs("Number"));
				PropertyChanged(this, new PropertyChangedEventArgs("Suffix"));
				PropertyChanged(this, new PropertyChangedEventArgs("DisplayingSuffix"));
				PropertyChanged(this, new PropertyChangedEventArgs("AdditionalInfo"));
				PropertyChanged(this, new PropertyChangedEventArgs("BiomaterialName"));
			}

			/// <summary>
			/// The id of the position's row.
			/// </summary>
			public long Id
			{
				get { return DeviceTaskMethodicPosition.Id; }
			}

			public long? IdSample
			{
				get { return DeviceTaskMethodicPosition.IdSample; }
			}

			public void NotifyPropertyChanged(string propertyName)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}

			/// <summary>
			/// Сортирует позиции по возрастанию номера позиции
			/// </summary>
			public virtual void SortPositions()
			{
				// The list is materialised before Clear. Sorting is done by refilling the same
				// collection instance, so existing bindings to Positions stay attached. Each Clear
				// and Add raises a collection-changed notification.
				var sortedPositions = Positions.OrderBy(o => o.PositionNum)
					.ToList();

				Positions.Clear();

				foreach (var position in sortedPositions)
				{
					Positions.Add(position);
				}
			}
		}
		#endregion

		#region ReagentMixWrapper
		/// <summary>
		/// Используется для ввода требуемого реагента в ReactionMix в окне выбора реагента
		/// </summary>
		public class ReactionMixWrapper
		{
			/// <summary>
			/// Требуемый реагент для задачи
			/// </summary>
			public ReactionMix ReactionMix { get; set; }

			/// <summary>
			/// Выбран ли этот реагент как необходимый для использования
			/// </summary>
			public bool IsSelected { get; set; }
		}
		#endregion

		/// <summary>
		/// Enumerates all differents types of changed flags.
		/// </summary>
		private enum ChangedDataType
		{
			None,		// No changes
			General,	// General form changes (name, group, dead volume, etc)
			Color		// Group Color
		}
	}
}
