using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace Utilities.MVVM
{
    /// <summary>
    /// Base of a workspace that shows its own view or, for a while, the view of another workspace.
    /// </summary>
    public abstract class MultiViewWorkspaceBase : INotifyPropertyChanged, IMultiViewWorkspace
    {
        private readonly FrameworkElement view;
        private string displayName;
        private FrameworkElement currentContent;
        private IMultiViewWorkspace shownWorkspace;

        /// <summary>
        /// Creates the workspace with its view and makes the workspace the view's DataContext.
        /// </summary>
        protected MultiViewWorkspaceBase(FrameworkElement view)
        {
            CloseCommand = new ObjectRelayCommand(o => OnRequestClose());
            this.view = view;
            currentContent = view;
            view.DataContext = this;
        }

        /// <summary>
        /// Raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the workspace asks to be closed.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Gets or sets the name shown to the user.
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
                RaisePropertyChanged(nameof(DisplayName));
            }
        }

        /// <summary>
        /// Gets the view to show: the workspace's own view, or the view of the workspace passed to
        /// <see cref="ChangeContent"/> until that one asks to close.
        /// </summary>
        public FrameworkElement CurrentContent
        {
            get { return currentContent; }
            private set
            {
                currentContent = value;
                RaisePropertyChanged(nameof(CurrentContent));
            }
        }

        /// <summary>
        /// Gets the command that raises <see cref="RequestClose"/>.
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Shows the view of <paramref name="workspace"/> in place of this workspace's view until
        /// <paramref name="workspace"/> raises <see cref="IMultiViewWorkspace.RequestClose"/>.
        /// </summary>
        public void ChangeContent(IMultiViewWorkspace workspace)
        {
            DetachShownWorkspace();
            shownWorkspace = workspace;
            shownWorkspace.RequestClose += ShownWorkspace_RequestClose;
            shownWorkspace.PropertyChanged += ShownWorkspace_PropertyChanged;
            CurrentContent = shownWorkspace.CurrentContent;
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the member that <paramref name="property"/> reads.
        /// </summary>
        protected void OnPropertyChanged<TViewModel>(Expression<Func<TViewModel, object>> property)
        {
            var body = property.Body;
            var conversion = body as UnaryExpression;
            if (conversion != null)
            {
                body = conversion.Operand;
            }

            var member = body as MemberExpression;
            RaisePropertyChanged(member.Member.Name);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnRequestClose()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void ShownWorkspace_RequestClose(object sender, EventArgs e)
        {
            DetachShownWorkspace();
            CurrentContent = view;
        }

        private void ShownWorkspace_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Follows the shown workspace when it in turn shows another workspace's view.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(CurrentContent))
            {
                CurrentContent = shownWorkspace.CurrentContent;
            }
        }

        private void DetachShownWorkspace()
        {
            if (shownWorkspace != null)
            {
                shownWorkspace.RequestClose -= ShownWorkspace_RequestClose;
                shownWorkspace.PropertyChanged -= ShownWorkspace_PropertyChanged;
                shownWorkspace = null;
            }
        }
    }
}
