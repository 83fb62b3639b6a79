using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace ControlLibrary.Popups
{
    /// <summary>
    /// Shows a small topmost window with a running progress bar while the caller works.
    /// </summary>
    public static class ProgressBarDialog
    {
        private static Window window;
        private static TextBlock textBlock;

        /// <summary>
        /// Shows the window without text.
        /// </summary>
        public static void Show()
        {
            Show(null);
        }

        /// <summary>
        /// Shows the window with <paramref name="text"/>; if it is already shown, replaces the text.
        /// </summary>
        public static void Show(string text)
        {
            if (window == null)
            {
                textBlock = new TextBlock { Margin = new Thickness(0, 0, 0, 8), TextWrapping = TextWrapping.Wrap, MaxWidth = 300 };
                var panel = new StackPanel();
                panel.Children.Add(textBlock);
                panel.Children.Add(new ProgressBar { IsIndeterminate = true, Width = 300, Height = 16 });

                window = new Window
                {
                    Content = new Border
                    {
                        BorderBrush = Brushes.Gray,
                        BorderThickness = new Thickness(1),
                        Padding = new Thickness(16),
                        Child = panel,
                    },
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Topmost = true,
                    ShowInTaskbar = false,
                    ShowActivated = false,
                };
            }

            textBlock.Text = text;
            textBlock.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
            window.Show();

            // The callers keep the UI thread busy after this call, so the window is drawn now.
            window.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { }));
        }

        /// <summary>
        /// Closes the window, if it is shown.
        /// </summary>
        public static void Hide()
        {
            if (window != null)
            {
                window.Close();
                window = null;
                textBlock = null;
            }
        }
    }
}
