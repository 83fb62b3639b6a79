using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using DataAccess.Entities;

namespace DeviceHighDriverLib.TaskRegistration
{
    /// <summary>
    /// The list logic shared by the task registration views (rotor and plate): keeps the
    /// multi-selection of the sample, reagent and position lists in the view model's
    /// SelectedSamples, SelectedReagents and SelectedPositions, and lets the selected positions be
    /// dragged onto another position through the view model's CanDoDrop/DoDrop. The view model is
    /// the view's DataContext (a <see cref="TaskRegistrationBase{T}"/>); a view sets it up once,
    /// after InitializeComponent, with <see cref="Attach"/>.
    /// </summary>
    /// <typeparam name="TView">The view type of the view model.</typeparam>
    internal sealed class TaskRegistrationListsBehavior<TView> where TView : FrameworkElement, new()
    {
        /// <summary>
        /// Data format of the dragged positions: a <see cref="List{Object}"/> of positions.
        /// </summary>
        private const string PositionsDragFormat = "DeviceHighDriverLib.TaskRegistration.Positions";

        private readonly FrameworkElement view;
        private readonly ListBox positionsList;
        private readonly SelectionSync<Sample> samplesSelection;
        private readonly SelectionSync<Reagent> reagentsSelection;
        private readonly SelectionSync<TaskRegistrationBase<TView>.Position> positionsSelection;

        // Drag state of the position list.
        private Point? dragStartPoint;
        private ListBoxItem pendingSingleSelection;

        private TaskRegistrationListsBehavior(FrameworkElement view, ListBox samplesList, ListBox reagentsList, ListBox positionsList)
        {
            this.view = view;
            this.positionsList = positionsList;

            samplesSelection = new SelectionSync<Sample>(samplesList);
            reagentsSelection = new SelectionSync<Reagent>(reagentsList);
            positionsSelection = new SelectionSync<TaskRegistrationBase<TView>.Position>(positionsList);

            samplesList.SelectionChanged += (sender, e) => samplesSelection.OnSelectionChanged(e);
            reagentsList.SelectionChanged += (sender, e) => reagentsSelection.OnSelectionChanged(e);
            positionsList.SelectionChanged += PositionsList_SelectionChanged;

            positionsList.AllowDrop = true;
            positionsList.PreviewMouseLeftButtonDown += PositionsList_PreviewMouseLeftButtonDown;
            positionsList.PreviewMouseLeftButtonUp += PositionsList_PreviewMouseLeftButtonUp;
            positionsList.PreviewMouseMove += PositionsList_PreviewMouseMove;
            positionsList.DragEnter += PositionsList_DragOver;
            positionsList.DragOver += PositionsList_DragOver;
            positionsList.Drop += PositionsList_Drop;

            view.DataContextChanged += (sender, e) => AttachViewModel();
            AttachViewModel();
        }

        /// <summary>
        /// Sets up the lists of a task registration view. The lists' own event handlers keep the
        /// returned object alive as long as the view.
        /// </summary>
        /// <param name="view">The view, whose DataContext is the view model.</param>
        /// <param name="samplesList">The extended-selection list of MethodicSamples.</param>
        /// <param name="reagentsList">The extended-selection list of MethodicReagents.</param>
        /// <param name="positionsList">The extended-selection list of MethodicsPositions.</param>
        public static TaskRegistrationListsBehavior<TView> Attach(FrameworkElement view, ListBox samplesList, ListBox reagentsList, ListBox positionsList)
        {
            if (view == null) throw new ArgumentNullException("view");
            if (samplesList == null) throw new ArgumentNullException("samplesList");
            if (reagentsList == null) throw new ArgumentNullException("reagentsList");
            if (positionsList == null) throw new ArgumentNullException("positionsList");
            return new TaskRegistrationListsBehavior<TView>(view, samplesList, reagentsList, positionsList);
        }

        private TaskRegistrationBase<TView> ViewModel
        {
            get { return view.DataContext as TaskRegistrationBase<TView>; }
        }

        private void AttachViewModel()
        {
            var vm = ViewModel;
            samplesSelection.Attach(vm != null ? vm.SelectedSamples : null);
            reagentsSelection.Attach(vm != null ? vm.SelectedReagents : null);
            positionsSelection.Attach(vm != null ? vm.SelectedPositions : null);
        }

        #region Selection of samples, reagents and positions

        private void PositionsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            positionsSelection.OnSelectionChanged(e);
            // The view model selects a single position (through SelectedPositionIndex) after
            // placing samples or reagents; show it.
            if (ReferenceEquals(e.OriginalSource, positionsList) && positionsList.SelectedItems.Count == 1)
            {
                positionsList.ScrollIntoView(positionsList.SelectedItem);
            }
        }

        /// <summary>
        /// Keeps a view model collection equal to the selected items of an extended-selection
        /// list box: the list's SelectionChanged adds its AddedItems and removes its RemovedItems.
        /// When the view model changes the collection itself, the list's selection is set to the
        /// collection's items once the view model's work is done (deferred to the dispatcher).
        /// </summary>
        private sealed class SelectionSync<TItem> where TItem : class
        {
            private readonly ListBox list;
            private ObservableCollection<TItem> collection;
            private bool isUpdatingCollection;
            private bool isUpdatingList;
            private bool isResyncPending;

            public SelectionSync(ListBox list)
            {
                this.list = list;
            }

