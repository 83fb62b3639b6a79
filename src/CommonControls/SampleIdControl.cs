using System.Windows;
using System.Windows.Controls;

namespace DeviceHighDriverLib.CommonControls
{
    /// <summary>
    /// Three text boxes for the prefix, number and suffix of a sample identifier.
    /// </summary>
    public class SampleIdControl : UserControl
    {
        private static readonly DependencyPropertyKey SampleIdPropertyKey = DependencyProperty.RegisterReadOnly(
            "SampleId", typeof(SampleId), typeof(SampleIdControl), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="SampleId"/> property.
        /// </summary>
        public static readonly DependencyProperty SampleIdProperty = SampleIdPropertyKey.DependencyProperty;

        private readonly TextBox prefixBox;
        private readonly TextBox numberBox;
        private readonly TextBox suffixBox;

        /// <summary>
        /// Creates the control; the prefix box starts with <see cref="GlobalPrefix"/> unless
        /// <see cref="AutoGeneratePrefix"/> is set.
        /// </summary>
        public SampleIdControl()
        {
            prefixBox = CreateBox(50, "Префикс");
            numberBox = CreateBox(80, "Номер");
            suffixBox = CreateBox(50, "Суффикс");
            if (!AutoGeneratePrefix)
            {
                prefixBox.Text = GlobalPrefix ?? string.Empty;
            }

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (TextBox box in new[] { prefixBox, numberBox, suffixBox })
            {
                box.TextChanged += (sender, e) => UpdateSampleId();
                panel.Children.Add(box);
            }
            Content = panel;
            UpdateSampleId();
        }

        /// <summary>
        /// Gets or sets whether prefixes are generated automatically; when false, new controls
        /// start with <see cref="GlobalPrefix"/>.
        /// </summary>
        public static bool AutoGeneratePrefix { get; set; }

        /// <summary>
        /// Gets or sets the prefix a new control starts with.
        /// </summary>
        public static string GlobalPrefix { get; set; }

        /// <summary>
        /// Gets the identifier typed in the boxes; replaced on each change of their text.
        /// </summary>
        public SampleId SampleId
        {
            get { return (SampleId)GetValue(SampleIdProperty); }
        }

        private static TextBox CreateBox(double width, string toolTip)
        {
            return new TextBox { Width = width, Margin = new Thickness(0, 0, 4, 0), ToolTip = toolTip };
        }

        private void UpdateSampleId()
        {
            SetValue(SampleIdPropertyKey, new SampleId { Prefix = prefixBox.Text, Id = numberBox.Text, Suffix = suffixBox.Text });
        }
    }
}
