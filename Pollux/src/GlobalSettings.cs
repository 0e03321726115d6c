/*
 * Keeps a single, lazily created copy of the persisted user settings and exposes them as
 * properties that the Xceed property grid shows with German labels in a fixed order. Each setter
 * updates its field, writes the value to Properties.Settings.Default and raises a change
 * notification. The store's PropertyChanged handler then saves and reloads every field, and
 * isLoading stops that reload from saving again or from triggering the rules that switch off the
 * partner in each ask/auto pair. BackupValues and ResetFromBackup let a caller take a snapshot of
 * all values and later restore it through the setters.
 */
using System.ComponentModel;
using Util;

namespace Pollux
{
    /// <summary>
    /// Class GlobalSettings managing application wide settings 
    /// </summary>
    class GlobalSettings: Util.PropertyChanged.ModelBase
    {
        private static GlobalSettings mInstance;

        /// <summary>
        /// Created on first access and reused afterwards; the private constructor makes this the
        /// only way to get an instance.
        /// </summary>
        public static GlobalSettings Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new GlobalSettings();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// The handler is attached only after the first load, so copying the initial values in
        /// neither saves the store nor starts a nested reload.
        /// </summary>
        private GlobalSettings()
        {
            LoadSettings();

            Pollux.Properties.Settings.Default.PropertyChanged += Settings_PropertyChanged;
        }


        /// <summary>
        /// Snapshot filled by BackupValues. Until that has been called, these hold the type
        /// defaults (0, false and the default NormType), and ResetFromBackup would restore those.
        /// </summary>
        private double backupMeshSize;
        private bool backupIsBackgroundGridVisible;
        private double backupBackgroundGridSize;
        private double backupLinesplitMaxSegmentLength;
        private double backupVectortextGridSize;
        private bool backupAskForCleanupBeforeCalculation;
        private bool backupAutoCleanupBeforeCalculation;
        private bool backupAskForSaveBeforeCalculation;
        private bool backupAutoSaveBeforeCalculation;
        private NormType backupDefaultNormType;

        /// <summary>
        /// Reads the fields directly, so taking a snapshot writes nothing to the store and raises
        /// no notifications.
        /// </summary>
        public void BackupValues()
        {
            backupMeshSize = mMeshSize;
            backupIsBackgroundGridVisible = mIsBackgroundGridVisible;
            backupBackgroundGridSize = mBackgroundGridSize;
            backupLinesplitMaxSegmentLength = mLinesplitMaxSegmentLength;
            backupVectortextGridSize = mVectortextGridSize;
            backupAskForCleanupBeforeCalculation = mAskForCleanupBeforeCalculation;
            backupAutoCleanupBeforeCalculation = mAutoCleanupBeforeCalculation;
            backupAskForSaveBeforeCalculation = mAskForSaveBeforeCalculation;
            backupAutoSaveBeforeCalculation = mAutoSaveBeforeCalculation;
            backupDefaultNormType = mDefaultNormType;
        }

        /// <summary>
        /// Restores through the properties, so each changed value is written to the store, saved by
        /// the handler and announced, while unchanged ones are skipped. Order matters for the
        /// ask/auto pairs: a snapshot with Ask=true and Auto=true ends as Ask=false, Auto=true,
        /// because setting Ask clears Auto and then setting Auto clears Ask.
        /// </summary>
        public void ResetFromBackup()
        {
            MeshSize = backupMeshSize;
            IsBackgroundGridVisible = backupIsBackgroundGridVisible;
            BackgroundGridSize = backupBackgroundGridSize;
            LinesplitMaxSegmentLength = backupLinesplitMaxSegmentLength;
            VectortextGridSize = backupVectortextGridSize;
            AskForCleanupBeforeCalculation = backupAskForCleanupBeforeCalculation;
            AutoCleanupBeforeCalculation = backupAutoCleanupBeforeCalculation;
            AskForSaveBeforeCalculation = backupAskForSaveBeforeCalculation;
            AutoSaveBeforeCalculation = backupAutoSaveBeforeCalculation;
            DefaultNormType = backupDefaultNormType;
        }

        /// <summary>
        /// Runs for every change the store reports, including the writes made by this class's
        /// setters. Outside a load it saves the store at once, so each edit is kept right away. The
        /// reload that follows copies back values that other code wrote to the store; values this
        /// class just wrote already equal their fields and are skipped.
        /// </summary>
        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!isLoading)
            {
                Pollux.Properties.Settings.Default.Save();
            }

