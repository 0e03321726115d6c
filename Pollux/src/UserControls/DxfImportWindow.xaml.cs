using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using DxfImport;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaction logic for DxfImportWindow.xaml
    /// </summary>
    public partial class DxfImportWindow : Window
	{
		/// <summary>
		/// Reference to a dxf importer.
		/// </summary>
		private DxfImporter dxfImporter;

		/// <summary>
		/// Parameterless constructor leaves dxfImporter null, so Window_Loaded returns early and
		/// the layer list stays empty.
		/// </summary>
		public DxfImportWindow()
		{
			InitializeComponent();
		}

		public DxfImportWindow(DxfImporter dxfImporter)
		{
			InitializeComponent();

			// save reference to the dxf importer
			this.dxfImporter = dxfImporter;
		}

		/// <summary>
		/// Put all information that is initialized after constructor has finished here.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// check if dxf importer is given
			if (dxfImporter == null)
				return;

			// set the dxf filename
			this.txtDxfFilename.Text = dxfImporter.FileName;

			// update the layer list
			UpdateLayerList();
		}

		/// <summary>
		/// Update the list of layers.
		/// </summary>
		private void UpdateLayerList()
		{
			// skip if control is not created yet
			if (!IsLoaded) return;

			// get options
			bool blocks = chkBlocks.IsChecked == true;
			// "Both" counts as nodes and edges at once, so exactly one of the three radio buttons
			// decides both flags.
			bool nodes = radioNodes.IsChecked == true || radioBoth.IsChecked == true;
			bool edges = radioEdges.IsChecked == true || radioBoth.IsChecked == true;

			// update count elements in the dxf importer
			this.dxfImporter.UpdateLayerCounts(blocks, nodes, edges);

			// get layer name and element count for the dxf importer
			Dictionary<int, string> layerNames = this.dxfImporter.LayerNames;
			// Both dictionaries are indexed by the same layer keys; a key in LayerNames missing
			// from LayerElementCounts would throw here.
			Dictionary<int, int> layerElementCounts = this.dxfImporter.LayerElementCounts;

			// remove all children and rows from the panel
			LayerPanel.Children.Clear();
			// Rows and children are rebuilt from scratch on every option change, so checkbox
			// states set by the user are lost.
			LayerPanel.RowDefinitions.Clear();

			// iterate over all layers
			int i = 0;
			foreach (int key in layerNames.Keys)
			{
				// add a new row to the panel
				RowDefinition row = new RowDefinition();
				LayerPanel.RowDefinitions.Add(row);

				// add a checkbox with the layer name
				CheckBox layer = new CheckBox();
				layer.Content = layerNames[key];
				// The layer key is kept in DataContext so btnOk_Click can read it back as an int.
				layer.DataContext = key;
				LayerPanel.Children.Add(layer);
				Grid.SetColumn(layer, 0);
				Grid.SetRow(layer, i);

				// add a label with the element count
				Label count = new Label();
				count.Content = String.Format("{0} Elemente", layerElementCounts[key]);
				count.Margin = new Thickness(15.0, 0.0, 0.0, 0.0);
				LayerPanel.Children.Add(count);
				Grid.SetColumn(count, 1);
				Grid.SetRow(count, i);

				// get next row
				i++;
			}
		}

		/// <summary>
		/// Load and proceed dxf elements after the ok button has been clicked.
		/// </summary>
		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			// get a list of selected layers
			List<int> selectedLayers = new List<int>();
			foreach (Object o in LayerPanel.Children)
			{
				// test if the child is an checkbox
				if (o is CheckBox)
				{
					// test if the checkbox is checked
					if ((o as CheckBox).IsChecked == true)
					{
						// Only a non-int DataContext would fail the cast; such a checkbox is
						// skipped.
						try
						{
							// add checkbox data to the selected layers
							int layerNumber = (int)(o as CheckBox).DataContext;
							selectedLayers.Add(layerNumber);
						}
						catch (Exception ex) { };
					}
				}
			}

			// get options
			bool nodes = radioNodes.IsChecked == true || radioBoth.IsChecked == true;
			bool edges = radioEdges.IsChecked == true || radioBoth.IsChecked == true;
			bool moveToCenter = chkMoveToCenter.IsChecked == true;
			bool blocks = chkBlocks.IsChecked == true;

			// throw a information dialog if the number of dxf elements is
			// larger than 300
			Tuple<int, int> numElements = this.dxfImporter.CountDxfElements(blocks, nodes, edges, selectedLayers);

			// calculate the number of generated node elements (nodes and both line elements)
			int numNodes = numElements.Item1 + 2 * numElements.Item2;
			// Each line creates two points, so 100 points plus 100 lines gives 100 + 2*100 = 300,
			// which is still accepted; one more point triggers the warning.
			if (numNodes > 300)
			{
				// cancel operation and message box
				if (MessageBox.Show("Es werden durch den Import mehr als 300 Punkte erzeugt. Hierdurch kann die Leistung von Pollux deutlich reduziert werden. Es wird daher empfohlen, die dxf-Datei zuvor zu vereinfachen.\n\nMöchten Sie den Import trotzdem ausführen?", "Hohe Anzahl von Elementen", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning) != MessageBoxResult.Yes)
					return;
			}

			// get scale factor
			double scaleFactorValue = 1.0;
            try
            {
                // TryParse does not throw on bad text; it returns false and sets the value to 0,
                // so invalid input is caught by the positive check below instead.
                double.TryParse(scaleFactor.Text, out scaleFactorValue);
            }

            catch (Exception)
			{
				MessageBox.Show("Bitte geben Sie einen gültigen Wert als Skalierungsfaktor an", "Ungültiger Skalierungsfaktor", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			// test if value is positive
			if (scaleFactorValue <= 0.0)
            {
				MessageBox.Show("Bitte geben Sie einen gültigen Wert als Skalierungsfaktor an", "Ungültiger Skalierungsfaktor", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			// load dxf file
			this.dxfImporter.LoadDxfElements(blocks, nodes, edges, selectedLayers, moveToCenter, scaleFactorValue);

			// close the window
			this.Close();
		}

		/// <summary>
		/// Cancel the dxf import after the cancel button ha been clicked.
		/// </summary>
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Wired to both Checked and Unchecked, so it copies the current state to every layer
		/// checkbox.
		/// </summary>
		private void chkAllLayers_Checked(object sender, RoutedEventArgs e)
		{
			// get value
			bool state = chkAllLayers.IsChecked == true;

			// set value for all checkboxes
			foreach (Object o in LayerPanel.Children)
			{
				if (o is CheckBox) (o as CheckBox).IsChecked = state;
			}
		}

		/// <summary>
		/// Update the layer list if the block flag has changed.
		/// </summary>
		private void chkBlocks_Checked(object sender, RoutedEventArgs e)
		{
			UpdateLayerList();
		}

		/// <summary>
		/// Update the layer list if the node flag has changed.
		/// </summary>
		private void radioNodes_Checked(object sender, RoutedEventArgs e)
		{
			// All three radio buttons share this handler; only Checked is wired, which fires on
			// each switch of the group.
			UpdateLayerList();
		}
	}
}