            public void Attach(ObservableCollection<TItem> newCollection)
            {
                if (ReferenceEquals(collection, newCollection))
                {
                    return;
                }
                if (collection != null)
                {
                    collection.CollectionChanged -= Collection_CollectionChanged;
                }
                collection = newCollection;
                if (collection != null)
                {
                    collection.CollectionChanged += Collection_CollectionChanged;
                }
            }

            public void OnSelectionChanged(SelectionChangedEventArgs e)
            {
                // SelectionChanged bubbles; only the list's own changes are taken.
                if (!ReferenceEquals(e.OriginalSource, list) || isUpdatingList || collection == null)
                {
                    return;
                }
                isUpdatingCollection = true;
                try
                {
                    foreach (TItem item in e.RemovedItems.OfType<TItem>())
                    {
                        collection.Remove(item);
                    }
                    foreach (TItem item in e.AddedItems.OfType<TItem>())
                    {
                        if (!collection.Contains(item))
                        {
                            collection.Add(item);
                        }
                    }
                }
                finally
                {
                    isUpdatingCollection = false;
                }
            }

            private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                if (isUpdatingCollection || isResyncPending)
                {
                    return;
                }
                isResyncPending = true;
                list.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(ShowCollectionInList));
            }

            private void ShowCollectionInList()
            {
                isResyncPending = false;
                if (collection == null)
                {
                    return;
                }
                List<TItem> wanted = collection.Count == 0
                    ? new List<TItem>()
                    : collection.Where(item => list.Items.Contains(item)).ToList();
                if (wanted.Count == list.SelectedItems.Count && wanted.All(item => list.SelectedItems.Contains(item)))
                {
                    return;
                }
                isUpdatingList = true;
                try
                {
                    list.SelectedItems.Clear();
                    foreach (TItem item in wanted)
                    {
                        list.SelectedItems.Add(item);
                    }
                }
                finally
                {
                    isUpdatingList = false;
                }
            }
        }

        #endregion

        #region Drag and drop of positions

        private void PositionsList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStartPoint = null;
            pendingSingleSelection = null;

            ListBoxItem container = PositionContainerAt(e.OriginalSource);
            // A press on an unselected item, or with Ctrl/Shift, is left to the list box (it
            // selects as usual). A press on a selected item may start a drag of the selection.
            if (container == null || !container.IsSelected || Keyboard.Modifiers != ModifierKeys.None)
            {
                return;
            }

            dragStartPoint = e.GetPosition(positionsList);
            // The list box would reduce the selection to the pressed item now; that is put off to
            // the button release, so that the whole selection can be dragged.
            pendingSingleSelection = container;
            container.Focus();
            e.Handled = true;
        }

        private void PositionsList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem container = pendingSingleSelection;
            dragStartPoint = null;
            pendingSingleSelection = null;

            // A click without a drag on an item of a multiple selection selects only that item.
            if (container != null && positionsList.SelectedItems.Count > 1
                && ItemsControl.ItemsControlFromItemContainer(container) == positionsList)
            {
                positionsList.UnselectAll();
                container.IsSelected = true;
            }
        }

        private void PositionsList_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (dragStartPoint == null)
            {
                return;
            }
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                dragStartPoint = null;
                pendingSingleSelection = null;
                return;
            }

            Point start = dragStartPoint.Value;
            Point current = e.GetPosition(positionsList);
            if (Math.Abs(current.X - start.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(current.Y - start.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            dragStartPoint = null;
            pendingSingleSelection = null;

            var vm = ViewModel;
            if (vm == null || vm.IsReadOnly)
            {
                return;
            }
            List<object> items = positionsList.SelectedItems.Cast<object>().ToList();
            if (items.Count == 0)
            {
                return;
            }

            DragDrop.DoDragDrop(positionsList, new DataObject(PositionsDragFormat, items), DragDropEffects.Move);
            e.Handled = true;
        }

        private void PositionsList_DragOver(object sender, DragEventArgs e)
        {
            object target;
            List<object> items;
            e.Effects = CanDropHere(e, out target, out items) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        private void PositionsList_Drop(object sender, DragEventArgs e)
        {
            object target;
            List<object> items;
            if (CanDropHere(e, out target, out items))
            {
                ViewModel.DoDrop(target, items);
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Finds the position under the mouse and the dragged positions, and asks the view model
        /// whether they can be dropped there. Only positions of this list are taken (not those
        /// dragged from another registration screen).
        /// </summary>
        private bool CanDropHere(DragEventArgs e, out object target, out List<object> items)
        {
            target = null;
            items = null;

            var vm = ViewModel;
            if (vm == null || vm.IsReadOnly || !e.Data.GetDataPresent(PositionsDragFormat))
            {
                return false;
            }
            items = e.Data.GetData(PositionsDragFormat) as List<object>;
            if (items == null || items.Count == 0
                || !items.All(o => o is TaskRegistrationBase<TView>.Position && positionsList.Items.Contains(o)))
            {
                return false;
            }
            ListBoxItem container = PositionContainerAt(e.OriginalSource);
            target = container != null ? container.DataContext as TaskRegistrationBase<TView>.Position : null;
            if (target == null)
            {
                return false;
            }

            return vm.CanDoDrop(target, items);
        }

        private ListBoxItem PositionContainerAt(object originalSource)
        {
            var element = originalSource as DependencyObject;
            while (element != null && !(element is ListBoxItem))
            {
                element = element is Visual || element is Visual3D
                    ? VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
            }
            var container = element as ListBoxItem;
            if (container == null || ItemsControl.ItemsControlFromItemContainer(container) != positionsList)
            {
                return null;
            }
            return container;
        }

        #endregion
    }
}
