using System;
using System.Windows;
using System.Windows.Controls;

namespace DeviceHighDriverLib.TaskRegistration.PlateSupport
{
    /// <summary>
    /// Attached properties that give a <see cref="Grid"/> a number of equal (star) rows and
    /// columns, so that a plate's rows × columns can be bound to it, e.g. on the Grid that is the
    /// items panel of the plate positions list.
    /// </summary>
    public static class PlateGrid
    {
        /// <summary>
        /// The number of equal rows of the grid; 0 or less leaves it without row definitions.
        /// </summary>
        public static readonly DependencyProperty RowCountProperty = DependencyProperty.RegisterAttached(
            "RowCount", typeof(int), typeof(PlateGrid), new PropertyMetadata(0, OnRowCountChanged));

        /// <summary>
        /// The number of equal columns of the grid; 0 or less leaves it without column definitions.
        /// </summary>
        public static readonly DependencyProperty ColumnCountProperty = DependencyProperty.RegisterAttached(
            "ColumnCount", typeof(int), typeof(PlateGrid), new PropertyMetadata(0, OnColumnCountChanged));

        public static int GetRowCount(DependencyObject element)
        {
            return (int)element.GetValue(RowCountProperty);
        }

        public static void SetRowCount(DependencyObject element, int value)
        {
            element.SetValue(RowCountProperty, value);
        }

        public static int GetColumnCount(DependencyObject element)
        {
            return (int)element.GetValue(ColumnCountProperty);
        }

        public static void SetColumnCount(DependencyObject element, int value)
        {
            element.SetValue(ColumnCountProperty, value);
        }

        private static void OnRowCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as Grid;
            if (grid == null)
            {
                return;
            }
            grid.RowDefinitions.Clear();
            for (int i = 0; i < Math.Max(0, (int)e.NewValue); i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }
        }

        private static void OnColumnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as Grid;
            if (grid == null)
            {
                return;
            }
            grid.ColumnDefinitions.Clear();
            for (int i = 0; i < Math.Max(0, (int)e.NewValue); i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
        }
    }
}
