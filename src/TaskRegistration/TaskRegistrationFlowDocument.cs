/*
 * Builds a printable report of a task's sample positions: a bold title paragraph naming the task,
 * followed by a WPF grid with one row per unit slot. Fill lays out the header row, numbers the
 * slots, then places bordered cells for each position's label, methodic code, biomaterial and
 * reaction mixes in the row given by its PositionNum. A second pass over the same positions groups
 * consecutive ones that share a methodic and sets border thickness so each group shows as a boxed
 * block. Optional columns follow the ShowMethodicCodes and ShowBiomaterials flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DataAccess.Entities;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Windows.Markup;
using System.IO;
namespace DeviceHighDriverLib.TaskRegistration
{
    public class TaskRegistrationFlowDocument: TaskSamplePositionsReport
    {
        /// <summary>
        /// View model read by Fill for the unit capacity, the task name and the grouped positions.
        /// </summary>
        vmTaskRegistration Data;
        public TaskRegistrationFlowDocument(vmTaskRegistration vm)
        {
            Data = vm;
        }
        /// <summary>
        /// Rows run from 0 (headers) to SelectedUnit.Capacity, so a PositionNum outside 1..Capacity
        /// lands on a row the grid never defined.
        /// </summary>
        internal override void Fill()
        {
            Grid grid = new Grid {MinWidth = 1000 };
            grid.RowDefinitions.Add(new RowDefinition());
            for (int i = 1; i <= Data.SelectedUnit.Capacity; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition());
            }
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions[0].Width = new GridLength(20, GridUnitType.Pixel);
            grid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
            foreach (ColumnDefinition columnDefinition in grid.ColumnDefinitions)
                columnDefinition.Width = GridLength.Auto;

            // Keys are the target column indexes, so skipping columns 2 or 3 leaves gaps rather
            // than shifting the mixture column left.
            var headers = new Dictionary<int, string>();
            headers.Add(0, string.Empty);
            headers.Add(1, TaskRegistrationBaseRes.PositionsReportSampleText);
            if (ShowMethodicCodes)
                headers.Add(2, TaskRegistrationBaseRes.PositionsReportMethodicText);
            if (ShowBiomaterials)
                headers.Add(3, TaskRegistrationBaseRes.PositionsReportBiomaterialText);
            headers.Add(4, TaskRegistrationBaseRes.PositionsReportMixtureText);

            foreach (var key in headers.Keys)
            {
                var textBlock = new TextBlock
                {
                    Text = headers[key],
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Padding = new Thickness(5, 0, 5, 5),
                    FontSize = 9
                };
                Grid.SetRow(textBlock, 0);
                Grid.SetColumn(textBlock, key);
                grid.Children.Add(textBlock);
            }
            // Slot numbers fill column 0 for every row up to capacity, whether or not a position
            // occupies that slot.
            for (int i = 1; i <= Data.SelectedUnit.Capacity; i++)
            {
                var number = new TextBlock
                                 { Text = i.ToString(), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, FontSize = 9 };
                var element = AddBorder(number);
                Grid.SetRow(element, i);
                Grid.SetColumn(element, 0);
                grid.Children.Add(element);
            }

            // Each inner item p is one physical slot, while position carries the shared label,
            // biomaterial, background and mix choices. All cells built for p take their background
            // from GetPositionBackground with the same arguments.
            foreach (var position in Data.MethodicsPositions)
            foreach (var p in position.Positions)
            {                
                var block = new TextBlock
                {
                    Text = string.Format("{0}{1}{2}", position.DisplayingPrefix, position.Number,position.DisplayingSuffix),
                    TextWrapping = TextWrapping.Wrap,
                    FontSize = 9,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    TextAlignment = TextAlignment.Center,
                    Background = GetPositionBackground(position.Background, p),
                    Padding = new Thickness(5,0,5,0)                    
                };
                
                
                var biomaterial = new TextBlock
                {
                    
                    Text = position.BiomaterialName,
                    FontSize = 9,
                    TextWrapping = TextWrapping.Wrap,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    TextAlignment = TextAlignment.Center,
                    Background = GetPositionBackground(position.Background, p),
                    Padding = new Thickness(5,0,5,0)
                       
                };

                var mixture = new TextBlock
                {
                    FontSize = 9,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Center,
                    Background = GetPositionBackground(position.Background, p),
                    Padding = new Thickness(5,0,5,0)

                };
                // When the position lists several mixes, each one becomes its own Run, and only
                // the mix whose Id equals p.IdReactionMix is semi-bold; with no list, the single
                // ReactionMix name is shown.
                var reactionMixes = position.ReactionMixesList;
                if (reactionMixes.Any())
                {
                    foreach (var rm in reactionMixes)
                    {
                        mixture.Inlines.Add(new Run()
                        {
                            Text = 
                                
                                string.Format(" {0} ", rm.ReactionMix.Name), 
                                FontWeight = p.IdReactionMix == rm.ReactionMix.Id ? FontWeights.SemiBold : FontWeights.Normal
                                });
                    }
                }
                else
                    mixture.Text = position.ReactionMix.Name;
                // A slot without a reaction mix shows an empty code cell.
                var code = new TextBlock
                {
                    Text = p.ReactionMix != null ? p.ReactionMix.Methodic.Code : string.Empty,                    
                    FontSize = 9,
                    TextWrapping = TextWrapping.Wrap,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    TextAlignment = TextAlignment.Center,
                    Background = GetPositionBackground(position.Background, p),
                    Padding = new Thickness(5,0,5,0)
                       
                };
                var methodicPosition = AddBorder(block);                    
                Grid.SetRow(methodicPosition, p.PositionNum);
                Grid.SetColumn(methodicPosition, 1);
                grid.Children.Add(methodicPosition);
                if (ShowMethodicCodes)
                {
                    var methodicCode = AddBorder(code);
                    Grid.SetRow(methodicCode, p.PositionNum);
                    Grid.SetColumn(methodicCode, 2);
                    grid.Children.Add(methodicCode);
                }
                if (ShowBiomaterials)
                {
                    var biomaterialUI = AddBorder(biomaterial);
                    Grid.SetRow(biomaterialUI , p.PositionNum);
                    Grid.SetColumn(biomaterialUI , 3);
                    grid.Children.Add(biomaterialUI );
                }
                var mixtureUI = AddBorder(mixture);
                Grid.SetRow(mixtureUI, p.PositionNum);
                Grid.SetColumn(mixtureUI, 4);                
                grid.Children.Add(mixtureUI);
            }
            // Flattened in the same order as the placement loop above, so neighbours here are
            // consecutive positions of the same or adjacent methodic entries.
            var allPositions = Data.MethodicsPositions.SelectMany(o => o.Positions).ToArray();
            
            // Walks runs of consecutive positions with the same methodic. For example, methodic
            // ids A, A, B give the range 0..1 for i = 0, and after i = end - 1 and the loop
            // increment, the range 2..2.
            for (int i =0; i< allPositions.Count();i++)
            {
                var end = i;
                // end starts at i, where the ids always match, so every range holds at least one
                // position and the outer loop always advances.
                for (end = i; end< allPositions.Count();end++)
                {
                    // A slot with a reaction mix is grouped by that mix's methodic; otherwise
                    // IdTaskMethodic is used.
                    var prevMethodicId = allPositions[i].ReactionMix != null
                                             ? allPositions[i].ReactionMix.IdMethodic
                                             : allPositions[i].IdTaskMethodic;
                    var curMethodicId = allPositions[end].ReactionMix != null
                                            ? allPositions[end].ReactionMix.IdMethodic
                                            : allPositions[end].IdTaskMethodic;
                    if (prevMethodicId != curMethodicId)
                        break;            
                }
                //We have all rows with same methodic now it is range of i..end-1;
                for (var k=i; k< end;k++)
                {
                    // Collects every bordered cell in the slot's row, including the slot number in
                    // column 0. Two positions with the same PositionNum would put two borders in
                    // one column and make ToDictionary throw.
                    var rowBorders = grid.Children.OfType<Border>().Where(o => Grid.GetRow(o)  == allPositions[k].PositionNum).ToDictionary(o => Grid.GetColumn(o), o => o);
                    foreach (var column in rowBorders.Keys)
                    {
                        var border = rowBorders[column];
                        // Outer edges of the block are 1 thick and inner separators 0.2. The first
                        // row of a group gets a full top line, and only the final row of the last
                        // group gets a bottom line, because each group's top line already closes
                        // the group above it.
                        double left = column == rowBorders.Keys.Min() ? 1 : 0.2;
                        double top = k == i ? 1 : 0.2;
                        double right = column == rowBorders.Keys.Max() ? 1 : 0;
                        int bottom = (end == allPositions.Count()) && (k == (end - 1)) ? 1: 0;
                        border.BorderThickness = new Thickness(left,top, right, bottom);
                    }

                }
                // Together with the loop's i++, this moves i to end, the first position of the
                // next group.
                i = end- 1;
            }

            // The title holds two lines: the report heading, then the task label and
            // Data.Task.Name.
            var header = new Run();
            header.Text = string.Format("{0}{1}{2}: {3}",TaskRegistrationBaseRes.PositionsReportHeaderText, Environment.NewLine, TaskRegistrationBaseRes.PositionsReportTaskText, Data.Task.Name);
            var paragraph = new Paragraph(header) { FontSize = 14, TextAlignment = TextAlignment.Center, FontWeight = FontWeights.Bold };
            Blocks.Add(paragraph);
            // The grid goes into the document after the title paragraph, wrapped in a
            // BlockUIContainer.
            Blocks.Add(new BlockUIContainer(grid));
        }
        /// <summary>
        /// Border thickness is left unset here and is assigned by the grouping pass in Fill. Cells
        /// outside every group, such as numbers of empty slots, keep the default thickness.
        /// </summary>
        private UIElement AddBorder(UIElement element)
        {
            var border = new Border
                {                   
                    BorderBrush = Brushes.Black,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Child =element
                    
                };
            return border;
        }
        /// <summary>
        /// Makes a separate element by writing input to a XAML string and parsing it back. Only
        /// what XamlWriter can serialize is carried over.
        /// </summary>
        UIElement Copy(UIElement input)
        {
            string save = XamlWriter.Save(input);
            StringReader stringReader = new StringReader(save);
            XmlReader xmlReader = XmlReader.Create(stringReader);
            return (UIElement)XamlReader.Load(xmlReader);
        }
    }
}
