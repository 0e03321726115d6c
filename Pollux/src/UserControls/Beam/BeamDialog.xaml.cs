/*
 * A WPF dialog for describing a beam cross-section and building a BeamModel from it. In graphical
 * mode, each dimension setter raises PropertyChanged and calls Calculate. Calculate picks a
 * formula from the checked shape radio button and writes Iy and A. In free mode, Iy and A are
 * typed directly and Calculate does nothing. SetBeam preloads an existing model before the dialog
 * is used. On submit the input is validated and written back into Beam; cancel sets Beam to null;
 * both close the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using DataModel;
using Util;

namespace Pollux.UserControls.Beam
{
    /// <summary>
    /// Interaction logic for BeamDialog.xaml
    /// </summary>
    public partial class BeamDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Initial concrete class key. Submit looks it up with GetConcreteclassByName and refuses
        /// to build the beam when no class matches.
        /// </summary>
        private string mBeamConcreteClass = "C2025";

        public BeamDialog()
        {
            InitializeComponent();
            // ConcreteClasses raises no PropertyChanged, so it is filled before DataContext is
            // set; bindings then see the dictionary when they first evaluate.
            this.ConcreteClasses = Betonfestigkeiten.ConcreteClassDictionary;
            // XAML bindings resolve against this window's own properties.
            this.DataContext = this;
        }

        public Dictionary<string, string> ConcreteClasses { get; private set; }

        public string BeamConcreteClass
        {
            get { return mBeamConcreteClass; }
            set
            {
                // Only a real change notifies, unlike the dimension setters below, which always
                // notify and recalculate.
                if (mBeamConcreteClass != value)
                {
                    mBeamConcreteClass = value;
                    OnPropertyChanged("BeamConcreteClass");
                }
            }
        }

        #region Beam Konstruktor
        private double mHoehe;
        public double Hoehe
        {
            get { return mHoehe; }
            // Notifies first, then Calculate updates Iy and A, which raise their own
            // notifications. The same pattern applies to all four dimensions.
            set
            {
                mHoehe = value;
                OnPropertyChanged("Hoehe");
                Calculate();
            }
        }

        private double mBreite;
        public double Breite
        {
            get { return mBreite; }
            set
            {
                mBreite = value;
                OnPropertyChanged("Breite");
                Calculate();
            }
        }
        private double mHoehe_Platte;
        public double Hoehe_Platte
        {
            get { return mHoehe_Platte; }
            set
            {
                mHoehe_Platte = value;
                OnPropertyChanged("Hoehe_Platte");
                Calculate();
            }
        }

        private double mBreite_Platte;
        public double Breite_Platte
        {
            get { return mBreite_Platte; }
            set
            {
                mBreite_Platte = value;
                OnPropertyChanged("Breite_Platte");
                Calculate();
            }
        }
        private double mIy;
        public double Iy
        {
            get { return mIy; }
            // Written by Calculate in graphical mode and by SetBeam in free mode. This setter and
            // the one for A do not call Calculate, so setting the results never triggers another
            // recalculation.
            set
            {
                mIy = value;
                OnPropertyChanged("Iy");
            }
        }

        private double mA;
        public double A
        {
            get { return mA; }
            set
            {
                mA = value;
                OnPropertyChanged("A");
            }
        }
        #endregion
        #region INotify
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        public BeamModel Beam { get; private set; }

        private void Calculate()
        {
            // In free mode Iy and A are user values, and recomputing them from hidden dimensions
            // would overwrite them.
            if (btnInputModeFree.IsChecked == true) { return; }
            #region balken
            if (radioBalken.IsChecked == true)
            {
                // Rectangle: Iy = b·h³/12 and A = b·h, rounded to two decimals. For example, b =
                // 20 and h = 40 give Iy = 106666.67 and A = 800.
                Iy = Math.Round(mBreite * mHoehe * mHoehe * mHoehe / 12, 2);
                A = Math.Round(mBreite * mHoehe, 2);
                return;
            }
            #endregion
            #region umgekehrter zaun
            if (radioUZ.IsChecked == true)
            {
                // ys is the centroid height measured from the bottom of the web. It is the
                // area-weighted mean of the web centroid (h/2) and the plate centroid (h + hp/2).
                // For example, h = 40, b = 20, hp = 10, bp = 60: (16000 + 27000) / 1400 ≈ 30.71.
                // If the total area is zero this is 0/0 = NaN, which submit rejects.
                var ys = (0.5 * mHoehe * mHoehe * mBreite + (mHoehe + mHoehe_Platte / 2) * mHoehe_Platte * mBreite_Platte) / (mHoehe * mBreite + mHoehe_Platte * mBreite_Platte);
                var I_Balken = mBreite * mHoehe * mHoehe * mHoehe / 12;
                var I_Platte = mBreite_Platte * mHoehe_Platte * mHoehe_Platte * mHoehe_Platte / 12;
                Iy = Math.Round(I_Balken + I_Platte + Math.Pow(ys - mHoehe / 2, 2) * mBreite * mHoehe + Math.Pow(ys - (mHoehe + mHoehe_Platte / 2), 2) * mBreite_Platte * mHoehe_Platte, 2);
                A = Math.Round(mBreite * mHoehe + mHoehe_Platte * mBreite_Platte, 2);
                return;
            }
            #endregion
            #region zaun
            if (radioUeZ.IsChecked == true)
            {
                // The formulas are the same as in the branch above, so both plated shapes give
                // equal Iy and A for equal inputs. They differ only in which drawing the radio
                // handlers show.
                var ys = (0.5 * mHoehe * mHoehe * mBreite + (mHoehe + mHoehe_Platte / 2) * mHoehe_Platte * mBreite_Platte) / (mHoehe * mBreite + mHoehe_Platte * mBreite_Platte);
                var I_Balken = mBreite * mHoehe * mHoehe * mHoehe / 12;
                var I_Platte = mBreite_Platte * mHoehe_Platte * mHoehe_Platte * mHoehe_Platte / 12;
                Iy = Math.Round(I_Balken + I_Platte + Math.Pow(ys - mHoehe / 2, 2) * mBreite * mHoehe + Math.Pow(ys - (mHoehe + mHoehe_Platte / 2), 2) * mBreite_Platte * mHoehe_Platte, 2);
                A = Math.Round(mBreite * mHoehe + mHoehe_Platte * mBreite_Platte, 2);
            }
            #endregion
        }
        #region radioButton Check
        /// <summary>
        /// Hides both plate drawings and the plate inputs. The plate values remain in their fields,
        /// and submit still copies them into the model in graphical mode. Calculate runs again
        /// because the active formula has changed.
        /// </summary>
        private void radioBalken_Checked(object sender, RoutedEventArgs e)
        {
            Balken.Visibility = System.Windows.Visibility.Visible;
            Txt_h_Balken.Visibility = System.Windows.Visibility.Visible;
            Txt_b_Balken.Visibility = System.Windows.Visibility.Visible;
            Arrow_b_Balken.Visibility = System.Windows.Visibility.Visible;
            Arrow_h_Balken.Visibility = System.Windows.Visibility.Visible;

            UZ.Visibility = System.Windows.Visibility.Hidden;
            Txt_b_Plat_o.Visibility = System.Windows.Visibility.Hidden;
            Txt_h_Plat_o.Visibility = System.Windows.Visibility.Hidden;
            Arrow_h_Plat_o.Visibility = System.Windows.Visibility.Hidden;
            Arrow_b_Plat_o.Visibility = System.Windows.Visibility.Hidden;

            UeZ.Visibility = System.Windows.Visibility.Hidden;
            Txt_b_Plat_u.Visibility = System.Windows.Visibility.Hidden;
            Txt_h_Plat_u.Visibility = System.Windows.Visibility.Hidden;
            Arrow_h_Plat_u.Visibility = System.Windows.Visibility.Hidden;
            Arrow_b_Plat_u.Visibility = System.Windows.Visibility.Hidden;
            Txt_b_Plat_o_Copy.Visibility = System.Windows.Visibility.Hidden;
            Txt_b_Plat_o_Copy1.Visibility = System.Windows.Visibility.Hidden;
            input_textBox_h_Platte.Visibility = System.Windows.Visibility.Hidden;
            input_textBox_b_Platte.Visibility = System.Windows.Visibility.Hidden;
            input_textBox_cm3.Visibility = System.Windows.Visibility.Hidden;
            input_textBox_cm4.Visibility = System.Windows.Visibility.Hidden;
            Calculate();
        }
        /// <summary>
        /// Shows the web together with the UZ plate drawing and its labels, hides the UeZ parts,
        /// and enables the plate inputs before recalculating.
        /// </summary>
        private void radioUZ_Checked(object sender, RoutedEventArgs e)
        {
            Balken.Visibility = System.Windows.Visibility.Visible;
            UZ.Visibility = System.Windows.Visibility.Visible;
            Txt_b_Plat_o.Visibility = System.Windows.Visibility.Visible;
            Txt_h_Plat_o.Visibility = System.Windows.Visibility.Visible;
            Arrow_h_Plat_o.Visibility = System.Windows.Visibility.Visible;
            Arrow_b_Plat_o.Visibility = System.Windows.Visibility.Visible;

            UeZ.Visibility = System.Windows.Visibility.Hidden;
            Txt_b_Plat_u.Visibility = System.Windows.Visibility.Hidden;
            Txt_h_Plat_u.Visibility = System.Windows.Visibility.Hidden;
            Arrow_h_Plat_u.Visibility = System.Windows.Visibility.Hidden;
            Arrow_b_Plat_u.Visibility = System.Windows.Visibility.Hidden;
            Txt_b_Plat_o_Copy.Visibility = System.Windows.Visibility.Visible;
            Txt_b_Plat_o_Copy1.Visibility = System.Windows.Visibility.Visible;
            input_textBox_h_Platte.Visibility = System.Windows.Visibility.Visible;
            input_textBox_b_Platte.Visibility = System.Windows.Visibility.Visible;
            input_textBox_cm3.Visibility = System.Windows.Visibility.Visible;
            input_textBox_cm4.Visibility = System.Windows.Visibility.Visible;
            Calculate();
        }
        /// <summary>
        /// The mirror of the handler above: the UeZ plate drawing is shown, the UZ parts are
        /// hidden, and the plate inputs stay visible.
        /// </summary>
        private void radioUeZ_Checked(object sender, RoutedEventArgs e)
        {
            Balken.Visibility = System.Windows.Visibility.Visible;
            UZ.Visibility = System.Windows.Visibility.Hidden;
            Txt_b_Plat_o.Visibility = System.Windows.Visibility.Hidden;
            Txt_h_Plat_o.Visibility = System.Windows.Visibility.Hidden;
            Arrow_h_Plat_o.Visibility = System.Windows.Visibility.Hidden;
            Arrow_b_Plat_o.Visibility = System.Windows.Visibility.Hidden;

            UeZ.Visibility = System.Windows.Visibility.Visible;
            Txt_b_Plat_u.Visibility = System.Windows.Visibility.Visible;
            Txt_h_Plat_u.Visibility = System.Windows.Visibility.Visible;
            Arrow_h_Plat_u.Visibility = System.Windows.Visibility.Visible;
            Arrow_b_Plat_u.Visibility = System.Windows.Visibility.Visible;
            Txt_b_Plat_o_Copy.Visibility = System.Windows.Visibility.Visible;
            Txt_b_Plat_o_Copy1.Visibility = System.Windows.Visibility.Visible;
            input_textBox_h_Platte.Visibility = System.Windows.Visibility.Visible;
            input_textBox_b_Platte.Visibility = System.Windows.Visibility.Visible;
            input_textBox_cm3.Visibility = System.Windows.Visibility.Visible;
            input_textBox_cm4.Visibility = System.Windows.Visibility.Visible;
            Calculate();
        }
        #endregion

        private void btnCancelDialog_Click(object sender, RoutedEventArgs e)
        {
            // Clearing Beam leaves it null after a cancel, even if SetBeam had supplied a model.
            Beam = null;
            this.Close();
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // A model passed to SetBeam is reused and edited in place. The model is created before
            // validation, so a refused submit still leaves a new, empty BeamModel in Beam.
            if(Beam == null) { Beam = new BeamModel(); }
            // Rejects NaN, zero and negative results. This covers a shape whose total area is
            // zero, where ys and Iy come out as NaN.
            if (!double.IsNaN(Iy) && !double.IsNaN(A) && Iy > 0 && A > 0)
            {
                // Free input is checked before the beam is changed, so a refused edit leaves it as
                // it was.
                if (btnInputModeGraphics.IsChecked != true && !IsFreeInputValid())
                {
                    MessageBox.Show("Bitte geben Sie gültige Werte für Iy und A an, um den Balken zu Erstellen.",
                                    "Ungültige Werte", MessageBoxButton.OK);
                    return;
                }
                Beam.A = A;
                Beam.Iy = Iy;
                // A and Iy have already been written to Beam when this lookup runs. An unknown
                // class name shows a message and returns without closing the window.
                var bClass = Betonfestigkeiten.GetConcreteclassByName(mBeamConcreteClass);
                if(bClass == null)
                {
                    MessageBox.Show("Bitte wählen Sie eine gültige Betongüte aus, um den Balken zu erstellen", "Hinweis", MessageBoxButton.OK);
                    return;
                }
                Beam.BeamConcreteClass = bClass;

                #region beam Type
                // If no shape radio button is checked, BeamType keeps its previous value.
                if (radioBalken.IsChecked == true)
                {
                    Beam.BeamType = BeamType.Balken;
                }
                else if (radioUZ.IsChecked == true)
                {
                    Beam.BeamType = BeamType.UZ;
                }
                else if (radioUeZ.IsChecked == true)
                {
                    Beam.BeamType = BeamType.UeZ;
                }

                if (btnInputModeGraphics.IsChecked == true)
                {
                    Beam.BeamInputMode = BeamInputMode.Graphical;

                    Beam.BeamWidth = Breite;
                    Beam.BeamHeight = Hoehe;
                    Beam.PlateHeight = Hoehe_Platte;
                    Beam.PlateWidth = Breite_Platte;
                }
                else
                {
                    Beam.BeamInputMode = BeamInputMode.Free;
                    // Free mode stores only A and Iy. All dimensions are zeroed, so the model
                    // carries no shape geometry.
                    Beam.BeamWidth = Beam.BeamHeight = Beam.PlateWidth = Beam.PlateHeight = 0;
                }
                #endregion
                this.Close();
            }
            else
            {
                MessageBox.Show("Bitte geben Sie gültige Werte für Iy und A an, um den Balken zu Erstellen.", "Ungültige Werte", MessageBoxButton.OK);
            }
            
        }

        /// <summary>
        /// Only checks that both text boxes parse as doubles, with the current culture's parsing.
        /// Any exception returns false. The parsed numbers are discarded, and submit stores the A
        /// and Iy properties instead.
        /// </summary>
        private bool IsFreeInputValid()
        {
            try
            {
                double.Parse(this.Output_A.Text);
                double.Parse(this.Output_Iy.Text);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null argument is ignored. The order of steps matters: the concrete class is set first,
        /// then the shape radio button (its handler recalculates with the current dimensions), then
        /// the mode, and only then the values. In graphical mode each dimension setter recomputes
        /// Iy and A, so the last one gives the final result. In free mode A and Iy are assigned
        /// directly, and Calculate skips them.
        /// </summary>
        public void SetBeam(BeamModel beam)
        {
            if (beam == null) { return; }
            Beam = beam;
            BeamConcreteClass = Beam.BeamConcreteClass.ShortName;
            switch (beam.BeamType)
            {
                case BeamType.Balken:
                    radioBalken.IsChecked = true;
                    break;
                case BeamType.UeZ:
                    radioUeZ.IsChecked = true;
                    break;
                case BeamType.UZ:
                    radioUZ.IsChecked = true;
                    break;
            }
            SetUiMode(beam.BeamInputMode);
            if(Beam.BeamInputMode == BeamInputMode.Graphical)
            {
                Hoehe = Beam.BeamHeight;
                Breite = Beam.BeamWidth;
                Hoehe_Platte = beam.PlateHeight;
                Breite_Platte = beam.PlateWidth;
            }
            else
            {
                A = Beam.A;
                Iy = Beam.Iy;
            }
        }

        private void btnInputMode_Checked(object sender, RoutedEventArgs e)
        {
            // Returns while BeamGraphicsAndInputs is not yet assigned, as can happen when a
            // Checked event fires during InitializeComponent.
            if (this.BeamGraphicsAndInputs == null) { return; }
            if (sender == this.btnInputModeFree) { SetUiMode(BeamInputMode.Free); }
            else { SetUiMode(BeamInputMode.Graphical); }
        }

        /// <summary>
        /// Sets both toggle buttons explicitly so that only one mode is checked. Graphical mode
        /// shows the inputs, locks the output boxes and recalculates. Free mode collapses the
        /// inputs and unlocks the boxes, keeping the last Iy and A as starting values.
        /// </summary>
        private void SetUiMode(BeamInputMode mode)
        {
            if(mode == BeamInputMode.Graphical)
            {
                this.btnInputModeFree.IsChecked = false;
                this.btnInputModeGraphics.IsChecked = true;
                this.BeamGraphicsAndInputs.Visibility = System.Windows.Visibility.Visible;
                this.Output_Iy.IsReadOnly = true;
                this.Output_A.IsReadOnly = true;
                Calculate();
            }
            else
            {
                this.btnInputModeGraphics.IsChecked = false;
                this.btnInputModeFree.IsChecked = true;
                this.BeamGraphicsAndInputs.Visibility = System.Windows.Visibility.Collapsed;
                this.Output_Iy.IsReadOnly = false;
                this.Output_A.IsReadOnly = false;
            }
        }
    }
}
