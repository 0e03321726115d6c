using System.Windows;

namespace Pollux.UserControls
{
    /// <summary>
    /// MessageBox mit "Nicht mehr anzeigen"-Checkbox
    /// </summary>
    public static class CheckboxMessageBox
    {
        /// <summary>
        /// Shows a CheckboxMessageBoxWindow modally. Closing it with X gives MessageBoxResult.None.
        /// </summary>
        public static CheckboxMessageBoxResult Show(string message, string caption, MessageBoxButton button)
        {
            var window = new CheckboxMessageBoxWindow(message, caption, button);
            window.ShowDialog();
            return new CheckboxMessageBoxResult { MbResult = window.Result, DontShowAgain = window.chkDontShowAgain.IsChecked == true };
        }
    }

    public class CheckboxMessageBoxResult
    {
        public MessageBoxResult MbResult { get; set; }
        public bool DontShowAgain { get; set; }
    }
}
