using System.Windows;

namespace Utilities.MVVM
{
    /// <summary>
    /// A workspace that creates its own view of type <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">The type of the view.</typeparam>
    public abstract class MultiViewWorkspace<T> : MultiViewWorkspaceBase
        where T : FrameworkElement, new()
    {
        /// <summary>
        /// Creates the workspace with a new view whose DataContext is the workspace.
        /// </summary>
        protected MultiViewWorkspace()
            : this(new T())
        {
        }

        private MultiViewWorkspace(T view)
            : base(view)
        {
            Content = view;
        }

        /// <summary>
        /// Gets the workspace's own view.
        /// </summary>
        public T Content { get; }
    }
}
