using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Utilities.MVVM;

namespace ControlLibrary.Popups
{
    /// <summary>
    /// Shows a workspace in a modal window.
    /// </summary>
    public static class PopupDialog
    {
        /// <summary>
        /// Shows the workspace's view in a modal window sized to the view, titled with
        /// <see cref="MultiViewWorkspaceBase.DisplayName"/>; returns when the workspace raises
        /// <see cref="MultiViewWorkspaceBase.RequestClose"/> or the user closes the window.
        /// </summary>
        public static void ShowMinimized(MultiViewWorkspaceBase workspace)
        {
            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            window.SetBinding(ContentControl.ContentProperty, new Binding(nameof(MultiViewWorkspaceBase.CurrentContent)) { Source = workspace });
            window.SetBinding(Window.TitleProperty, new Binding(nameof(MultiViewWorkspaceBase.DisplayName)) { Source = workspace });

            Window owner = FindOwner();
            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            EventHandler close = (sender, e) => window.Close();
            workspace.RequestClose += close;
            try
            {
                window.ShowDialog();
            }
            finally
            {
                workspace.RequestClose -= close;
                // Takes the view out of the closed window so that it can be shown again elsewhere.
                BindingOperations.ClearAllBindings(window);
            }
        }

        private static Window FindOwner()
        {
            Application application = Application.Current;
            if (application == null)
            {
                return null;
            }

            Window active = application.Windows.OfType<Window>().FirstOrDefault(o => o.IsActive);
            if (active != null)
            {
                return active;
            }

            return application.MainWindow != null && application.MainWindow.IsVisible ? application.MainWindow : null;
        }
    }
}
