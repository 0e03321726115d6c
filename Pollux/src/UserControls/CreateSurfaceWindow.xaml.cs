/*
 * Dialog that shows a SurfaceModel's label and check result, and lets the user confirm only when
 * that check passes. Assigning BaseModel subscribes the window to the model's change
 * notifications. Whenever SurfaceLabel changes, the label is refreshed, and the IsClosed result
 * sets the status text and decides whether OK is enabled. The OK and Cancel buttons record the
 * outcome in Success before closing. Closing in any way detaches the window from the model.
 */
using CentralDataManager;
using DataModel;
using Util;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaction logic for CreateSurfaceWindow.xaml
    /// </summary>
    public partial class CreateSurfaceWindow : Window
    {
        /// <summary>
        /// Set by OK_Click and Cancel_Click just before closing; it stays false if the window is
        /// closed any other way.
        /// </summary>
        public bool Success = false;

        public MainViewModel mMainVM;

        private SurfaceModel mBaseModel;

        /// <summary>
        /// Moves the PropertyChanged subscription from the old model to the new one, so only the
        /// current model drives this window; assigning the same instance again changes nothing.
        /// </summary>
        public SurfaceModel BaseModel
        {
            get
            {
                return mBaseModel;
            }

            set
            {
                if (mBaseModel != value)
                {
                    if (mBaseModel != null)
                    {
                        mBaseModel.PropertyChanged -= mBaseModel_PropertyChanged;
                    }

                    mBaseModel = value;

                    mBaseModel.PropertyChanged += mBaseModel_PropertyChanged;
                }
            }
        }

        private void mBaseModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The check result is reread only when SurfaceLabel is reported as changed;
            // notifications for other properties are ignored.
            if (e.PropertyName == nameof(SurfaceModel.SurfaceLabel))
            {
                this.lSurfaceLabel.Content = BaseModel.SurfaceLabel;
                // Only the OK result clears the status text and enables OK; each failure result
                // shows its own message and disables OK, so a failing surface cannot be confirmed.
                switch (BaseModel.IsClosed)
                {
                    case SurfaceModel.SurfaceCheckResult.OK:
                        StatusLabel.Text = "";
                        OK.IsEnabled = true;
                        break;
                    case SurfaceModel.SurfaceCheckResult.ElementSplitted:
                        StatusLabel.Text = "Verzweigung gefunden. Bitte stellen Sie sicher, dass an jeder Linie jeweils nur eine weitere Linie anschließt";
                        OK.IsEnabled = false;
                        break;
                    case SurfaceModel.SurfaceCheckResult.SurfaceOpened:
                        StatusLabel.Text = "Offene Fläche. Bitte stellen Sie sicher, dass die Fläche in sich geschlossen ist";
                        OK.IsEnabled = false;
                        break;
                    case SurfaceModel.SurfaceCheckResult.ElementOrphaned:
                        StatusLabel.Text = "Verwaiste Linie gefunden. Bitte stellen Sie sicher, dass alle ausgewählte Linien verbunden sind.";
                        OK.IsEnabled = false;
                        break;
                    case SurfaceModel.SurfaceCheckResult.UnknownError:
                        StatusLabel.Text = "Bei der Flächenerkennung ist ein unbekannter Fehler aufgetreten. Bitte überprüfen Sie, ob alle Punkte und Linien korrekt verbunden sind.";
                        OK.IsEnabled = false;
                        break;



                }
            }
        }

        public CreateSurfaceWindow()
        {
            InitializeComponent();
            // The window binds to its own members, so XAML bindings resolve against this instance.
            this.DataContext = this;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Success = false;
            Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Success = true;
            Close();
        }

        /// <summary>
        /// Every way of closing the window, including the title bar button, passes through here, so
        /// the view mode is always reset to View and the model no longer updates this window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ViewManager.Instance.Mode = PBMode.View;
            if (mBaseModel != null)
                mBaseModel.PropertyChanged -= mBaseModel_PropertyChanged;
        }
    }
}
