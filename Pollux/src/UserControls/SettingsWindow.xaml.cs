/*
 * Lets the user edit GlobalSettings.Instance directly through a property grid and undoes the edits
 * unless the window is closed with OK: a backup is taken when the window loads, and Cancel or any
 * other way of closing restores it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Set by OK and Cancel so Window_Closing does not restore the backup after those buttons
        /// have handled it.
        /// </summary>
        bool isWindowClosedByButtons = false;

        public SettingsWindow()
        {
            InitializeComponent();
            GlobalSettingsPropertyGrid.SelectedObject = GlobalSettings.Instance;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GlobalSettings.Instance.BackupValues();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            isWindowClosedByButtons = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            GlobalSettings.Instance.ResetFromBackup();
            isWindowClosedByButtons = true;
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!isWindowClosedByButtons)
                GlobalSettings.Instance.ResetFromBackup();
        }
    }
}
