using System.Windows;

namespace ControlLibrary.Popups.MessageBox
{
    /// <summary>
    /// Shows standard message boxes.
    /// </summary>
    public static class MessageDialog
    {
        private const string InfoCaption = "Информация";
        private const string WarningCaption = "Предупреждение";

        /// <summary>
        /// Asks a yes/no question; returns true if the user answers yes.
        /// </summary>
        public static bool AskQuestion(string text, string caption)
        {
            return System.Windows.MessageBox.Show(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question)
                == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Shows an information message.
        /// </summary>
        public static void ShowInfo(string text)
        {
            ShowInfo(text, InfoCaption);
        }

        /// <summary>
        /// Shows an information message with the given caption.
        /// </summary>
        public static void ShowInfo(string text, string caption)
        {
            System.Windows.MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Shows a warning message.
        /// </summary>
        public static void ShowWarning(string text)
        {
            System.Windows.MessageBox.Show(text, WarningCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
