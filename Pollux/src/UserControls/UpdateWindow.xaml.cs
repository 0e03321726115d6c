/*
 * Shows an update status text and progress bar, and refuses to close until CanClose is true.
 * UpdateProgress goes through the dispatcher, so worker threads may call it; SetText sets the
 * label directly.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Pollux.UserControls
{
    public partial class UpdateWindow : Window
    {
        public bool CanClose
        {
            get;
            set;
        }
        public UpdateWindow()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = !CanClose;
        }

        public void SetText(string text)
        {
            lblUpdateStatus.Content = text;
        }

        public void UpdateProgress(int val)
        {
            Application.Current.Dispatcher.Invoke(() => progbarUpdateProgress.Value = val);
        }
    }
}
