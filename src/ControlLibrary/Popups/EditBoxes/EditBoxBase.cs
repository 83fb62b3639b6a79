using System.Windows;
using System.Windows.Input;
using Utilities.MVVM;

namespace ControlLibrary.Popups.EditBoxes
{
    /// <summary>
    /// A modal dialog for editing a text, shown in a view of type <typeparamref name="TView"/>.
    /// </summary>
    /// <typeparam name="TView">The view; it binds to <see cref="Text"/>, <see cref="IsMultiline"/>,
    /// <see cref="OkCommand"/> and <see cref="MultiViewWorkspaceBase.CloseCommand"/> (cancel).</typeparam>
    public class EditBoxBase<TView> : MultiViewWorkspace<TView>
        where TView : FrameworkElement, new()
    {
        private string text;
        private bool isMultiline;
        private bool isConfirmed;
        private ICommand okCommand;

        /// <summary>
        /// Creates the edit box with its view.
        /// </summary>
        protected EditBoxBase()
        {
        }

        /// <summary>
        /// Gets or sets the edited text.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged<EditBoxBase<TView>>(o => o.Text);
            }
        }

        /// <summary>
        /// Gets whether the text may have several lines.
        /// </summary>
        public bool IsMultiline
        {
            get { return isMultiline; }
            private set
            {
                isMultiline = value;
                OnPropertyChanged<EditBoxBase<TView>>(o => o.IsMultiline);
            }
        }

        /// <summary>
        /// Gets the command that accepts the text and closes the dialog.
        /// </summary>
        public ICommand OkCommand
        {
            // Created on first use: the view's bindings read it while the base constructor runs.
            get { return okCommand ?? (okCommand = new ObjectRelayCommand(o => Confirm())); }
        }

        /// <summary>
        /// Shows a modal edit box titled <paramref name="title"/> with <paramref name="text"/>;
        /// returns the edited text on OK and <paramref name="text"/> on cancel.
        /// </summary>
        public static string ShowWithTitle(string title, EditBoxMode mode, string text)
        {
            var editBox = new EditBoxBase<TView>
            {
                DisplayName = title,
                IsMultiline = mode == EditBoxMode.Text,
                Text = text,
            };
            PopupDialog.ShowMinimized(editBox);
            return editBox.isConfirmed ? editBox.Text : text;
        }

        private void Confirm()
        {
            isConfirmed = true;
            CloseCommand.Execute(null);
        }
    }
}
