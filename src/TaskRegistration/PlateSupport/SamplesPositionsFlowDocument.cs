/*
 * Builds a printable plate map of sample positions from a plate-registration view model. Fill lays
 * out a WPF Grid with a lettered row header and a numbered column header, and puts one bordered
 * StackPanel in the grid for each position. It then revisits every position to set its border
 * thickness, and finally adds a title paragraph and the grid to Blocks. The view model passed to
 * the constructor is the only data source. The ShowMethodicCodes, ShowBiomaterials and ShowColors
 * flags from the base class choose which lines and borders appear. getPosBorder relies on the cell
 * layout that Fill uses, so the two must change together.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using DataAccess.Entities;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;

namespace DeviceHighDriverLib.TaskRegistration.PlateSupport
{
    public class SamplesPositionsFlowDocument : TaskSamplePositionsReport
    {
        /// <summary>
        /// View model captured by the constructor; Fill reads SelectedUnit for the plate size,
        /// MethodicsPositions for the cells and Task for the title.
        /// </summary>
        private vmPlateRegistration Data;

        public SamplesPositionsFlowDocument(vmPlateRegistration vm)
        {
            Data = vm;
        }

        internal override void Fill()
        {
            // Row 0 and column 0 are fixed 20-pixel headers; plate rows and columns follow as
            // star-sized tracks, so plate index i lands in grid track i + 1.
            var grid = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch };
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(20, GridUnitType.Pixel) });
            for (var index = 0; index < Data.SelectedUnit.RowCount; index++)
            {
                grid.RowDefinitions.Add(new RowDefinition());
            }
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(20, GridUnitType.Pixel) });

            for (var index = 0; index < Data.SelectedUnit.ColumnCount; index++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }
            for (var row = 1; row <= Data.SelectedUnit.RowCount; row++)
            {//Заполняем буквы
                // Letters come from character codes: row 1 gives 65, which is 'A', and row 8 gives
                // 'H'; a row past 26 would produce a non-letter character.
                var letter = AddBorder(new TextBlock() { Text = ((char)(row + 64)).ToString(), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center });
                Grid.SetRow(letter, row);
                Grid.SetColumn(letter, 0);
                grid.Children.Add(letter);
            }
            for (var column = 1; column <= Data.SelectedUnit.ColumnCount; column++)
            {//Заполняем цифры
                var tb = new TextBlock() { Text = column.ToString(), HorizontalAlignment = HorizontalAlignment.Center };
                // Column numbers use a bare Border rather than AddBorder, so they are not
                // stretched vertically and keep Border's default zero thickness.
                var border = new Border() { BorderBrush = Brushes.Black, HorizontalAlignment = HorizontalAlignment.Stretch, Child = tb };
                Grid.SetRow(border, 0);
                Grid.SetColumn(border, column);
                grid.Children.Add(border);
            }

            foreach (var position in Data.MethodicsPositions)
            {
                foreach (var pos in position.Positions)
                {
                    var sp = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(2d, 5d, 2d, 5d) };
                    // The label is built from the group's prefix, number and suffix, so every
                    // position in one group shows the same label.
                    sp.Children.Add(new TextBlock() { Text = string.Format("{0}{1}{2}", position.DisplayingPrefix, position.Number, position.DisplayingSuffix), TextWrapping = TextWrapping.Wrap, FontSize = 8, HorizontalAlignment = HorizontalAlignment.Center, FontWeight = FontWeights.SemiBold, TextAlignment = TextAlignment.Center });
                    if (ShowMethodicCodes) sp.Children.Add(new TextBlock() { FontSize = 8, HorizontalAlignment = HorizontalAlignment.Center, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center,
                        Text = pos.ReactionMix != null ? cutStr(pos.ReactionMix.Methodic.Code, 7) : string.Empty});

                    // The biomaterial line is added only when the flag is on and the group has a
                    // non-empty name; it is set smaller and in italics to mark it apart from the
                    // label.
                    if (ShowBiomaterials && !string.IsNullOrEmpty(position.BiomaterialName)) sp.Children.Add(new TextBlock() { Text = cutStr(position.BiomaterialName, 12), FontSize = 7.0, TextWrapping = TextWrapping.Wrap, HorizontalAlignment = HorizontalAlignment.Center, TextAlignment = TextAlignment.Center, FontStyle = FontStyles.Italic });

                    var mixeslist = position.ReactionMixesList;
                    // The mix list appears only when the group has two or more mixes; the mix
                    // whose Id matches this position's IdReactionMix is set in semi-bold so the
                    // reader sees which one the cell holds.
                    if (mixeslist.Count() > 1)
                    {
                        foreach (var pm in mixeslist)
                        {
                            sp.Children.Add(new TextBlock()
                            {
                                FontSize = 8,
                                HorizontalAlignment = HorizontalAlignment.Center,
                                TextWrapping = TextWrapping.Wrap,
                                TextAlignment = TextAlignment.Center,
                                Text = pm.ReactionMix.Name,
                                FontWeight = (pos.IdReactionMix == pm.ReactionMix.Id) ? FontWeights.SemiBold : FontWeights.Normal
                            });
                        }
                    }

                    // A negative ColumnIndex is placed without the header shift: RowIndex 3 on a
                    // 12-column unit goes to grid row 3, column 12. Otherwise RowIndex 0,
                    // ColumnIndex 0 goes to grid row 1, column 1, under header 1 and beside A.
                    var border = AddBorder(sp, GetPositionBackground(position.Background, pos));
                    if (pos.ColumnIndex < 0)
                    {
                        Grid.SetRow(border, pos.RowIndex);
                        Grid.SetColumn(border, Data.SelectedUnit.ColumnCount);
                    }
                    else
                    {
                        Grid.SetRow(border, pos.RowIndex + 1);
                        Grid.SetColumn(border, pos.ColumnIndex + 1);
                    }
                    grid.Children.Add(border);

                }
            }
            // Borders are adjusted in a second pass, after every cell exists, because each side
            // depends on neighbouring positions from all groups, not only the current one.
            var allPositions = Data.MethodicsPositions.SelectMany(o => o.Positions).ToArray();
            foreach (var pos in allPositions)
            {
                var existedBorder = getPosBorder(grid, pos);
                double leftthickness = 0.2;
                double topthickness = 0.2;
                double rightthickness = 0.2;
                double bottomthickness = 0.2;
                if (!ShowColors) //Для бесцветных экземпляров выделяем позиции с границами
                {
                    // SingleOrDefault throws if two positions share a neighbour's coordinates, so
                    // each RowIndex/ColumnIndex pair must be held by at most one position.
                    var leftNeighbour = allPositions.SingleOrDefault(o => o.RowIndex == pos.RowIndex && o.ColumnIndex == pos.ColumnIndex - 1);
                    var topNeighbour = allPositions.SingleOrDefault(o => o.RowIndex == pos.RowIndex - 1 && o.ColumnIndex == pos.ColumnIndex);
                    var rightNeighbour = allPositions.SingleOrDefault(o => o.RowIndex == pos.RowIndex && o.ColumnIndex == pos.ColumnIndex + 1);
                    var bottomNeighbour = allPositions.SingleOrDefault(o => o.RowIndex == pos.RowIndex + 1 && o.ColumnIndex == pos.ColumnIndex);

                    // A position's methodic is its mix's IdMethodic when a mix is bound, else its
                    // own IdTaskMethodic. A side gets thickness 1 where the neighbour is missing
                    // or has another methodic, which outlines same-methodic blocks when colours
                    // are off.
                    var posMethodicId = pos.ReactionMix != null ? pos.ReactionMix.IdMethodic : pos.IdTaskMethodic;
                    if (leftNeighbour == null || (posMethodicId != (leftNeighbour.ReactionMix != null ? leftNeighbour.ReactionMix.IdMethodic : leftNeighbour.IdTaskMethodic)))
                    {
                        leftthickness = 1;
                    }
                    if (topNeighbour == null || (posMethodicId != (topNeighbour.ReactionMix != null ? topNeighbour.ReactionMix.IdMethodic : topNeighbour.IdTaskMethodic)))
                    {
                        topthickness = 1;
                    }
                    if (rightNeighbour == null || (posMethodicId != (rightNeighbour.ReactionMix != null ? rightNeighbour.ReactionMix.IdMethodic : rightNeighbour.IdTaskMethodic)))
                    {
                        rightthickness = 1;
                    }
                    if (bottomNeighbour == null || (posMethodicId != (bottomNeighbour.ReactionMix != null ? bottomNeighbour.ReactionMix.IdMethodic : bottomNeighbour.IdTaskMethodic)))
                    {
                        bottomthickness = 1;
                    }
                }
                // Plate edges override the computed values with 2.0. On an 8 by 12 unit, RowIndex
                // 7, ColumnIndex 11 gets thick bottom and right sides whatever its neighbours are.
                existedBorder.BorderThickness = new Thickness
                                                    {
                                                        Left = (pos.ColumnIndex == 0) ? 2.0 : leftthickness,
                                                        Top = (pos.RowIndex == 0) ? 2.0 : topthickness,
                                                        Right = (pos.ColumnIndex == Data.SelectedUnit.ColumnCount - 1) ? 2.0 : rightthickness,
                                                        Bottom = (pos.RowIndex == Data.SelectedUnit.RowCount - 1) ? 2.0 : bottomthickness
                                                    };
            }
            // The title is the report header text, a line break, then the task label, a colon and
            // the task name; it is added to Blocks before the grid so it appears above the plate
            // map.
            var header = new Paragraph(new Run() { Text = string.Format("{0}{1}{2}: {3}", TaskRegistrationBaseRes.PositionsReportHeaderText, Environment.NewLine, TaskRegistrationBaseRes.PositionsReportTaskText, Data.Task.Name) }) { FontSize = 14, TextAlignment = TextAlignment.Center, FontWeight = FontWeights.Bold };
            Blocks.Add(header);
            Blocks.Add(new BlockUIContainer(grid));
        }

        private Border getPosBorder(Grid grid, DeviceTaskMethodicPosition pos)
        {
            // The cell is found where Fill placed it: shifted by one, or for a negative ColumnIndex
            // in the last column at row RowIndex. Only position cells hold a StackPanel, so a header
            // in the same cell is never matched.
            var row = pos.ColumnIndex < 0 ? pos.RowIndex : pos.RowIndex + 1;
            var column = pos.ColumnIndex < 0 ? Data.SelectedUnit.ColumnCount : pos.ColumnIndex + 1;
            return grid.Children.OfType<Border>().Single(o => o.Child is StackPanel && Grid.GetRow(o) == row && Grid.GetColumn(o) == column);
        }

        private UIElement AddBorder(UIElement element)
        {
            return AddBorder(element, null);
        }
        /// <summary>
        /// A null background leaves the Border's default background; the one-argument overload
        /// above takes this path for the row letters.
        /// </summary>
        private UIElement AddBorder(UIElement element, Brush background)
        {
            var res = new Border() { BorderBrush = Brushes.Black, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Child = element };
            if (background != null) res.Background = background;
            return res;
        }

        private UIElement Copy(UIElement input)
        {
            // Round-trips the element through XamlWriter and XamlReader, which yields a new
            // element tree with no parent, built only from what XamlWriter serializes.
            return (UIElement)XamlReader.Load(XmlReader.Create(new System.IO.StringReader(XamlWriter.Save(input))));
        }
    }
}
