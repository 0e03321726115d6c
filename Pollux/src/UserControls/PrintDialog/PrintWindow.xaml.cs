/*
 * Drives a print and PDF export dialog whose checkboxes bind to the shared current PolluxDocument.
 * The geometry, loads and results flags are coupled to dependent flags: changing one sets its
 * dependents and enables or disables their checkboxes. On export the user picks a target file and
 * the page start number is checked. Images for the input and for each load case and combination
 * are then queued in ImageHandler, a progress dialog runs PolluxDocWriter, and the window closes.
 * A preview lists ImageHandler's shared image collection, and each row's button removes its entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DataModel;
using DocWriter;
using Microsoft.Win32;
using NLog;
using Parago.Windows;
using Util;

namespace Pollux.UserControls.PrintDialog
{
    /// <summary>
    /// Interaction logic for PrintWindow.xaml
    /// </summary>
    public partial class PrintWindow : Window
    {
        /// <summary>
        /// Owner window for the export progress dialog, assigned by whoever opens this window.
        /// </summary>
        public MainWindow MainWindow;
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Exposes the same static collection that Window_Loaded assigns to the preview, so
        /// bindings and code-behind share one list.
        /// </summary>
        public ObservableCollection<DocImage> DocumentImages
        {
            get
            {
                return ImageHandler.DocumentImages;
            }
        }
        
        /// <summary>
        /// Kept as a field so the Closed handler unsubscribes from the same instance it subscribed
        /// to, even if PolluxDocument.Current is replaced later.
        /// </summary>
        private PolluxDocument CurrentDocument;

        /// <summary>
        /// Subscribes to the shared PolluxDocument.Current before InitializeComponent, so the
        /// TwoWay checkbox bindings see the coupling rules as soon as they push values. The
        /// handler is removed when the window closes.
        /// </summary>
        public PrintWindow()
        {
            this.CurrentDocument = PolluxDocument.Current;
            this.DataContext = CurrentDocument;
            CurrentDocument.PropertyChanged += CurrentDocument_PropertyChanged;
            Closed += (s, e) => CurrentDocument.PropertyChanged -= CurrentDocument_PropertyChanged;
            InitializeComponent();
        }
        
        /// <summary>
        /// Handles only the three parent flags and ignores other names, so setting dependent flags
        /// here starts no further coupling. Turning geometry on checks the input image and clears
        /// all triangle elements. Turning it off clears both and locks their checkboxes.
        /// </summary>
        void CurrentDocument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PrintGeometry")
            {
                if (this.CurrentDocument.PrintGeometry)
                {
                    this.CurrentDocument.PrintInputImage = true; this.CurrentDocument.PrintAllTriangleElements = false;
                    this.cbPrintElements.IsEnabled = true; this.cbPrintInputImage.IsEnabled = true;
                }
                else
                {
                    this.CurrentDocument.PrintInputImage = false; this.CurrentDocument.PrintAllTriangleElements = false;
                    this.cbPrintElements.IsEnabled = false; this.cbPrintInputImage.IsEnabled = false;
                }
            }
            // The load images flag follows the loads flag and is editable only while loads are
            // printed.
            if (e.PropertyName == "PrintLoads")
            {
                if (this.CurrentDocument.PrintLoads)
                {
                    this.CurrentDocument.PrintLoadImages = true; this.cbPrintLoadImages.IsEnabled = true;
                }
                else
                {
                    this.CurrentDocument.PrintLoadImages = false; this.cbPrintLoadImages.IsEnabled = false;
                }
            }
            // Turning results on checks reactions, edge graphs and beam graphs but leaves detailed
            // results unchecked. Turning it off clears and disables all four.
            if (e.PropertyName == "PrintResults")
            {
                if (this.CurrentDocument.PrintResults)
                {
                    this.cbPrintReactions.IsEnabled = true; this.CurrentDocument.PrintReactions = true;
                    this.cbPrintEdgeGraphs.IsEnabled = true; this.CurrentDocument.PrintEdgegraphs = true;
                    this.cbPrintBeamGraphs.IsEnabled = true; this.CurrentDocument.PrintBeamgraphs = true;
                    this.cbPrintAllResults.IsEnabled = true; this.CurrentDocument.PrintDetailedResults = false;
                }
                else
                {
                    this.CurrentDocument.PrintReactions = false; this.cbPrintReactions.IsEnabled = false;
                    this.CurrentDocument.PrintEdgegraphs = false; this.cbPrintEdgeGraphs.IsEnabled = false;
                    this.CurrentDocument.PrintBeamgraphs = false; this.cbPrintBeamGraphs.IsEnabled = false;
                    this.CurrentDocument.PrintDetailedResults = false; this.cbPrintAllResults.IsEnabled = false;
                }
            }
        }

        private void btnCreatePdf_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "PDF Datei (*.pdf)|*.pdf";
            
            // Nothing happens unless the user confirms a file name.
            if (saveFileDialog.ShowDialog() == true)
            {
                // Stops before any images are built, so a locked target leaves the dialog open for
                // another choice.
                if (HelperMethods.IsFileLocked(saveFileDialog.FileName))
                {
                    MessageBox.Show("Die ausgewählte Datei ist vom System gesperrt. Bitte überprüfen Sie, ob die Datei in einem anderen Programm geöffnet ist und schließen Sie dieses, oder wählen Sie einen anderen Dateinamen.", "Datei gesperrt", MessageBoxButton.OK, MessageBoxImage.Exclamation); return;
                }

                // The parsed value is discarded and only the failure matters. Empty text, or a
                // digit run too long for int such as 99999999999, throws, and the box falls back
                // to "1".
                try {int.Parse(this.tbStartingNumber.Text);}
                catch (Exception exc)
                {
                    logger.Warn(exc, "PDF Export: Page start number is not an integer"); this.tbStartingNumber.Text = "1";
                }

                PolluxDocWriter docWriter = new PolluxDocWriter();
                string fileName = saveFileDialog.FileName;
                // Read on the UI thread before the writer runs, so the lambda below uses these
                // locals instead of touching the controls.
                bool showDoc = this.cbShowDoc.IsChecked.Value;


                ImageHandler.ClearAutomaticImages();
                // The input image and the load images are added before the writer is started.
                if (this.cbPrintInputImage.IsChecked == true)
                {
                    ImageHandler.AddImage(true, new Rect(), DocImageType.ResultSupportImage, null, LFKResultDisplayUnit.kN, ResultVisualizationType.VectorField, LoadVisualizationType.Arrows, true, AxisType.XAxis, SupportImageValueDisplayType.Value);
                }
                if (this.cbPrintLoadImages.IsChecked == true)
                {
                    // One load image is added per load case and one per combination, so 3 cases
                    // and 2 combinations add 5 images.
                    foreach (Lastfall lastfall in CentralDataManager.DataManager.Instance.Input.Lastfälle) { ImageHandler.AddImage(true, new Rect(), DocImageType.Load, lastfall, LFKResultDisplayUnit.kN, ResultVisualizationType.VectorField, ViewManager.Instance.LoadVisualization, true, AxisType.XAxis, SupportImageValueDisplayType.Value); }

                    foreach (LastfallKombination lastfallkombination in CentralDataManager.DataManager.Instance.Input.LastfallKombinationen) { ImageHandler.AddImage(true, new Rect(), DocImageType.Load, lastfallkombination, LFKResultDisplayUnit.kN, ResultVisualizationType.VectorField, ViewManager.Instance.LoadVisualization, true, AxisType.XAxis, SupportImageValueDisplayType.Value); }
                }
                ProgressDialog.Execute(this.MainWindow, " ", () => { docWriter.CreateDocument(fileName, showDoc); }, ProgressDialogSettings.WithSubLabel, "PDF Exportieren");

                // The window is closed after Execute returns.
                Close();
            }
        }

        private void tbStartingNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that contains a non-digit character, so minus signs and
            // decimal separators never reach the box.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void btnDeleteImage_Click(object sender, RoutedEventArgs e)
        {
            // Each preview row's button carries its DocImage as DataContext. Removing it from the
            // observable collection updates the bound preview.
            var image = (DocImage)((Button)sender).DataContext;

            ImageHandler.DocumentImages.Remove(image);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The preview is bound only when both the control and the shared collection exist.
            if (this.ImagePreview != null)
            {
                if (ImageHandler.DocumentImages != null)
                {
                    this.ImagePreview.ItemsSource = ImageHandler.DocumentImages;
                }
            }
            
        }
    }
}
