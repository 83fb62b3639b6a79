using System;
using System.ComponentModel;
using System.Windows;

namespace Utilities.MVVM
{
    /// <summary>
    /// A workspace that shows a view and can ask its host to close it.
    /// </summary>
    public interface IMultiViewWorkspace : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when the workspace asks to be closed.
        /// </summary>
        event EventHandler RequestClose;

        /// <summary>
        /// Gets the view the workspace shows now.
        /// </summary>
        FrameworkElement CurrentContent { get; }
    }
}