            LoadSettings();
        }

        /// <summary>
        /// True only while LoadSettings copies values in. It stops the handler from saving and
        /// stops the ask/auto setters from clearing their partner, so if the store holds both flags
        /// of a pair as true, both stay true.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Copies every value from the store through the setters. Changed values raise
        /// notifications and write the same value back to the store; unchanged ones are skipped by
        /// the setters' equality checks.
        /// </summary>
        private void LoadSettings()
        {
            isLoading = true;

            MeshSize = Pollux.Properties.Settings.Default.TriangleMeshSize;
            IsBackgroundGridVisible = Pollux.Properties.Settings.Default.IsBackgroundGridVisible;
            BackgroundGridSize = Pollux.Properties.Settings.Default.BackgroundGridSize;
            LinesplitMaxSegmentLength = Pollux.Properties.Settings.Default.LinesplitMaxSegmentLength;
            VectortextGridSize = Pollux.Properties.Settings.Default.VectortextGridSize;
            AskForCleanupBeforeCalculation = Pollux.Properties.Settings.Default.ShowCleanupReminderBeforeCalculation;
            AutoCleanupBeforeCalculation = Pollux.Properties.Settings.Default.AutoCleanupBeforeCalculation;
            AskForSaveBeforeCalculation = Pollux.Properties.Settings.Default.ShowSaveReminderBeforeCalculation;
            AutoSaveBeforeCalculation = Pollux.Properties.Settings.Default.AutoSaveBeforeCalculation;
            DefaultNormType = Pollux.Properties.Settings.Default.DefaultNormType;

            isLoading = false;
        }

        [DisplayName("Kantenlänge Netzgenerator (m)")]
        [Description("Minimale Kantenlänge (in m), die bei der Erzeugung des Netzes verwendet wird")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(1)]
        public double MeshSize
        {
            get
            {
                return mMeshSize;
            }
            set
            {
                if (mMeshSize != value)
                {
                    // The field is set before the store is written, because that write fires the
                    // handler's reload. The reload then finds the field already equal to the
                    // stored value and does not run this setter again. The same order is used in
                    // every setter below.
                    mMeshSize = value;
                    Pollux.Properties.Settings.Default.TriangleMeshSize = mMeshSize;
                    OnPropertyChanged("MeshSize", value);
                }
            }
        }

        [DisplayName("Kantenunterteilung (m)")]
        [Description("Legt die maximale Länge (in m) fest, bei der eine Kante zur Simulation von Kantenlagern oder -lasten unterteilt wird")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(2)]
        public double LinesplitMaxSegmentLength
        {
            get
            {
                return mLinesplitMaxSegmentLength;
            }
            set
            {
                if (mLinesplitMaxSegmentLength != value)
                {
                    mLinesplitMaxSegmentLength = value;
                    Pollux.Properties.Settings.Default.LinesplitMaxSegmentLength = mLinesplitMaxSegmentLength;
                    OnPropertyChanged("LinesplitMaxSegmentLength", value);
                }
            }
        }

        [DisplayName("Hintergrundraster anzeigen")]
        [Description("Definiert, ob das Hintergrundraster in der S<ystem- und Ergebnisansicht angezeigt werden soll")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(3)]
        public bool IsBackgroundGridVisible
        {
            get
            {
                return mIsBackgroundGridVisible;
            }
            set
            {
                if (mIsBackgroundGridVisible != value)
                {
                    mIsBackgroundGridVisible = value;
                    Pollux.Properties.Settings.Default.IsBackgroundGridVisible = mIsBackgroundGridVisible;
                    OnPropertyChanged("IsBackgroundGridVisible", value);
                }
            }
        }

        [DisplayName("Größe des Hintergrundrasters (m)")]
        [Description("Legt die Linienabstände (in m) des Hintergrundrasters fest")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(4)]
        public double BackgroundGridSize
        {
            get
            {
                return mBackgroundGridSize;
            }
            set
            {
                if (mBackgroundGridSize != value)
                {
                    mBackgroundGridSize = value;
                    Pollux.Properties.Settings.Default.BackgroundGridSize = mBackgroundGridSize;
                    OnPropertyChanged("BackgroundGridSize", value);
                }
            }
        }

        /// <summary>
        /// Stored as given, with no range check here; the description tells users that 0 shows all
        /// values.
        /// </summary>
        [DisplayName("Abstand der Labels in der Ergebnisansicht (m)")]
        [Description("Abstand (horizontal und vertikal), in dem die Labels in der Ergebnisansicht angezeigt werden. Je kleiner der Wert, desto mehr Werte werden angezeigt. Geben Sie 0 ein, um alle Werte anzeigen zu lassen.")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(5)]
        public double VectortextGridSize
        {
            get
            {
                return mVectortextGridSize;
            }
            set
            {
                if (mVectortextGridSize != value)
                {
                    mVectortextGridSize = value;
                    Pollux.Properties.Settings.Default.VectortextGridSize = mVectortextGridSize;
                    OnPropertyChanged("VectortextGridSize", value);
                }
            }
        }

        #region Calculation

        /// <summary>
        /// Orders 20 to 23 place the save pair before the cleanup pair in the grid.
        /// </summary>
        [DisplayName("Beim Berechnen nach Bereinigung fragen")]
        [Description("Definiert, ob vor jeder Berechnung abgefragt wird, ob eine Bereinigung durchgeführt werden soll.")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(22)]
        public bool AskForCleanupBeforeCalculation
        {
            get
            {
                return mAskForCleanupBeforeCalculation;
            }
            set
            {
                if (mAskForCleanupBeforeCalculation != value)
                {
                    mAskForCleanupBeforeCalculation = value;
                    Pollux.Properties.Settings.Default.ShowCleanupReminderBeforeCalculation = mAskForCleanupBeforeCalculation;
                    OnPropertyChanged("AskForCleanupBeforeCalculation", value);
                    // Ask and auto exclude each other during user edits. Example: Ask=false and
                    // Auto=true, then Ask is set to true, so Auto becomes false. Auto's setter
                    // only clears Ask when Auto is true, so the chain stops there.
                    if (mAskForCleanupBeforeCalculation && !isLoading)
                    {
                        AutoCleanupBeforeCalculation = false;
                    }
                }
            }
        }

        [DisplayName("Vor der Berechnung automatisch bereinigen")]
        [Description("Definiert, ob vor jeder Berechnung automatisch eine Bereinigung durchgeführt wird.")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(23)]
        public bool AutoCleanupBeforeCalculation
        {
            get
            {
                return mAutoCleanupBeforeCalculation;
            }
            set
            {
                if (mAutoCleanupBeforeCalculation != value)
                {
                    mAutoCleanupBeforeCalculation = value;
                    Pollux.Properties.Settings.Default.AutoCleanupBeforeCalculation = mAutoCleanupBeforeCalculation;
                    OnPropertyChanged("AutoCleanupBeforeCalculation", value);
                    // Mirror of the rule in AskForCleanupBeforeCalculation: switching automatic
                    // cleanup on turns the prompt off, except while loading.
                    if (mAutoCleanupBeforeCalculation && !isLoading)
                    {
                        AskForCleanupBeforeCalculation = false;
                    }
                }
            }
        }


        [DisplayName("Beim Berechnen nach Speichern fragen")]
        [Description("Definiert, ob vor jeder Berechnung abgefragt wird, ob das Projekt gespeichert werden soll.")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(20)]
        public bool AskForSaveBeforeCalculation
        {
            get
            {
                return mAskForSaveBeforeCalculation;
            }
            set
            {
                if (mAskForSaveBeforeCalculation != value)
                {
                    mAskForSaveBeforeCalculation = value;
                    Pollux.Properties.Settings.Default.ShowSaveReminderBeforeCalculation = mAskForSaveBeforeCalculation;
                    OnPropertyChanged("AskForSaveBeforeCalculation", value);
                    // Same exclusion for the save pair: switching the prompt on turns automatic
                    // saving off, except while loading.
                    if (mAskForSaveBeforeCalculation && !isLoading)
                    {
                        AutoSaveBeforeCalculation = false;
                    }
                }
            }
        }

        [DisplayName("Vor der Berechnung automatisch speichern")]
        [Description("Definiert, ob das Projekt vor jeder Berechnung automatisch gespeichert werden soll.")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(21)]
        public bool AutoSaveBeforeCalculation
        {
            get
            {
                return mAutoSaveBeforeCalculation;
            }
            set
            {
                if (mAutoSaveBeforeCalculation != value)
                {
                    mAutoSaveBeforeCalculation = value;
                    Pollux.Properties.Settings.Default.AutoSaveBeforeCalculation = mAutoSaveBeforeCalculation;
                    OnPropertyChanged("AutoSaveBeforeCalculation", value);
                    // Switching automatic saving on turns the save prompt off, except while
                    // loading.
                    if (mAutoSaveBeforeCalculation && !isLoading)
                    {
                        AskForSaveBeforeCalculation = false;
                    }
                }
            }
        }

        #endregion


        #region New Project

        /// <summary>
        /// Unlike the ask/auto pairs, this value has no dependency on other settings.
        /// </summary>
        [DisplayName("Standardnorm für neue Projekte")]
        [Description("Legt fest, welche Norm standardmäßig beim anlegen neuer Projekte verwendet werden soll.")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(21)]
        public NormType DefaultNormType
        {
            get
            {
                return mDefaultNormType;
            }
            set
            {
                if (mDefaultNormType != value)
                {
                    mDefaultNormType = value;
                    Pollux.Properties.Settings.Default.DefaultNormType = mDefaultNormType;
                    OnPropertyChanged("DefaultNormType", value);
                }
            }
        }

        #endregion


        /// <summary>
        /// Backing fields that the setters compare against, so writes and notifications happen only
        /// for real changes.
        /// </summary>
        private double mMeshSize;
        private double mLinesplitMaxSegmentLength;
        private bool mIsBackgroundGridVisible;
        private double mBackgroundGridSize;
        private double mVectortextGridSize;
        private bool mAskForCleanupBeforeCalculation;
        private bool mAutoCleanupBeforeCalculation;
        private bool mAskForSaveBeforeCalculation;
        private bool mAutoSaveBeforeCalculation;
        private NormType mDefaultNormType;

    }
}
