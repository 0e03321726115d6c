/*
 * Code-behind for the main editor window: it wires the window's controls to the main view model,
 * the shared data manager, the view manager and the selection handler, and turns user input into
 * model changes. The constructor subscribes to collection and property notifications, so the
 * load-case tabs, the title, the norm radios and the toolbar buttons follow the shared state.
 * Window_Loaded initializes the view model and restores view settings, then defers backup
 * recovery, file association, command-line loading and license checks until the window has
 * rendered. The remaining handlers cover drawing-canvas zoom and pan, grid editing, geometry and
 * load-case creation, saving and loading, calculation, image export and DXF import.
 */
namespace Pollux
{
    using CentralDataManager;
    using DataModel;
    using DocWriter;
    using ImageLibrary;
    using Microsoft.Win32;
    using PxLicense;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using Dragablz;
    using MaterialDesignThemes.Wpf;
    using Pollux.SelectionHandler;
    using Pollux.UserControls;
    using Pollux.UserControls.Beam;
    using global::Util;
    using global::Util.Helpers;
    using Pollux.Util;
    using static DxfImport.DxfImporter;
    using DxfImport;

    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// View model created in the constructor and used as the DataContext; every model change
        /// from this window goes through it.
        /// </summary>
        private MainViewModel mMainVM;
        /// <summary>
        /// Created only for subscription licenses in RunFinalizingActions; stays null otherwise,
        /// which ValidateLicense checks before disabling it.
        /// </summary>
        private Timer licenseCheckTimer;
        /// <summary>
        /// Set when the system canvas raises Loaded, so it is null until then; the zoom, pan and
        /// sizing code depends on it.
        /// </summary>
        private MyZoomCanvas mSystemZoomCanvas;

        #region Zoom and Pan Control fields
        /// <summary>
        /// Point on the canvas that sat under the viewport centre when the last wheel zoom started;
        /// SystemScrollViewer_ScrollChanged uses it as a fallback anchor when no mouse anchor is
        /// pending.
        /// </summary>
        private Point? lastCenterPositionOnTarget;

        /// <summary>
        /// Canvas point under the mouse at the last wheel zoom; used once by
        /// SystemScrollViewer_ScrollChanged to keep that point under the cursor, then reset to
        /// null.
        /// </summary>
        private Point? lastMousePositionOnTarget;

        /// <summary>
        /// Viewer-relative position from the last middle-button drag step; non-null only while a
        /// pan is in progress.
        /// </summary>
        private Point? lastDragPoint;
        #endregion

        /// <summary>
        /// Surface created by NeueFläche_Click and awaiting the result of its CreateSurfaceWindow;
        /// csw_Closed removes it again if that window did not succeed.
        /// </summary>
        private SurfaceModel addedSurface;

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Maps each load-case combination to its tab so the tab can be found again when the
        /// combination is removed from the view model.
        /// </summary>
        private Dictionary<LastfallKombination, TabItem> LfkToTabitemDict = new Dictionary<LastfallKombination, TabItem>();
        /// <summary>
        /// Maps each load case to its editor tab for removal; Dictionary.Add throws if the same
        /// load case is added twice.
        /// </summary>
        private Dictionary<Lastfall, TabItem> LastfallToTabitemDict = new Dictionary<Lastfall, TabItem>();
        private Dictionary<int, UserControls.ResultVisuals.ResultTriangle> IDResultvisualDict = new Dictionary<int, UserControls.ResultVisuals.ResultTriangle>();


        public MainWindow()
        {
            // The view model and its collection subscriptions are set up before
            // InitializeComponent, so bindings resolve against a ready DataContext when the XAML
            // is loaded.
            mMainVM = new MainViewModel(this);
            mMainVM.Lastfälle.CollectionChanged += Lastfälle_CollectionChanged;
            mMainVM.LastfallKombinationen.CollectionChanged += LastfallKombinationen_CollectionChanged;
            DataContext = mMainVM;

            // ViewManager is a shared singleton; this window mirrors its cursor position, canvas
            // size and label visibility.
            ViewManager.Instance.PropertyChanged += ViewManager_PropertyChanged;

            InitializeComponent();

            var windowPreferences = new WindowPreferences();
            // Saved size, position and state are applied only when the stored preferences are
            // valid; otherwise the XAML defaults stay.
            if (windowPreferences.IsValid)
            {
                Height = windowPreferences.WindowHeight;
                Width = windowPreferences.WindowWidth;
                Top = windowPreferences.WindowTop;
                Left = windowPreferences.WindowLeft;
                WindowState = windowPreferences.WindowState;
            }

            //hack to shut down application when closed from updater
            Application.Current.MainWindow = this;
            // With OnMainWindowClose, closing this window ends the application even while other
            // windows are still open.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;


            // Each snackbar message is shown for 1500 ms before the queue moves to the next one.
            var messageQueue = new SnackbarMessageQueue(TimeSpan.FromMilliseconds(1500));
           
            PolluxSnackbar.MessageQueue = messageQueue;

            // Keeps the title bar and the norm radio buttons in sync with the shared input data.
            DataManager.Instance.Input.PropertyChanged += DataManagerInput_PropertyChanged;
            SelectionHandler.SelectionHandler.SelectedObjects.CollectionChanged += SelectedObjects_CollectionChanged;

            // Needed to enable or disable the selection-dependent toolbar buttons as the selection
            // changes.
            SetupEvents();
        }

        /// <summary>
        /// The move, bearing, load and delete buttons are enabled exactly when at least one object
        /// is selected, and disabled again when the selection becomes empty.
        /// </summary>
        private void SelectedObjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SelectionHandler.SelectionHandler.SelectedObjects.Count > 0)
            {
                btnMoveSelected.IsEnabled = true;
                btnAddBearingtoSelected.IsEnabled = true;
                btnAddLoadToSelected.IsEnabled = true;
                btnDeleteSelection.IsEnabled = true;
            }
            else
            {
                btnMoveSelected.IsEnabled = false;
                btnAddBearingtoSelected.IsEnabled = false;
                btnAddLoadToSelected.IsEnabled = false;
                btnDeleteSelection.IsEnabled = false;
            }
        }

        private void SetupEvents()
        {
            PolluxEvents.Instance.OnDragSelectionFinished += Instance_OnDragSelectionFinished;
        }

        /// <summary>
        /// Converts the drag rectangle from screen pixels into model coordinates: it removes the
        /// zoom first, then the visual translation, then the drawing scale. Example: zoom 2,
        /// translate X 10, scale 5 maps x1 = 120 to 60, then 50, then 10. Each corner goes through
        /// the same three steps, so the rectangle's orientation is kept.
        /// </summary>
        private void Instance_OnDragSelectionFinished(object source, PolluxEventArgs e)
        {
            var x1 = e.X1;
            var y1 = e.Y1;
            var x2 = e.X2;
            var y2 = e.Y2;

            // The steps must run in this order: the translation is in unzoomed canvas pixels, and
            // the scale factor converts canvas pixels into model units.
            x1 /= ViewManager.Instance.CurrentSystemZoomLevel;
            y1 /= ViewManager.Instance.CurrentSystemZoomLevel;
            x2 /= ViewManager.Instance.CurrentSystemZoomLevel;
            y2 /= ViewManager.Instance.CurrentSystemZoomLevel;

            x1 -= ViewManager.Instance.VisualTranslateX;
            y1 -= ViewManager.Instance.VisualTranslateY;
            x2 -= ViewManager.Instance.VisualTranslateX;
            y2 -= ViewManager.Instance.VisualTranslateY;
            
            x1 /= ViewManager.Instance.ScaleFactor;
            y1 /= ViewManager.Instance.ScaleFactor;
            x2 /= ViewManager.Instance.ScaleFactor;
            y2 /= ViewManager.Instance.ScaleFactor;

            // The converted corners go to the selection handler, which picks up objects inside the
            // rectangle; the console line only echoes the values.
            SelectionHandler.SelectionHandler.AddDragSelection(x1, y1, x2, y2);
            Console.WriteLine($"x1: {x1} y1: {y1} x2: {x2} y2: {y2}");
        }

        /// <summary>
        /// Lädt die gespeicherten Darstellungseinstellungen.
        /// </summary>
        private void LoadViewSettings()
        {
            #region Auflager- & Lastvisualisierung
            // Each stored choice is replayed through the matching menu handler, so the check
            // marks, the ViewManager state and the saved setting change together in one place.
            var bearingVisualization = Properties.Settings.Default.BearingIconVisualization;
            if (bearingVisualization == BearingVisualizationType.Graphik)
            {
                menuBearingVisualization_Click(menuBearingVisualizationGraphics, null);
            }
            else if (bearingVisualization == BearingVisualizationType.Symbol)
            {
                menuBearingVisualization_Click(menuBearingVisualizationIcon, null);
            }
            else if (bearingVisualization == BearingVisualizationType.None)
            {
                menuBearingVisualization_Click(menuBearingVisualizationNone, null);
            }

            var loadVisualization = Properties.Settings.Default.LoadIconVisualization;
            if (loadVisualization == LoadVisualizationType.Graphic)
            {
                menuLoadvisualization_Click(menuLoadvisualizationGraphics, null);
            }
            else if (loadVisualization == LoadVisualizationType.Icon)
            {
                menuLoadvisualization_Click(menuLoadvisualizationIcon, null);
            }
            else if (loadVisualization == LoadVisualizationType.None)
            {
                menuLoadvisualization_Click(menuLoadvisualizationNone, null);
            }

            // Setting these raises ViewManager_PropertyChanged, which saves only when the value
            // differs from the stored setting, so restoring them writes nothing back.
            ViewManager.Instance.IsNodeLabelVisible = Properties.Settings.Default.IsNodeLabelVisible;
            ViewManager.Instance.IsEdgeLabelVisible = Properties.Settings.Default.IsEdgeLabelVisible;
            #endregion
        }

        /// <summary>
        /// Only the file name and the norm are handled; all other input property changes are
        /// ignored.
        /// </summary>
        private void DataManagerInput_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DataInput.CurrentFileName))
            {
                var filename = DataManager.Instance.Input.CurrentFileName;
                // An empty file name means an unsaved project, shown as a new file; otherwise only
                // the file name without its folder goes into the title.
                if (filename == string.Empty)
                {
                    this.Title = "Pollux FE 2.5 - (Neue Datei)";
                }
                else
                {
                    this.Title = "Pollux FE 2.5 - " + System.IO.Path.GetFileName(filename);
                }
            }

            if (e.PropertyName == nameof(DataInput.CurrentNorm))
            {
                // A radio button is checked only when it is not already, so a norm set by
                // radioNormEU_Checked does not loop back through that handler.
                if (DataManager.Instance.Input.CurrentNorm.Type == NormType.EUROCODE)
                {
                    if (radioNormEU.IsChecked == false)
                    {
                        radioNormEU.IsChecked = true;
                    }
                }
                else if (DataManager.Instance.Input.CurrentNorm.Type == NormType.NAD)
                {
                    if (radioNormDE.IsChecked == false)
                    {
                        radioNormDE.IsChecked = true;
                    }
                }
                else if (DataManager.Instance.Input.CurrentNorm.Type == NormType.NAO)
                {
                    if (radioNormAT.IsChecked == false)
                    {
                        radioNormAT.IsChecked = true;
                    }
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is initialized before the view settings are restored, so the replayed
            // menu handlers act on a ready model.
            mMainVM.Initialize();

            LoadViewSettings();

            // wir warten auf einen UI zyklus und rufen die Updateroutine und Backupabfrage auf
            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                // Queued at Loaded priority, this runs after the current layout pass, so the
                // update check and the dialogs open over a window that is already on screen.
                RunFinalizingActions();
            }));
        }

        /// <summary>
        /// Hier werden jene Aktionen ausgeführt, die erst nach dem Start des GUIs gemacht werden sollen
        /// </summary>
        private void RunFinalizingActions()
        {
            // The updater is started first, before any recovery or file-association prompt.
            SquirrelUpdater.OwnerWindow = this;
            var updater = new SquirrelUpdater();
            updater.DoUpdate();

            // ab hier läuft alles im UI Threat

            bool skipCmdFile = false;
            // A false flag here makes the window offer to restore the last backup, and only a Yes
            // answer loads it.
            if (!Pollux.Properties.Settings.Default.DidExitWithoutError)
            {
                // in diesem Fall wurde beim letztem mal das Programm entweder abgestürzt oder mittels TaskManager beendet
                // wir bieten an, das letzte mal gespeicherte Backup wieder einzulesen.
                var result = MessageBox.Show(this, "Anscheinend wurde das Programm nicht korrekt beendet. Soll versucht werden, den letzten Arbeitsstand wiederherzustellen?", "Backup Wiederherstellen", MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.Yes)
                {
                    // Once the backup is chosen, a command-line file must not be loaded over it,
                    // so the argument handling below is skipped.
                    skipCmdFile = true;
                    
                    // The backup load is queued rather than run at once, so it happens after the
                    // prompts below have finished and the dispatcher is idle again.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                    {
                        mMainVM.LoadBackup();
                    }));
                }
            }

            // danach rücksetzten des Flags
            // von nun an wird alles protokoliert bis das Program beendet wird
            Pollux.Properties.Settings.Default.DidExitWithoutError = true;
            // The flag is written and saved right away, before any further prompt, so it is
            // already on disk for the next start.
            Pollux.Properties.Settings.Default.Save();

            // Offers to register the project file extension only while it is not yet associated;
            // Cancel and No leave the registry unchanged.
            if (!RegistryHelper.IsFileTypeAssociated(PolluxFileHelper.PolluxFileExtension))
            {
                var result = MessageBox.Show(this, $"Momentan sind Pollux Projektdateien (*{PolluxFileHelper.PolluxFileExtension}) nicht mit Pollux verknüpft. Möchten Sie, dass {PolluxFileHelper.PolluxFileExtension}-Dateien in Zukunft standardmäßig mit Pollux geöffnet werden?", "Dateiverknüpfung", MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.Yes)
                {
                    RegistryHelper.EnsureAssociationsSet();
                }
            }

            // prüfen auf eingabeargumente

            if (!skipCmdFile) // wenn das letzte mal ein backup geladen wurde, dürfen die anderen eingabeargumente logischerweise nicht aktzeptiert werden
            {
                // Environment.GetCommandLineArgs includes the program path as its first entry; it
                // is checked like the others but does not match the project extension or .xml.
                var args = System.Environment.GetCommandLineArgs();
                var argumentFile = string.Empty;

                foreach (var arg in args)
                {
                    // Only the first argument that ends in the project extension or .xml and names
                    // an existing file is opened; missing files are logged and the search
                    // continues.
                    if ((arg.EndsWith(PolluxFileHelper.PolluxFileExtension) || arg.EndsWith(".xml")))
                    {
                        if (System.IO.File.Exists(arg))
                        {
                            logger.Info("Opening command line argument file");
                            argumentFile = arg;

                            //hier wird bewusst nur das erste File geöffnet, in Zukunft würde man die argumente in eine eigene Klasse extrahieren
                            break;
                        }
                        else
                        {
                            logger.Error("Command line argument file does not exist");
                        }
                    }
                }

                if (argumentFile != string.Empty)
                {
                    mMainVM.DeserializeFromXML(argumentFile);
                    // The file name is set after deserializing, which also updates the title bar
                    // through DataManagerInput_PropertyChanged.
                    DataManager.Instance.Input.CurrentFileName = argumentFile;
                }
            }

            //check license
            if (LicenseHandler.LicenseType == PolluxLicenseType.Subscription)
            {
                // Subscription licenses are checked again every 300000 ms (five minutes) as long
                // as the application runs.
                licenseCheckTimer = new Timer();
                licenseCheckTimer.Elapsed += LicenseCheckTimer_Elapsed;
                licenseCheckTimer.Interval = 300000; //5 minutes
                licenseCheckTimer.Enabled = true;
            }

            // Every license type gets one check at startup, whether or not the timer was started.
            ValidateLicense();
        }

        private void LicenseCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ValidateLicense();
        }

        /// <summary>
        /// Any state other than Valid disables the periodic timer, shows the handler's message for
        /// that state and ends the process with exit code 0, without the save prompt of
        /// Window_Closing.
        /// </summary>
        private void ValidateLicense()
        {
            var handler = new LicenseHandler();
            var state = handler.CheckLicense();
            if (state != LicenseState.Valid)
            {
                if (licenseCheckTimer != null)
                {
                    licenseCheckTimer.Enabled = false;
                }
                
                var message = handler.GetErrorMessageForLicenseState(state);
                MessageBox.Show(this, message, "Ungültige Lizenz", MessageBoxButton.OK, MessageBoxImage.Warning);

                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Routes ViewManager property changes: the cursor position goes to the status bar, a new
        /// required canvas size resizes the canvases, and label visibility is persisted.
        /// </summary>
        private void ViewManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewManager.CursorPosition))
            {
                var pt = ViewManager.Instance.CursorPosition;
                var text = $"{pt.X} / {pt.Y}";
                CursorPositionStatus.Content = text;
            }
            else if (e.PropertyName == nameof(ViewManager.RequiredCanvasSize))
            {
                //update canvas size
                if (mSystemZoomCanvas != null)
                {
                    // Uses the canvas's current size as the viewport size, so UpdateCanvasSizes
                    // only grows the canvas when the required size is larger.
                    UpdateCanvasSizes(new Size(mSystemZoomCanvas.ActualWidth, mSystemZoomCanvas.ActualHeight));
                }
            }
            else if (e.PropertyName == nameof(ViewManager.IsNodeLabelVisible))
            {
                // Saves only on a real change, so restoring the value from the settings does not
                // write them again.
                if (Properties.Settings.Default.IsNodeLabelVisible != ViewManager.Instance.IsNodeLabelVisible)
                {
                    Properties.Settings.Default.IsNodeLabelVisible = ViewManager.Instance.IsNodeLabelVisible;
                    Properties.Settings.Default.Save();
                }
            } else if (e.PropertyName == nameof(ViewManager.IsEdgeLabelVisible))
            {
                if (Properties.Settings.Default.IsEdgeLabelVisible != ViewManager.Instance.IsEdgeLabelVisible)
                {
                    Properties.Settings.Default.IsEdgeLabelVisible = ViewManager.Instance.IsEdgeLabelVisible;
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// New combinations each get a tab with a LastfallKombinator editor, and the newest tab is
        /// selected; removed combinations lose their tab. A Reset notification carries neither
        /// list, so it changes no tabs.
        /// </summary>
        private void LastfallKombinationen_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (LastfallKombination newComb in e.NewItems)
                {
                    var lfkombi = new LastfallKombinator(newComb, mMainVM);
                    var tab = new TabItem();

                    tab.Content = lfkombi;

                    LFKTabControl.Items.Add(tab);
                    // The header is bound to the combination's Name property, so renaming updates
                    // the tab title without further code.
                    tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding()
                    {
                        Source = newComb,
                        Path = new PropertyPath(nameof(Lastfall.Name)),
                    });

                    // The new tab is selected synchronously here; Toolbar_NeueLFK_Click relies on
                    // this to find the editor it just created.
                    LFKTabControl.SelectedItem = tab;

                    LfkToTabitemDict.Add(newComb, tab);
                }
            }
            if (e.OldItems != null)
            {
                foreach (LastfallKombination oldComb in e.OldItems)
                {
                    // Removes the tab only when this window created one for that combination.
                    if (LfkToTabitemDict.ContainsKey(oldComb))
                    {
                        LFKTabControl.Items.Remove(LfkToTabitemDict[oldComb]);
                    }
                }
            }
        }

        /// <summary>
        /// New load cases each get a LastfallEditor tab, which is then selected; removed load cases
        /// lose their tab. The master load case is always placed first, so it lines up with the
        /// pinned header set in Eigengewicht_Checkbox_Changed.
        /// </summary>
        private void Lastfälle_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Lastfall newFall in e.NewItems)
                {
                    var edit = new LastfallEditor(mMainVM, newFall);
                    var tab = new TabItem();

                    tab.Content = edit;

                    if (newFall.IstMasterlastfall)
                    {
                        // workaround since added item may never be on position 0
                        if (LastfallTabControl.Items.Count == 0)
                        {
                            LastfallTabControl.Items.Add(tab);
                        }
                        else
                        {
                            TabablzControl.AddItem(tab, LastfallTabControl.Items[0], AddLocationHint.First);
                        }
                    }
                    else
                    {
                        LastfallTabControl.Items.Add(tab);
                    }
                    tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding()
                    {
                        Source = newFall,
                        Path = new PropertyPath(nameof(Lastfall.Name)),
                    });

                    // Selecting the new tab also lets LastfallTabControl_SelectionChanged switch
                    // the displayed load case when that display is active.
                    LastfallTabControl.SelectedItem = tab;

                    LastfallToTabitemDict.Add(newFall, tab);
                }
            }
            if (e.OldItems != null)
            {
                foreach (Lastfall oldFall in e.OldItems)
                {
                    if (LastfallToTabitemDict.ContainsKey(oldFall))
                    {
                        LastfallTabControl.Items.Remove(LastfallToTabitemDict[oldFall]);
                    }
                }
            }
        }



        /// <summary>
        /// The row's DataContext identifies the node; deleting goes through the view model rather
        /// than the grid so dependent data is handled there.
        /// </summary>
        private void DeleteNodeRow_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).DataContext is NodeModel)
            {
                NodeModel node = (NodeModel)(sender as Button).DataContext;
                mMainVM.DeleteNode(node);
            }
        }

        private void DeleteEdgeRow_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).DataContext is EdgeModel)
            {
                EdgeModel edge = (EdgeModel)(sender as Button).DataContext;
                mMainVM.DeleteEdge(edge);
            }
        }

        /// <summary>
        /// Holes are removed straight from the view model's collection, which the grid and canvas
        /// reflect.
        /// </summary>
        private void DeleteHoleRow_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).DataContext is HoleModel)
            {
                HoleModel hole = (HoleModel)(sender as Button).DataContext;
                mMainVM.Holes.Remove(hole);
            }
        }

        /// <summary>
        /// Before a spring is removed, every node or edge still referring to it is reset to the
        /// empty model, so no element keeps a spring that is no longer listed. A node spring is
        /// looked for first, then an edge spring.
        /// </summary>
        private void DeleteSpringRow_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).DataContext is SpringModel)
            {
                SpringModel spring = (SpringModel)(sender as Button).DataContext;

                if (mMainVM.NodeSprings.Contains(spring))
                {
                    foreach (var item in mMainVM.UserNodes)
                    {
                        if (item.Spring == spring)
                            item.Spring = SpringModel.EmptySpring;
                    }

                    mMainVM.NodeSprings.Remove(spring);
                }
                else if (mMainVM.EdgeSprings.Contains(spring))
                {
                    foreach (var item in mMainVM.UserEdges)
                    {
                        if (item.BeamOrSpring == spring)
                            item.BeamOrSpring = BeamOrSpring.EmptyModel;
                    }

                    mMainVM.EdgeSprings.Remove(spring);
                }
            }
        }

        /// <summary>
        /// Calculation pipeline: validity check, clearing old results, save policy, cleanup policy,
        /// then the calculation itself. Cancel or closing either prompt aborts before anything is
        /// calculated.
        /// </summary>
        private void StartOOFEM_Click(object sender, RoutedEventArgs e)
        {
            // An invalid system stops here, before any results are cleared or files saved.
            if (!mMainVM.CheckSystemForValidity())
                return;

            ResultViewerInstance.ClearResultview();

            // bei jeder berechnung wird gespeichert oder man bekommt die möglichkeit
            if (Pollux.Properties.Settings.Default.AutoSaveBeforeCalculation)
            {
                this.Save();
            }
            else if (Pollux.Properties.Settings.Default.ShowSaveReminderBeforeCalculation)
            {
                var result = CheckboxMessageBox.Show("Es wird empfohlen, das Projekt vor der Berechnung abzuspeichern. Soll das Projekt nun abgespeichert werden?", "Projekt Speichern", MessageBoxButton.YesNoCancel);
                if (result.MbResult == MessageBoxResult.Cancel || result.MbResult == MessageBoxResult.None)
                {
                    // user abort
                    return;
                }
                else if (result.MbResult == MessageBoxResult.Yes)
                {
                    this.Save();
                }

                // Choosing "don't show again" stores the answer: Yes turns on automatic saving, No
                // turns it off, and the reminder is disabled for later calculations.
                if (result.DontShowAgain)
                {
                    Pollux.Properties.Settings.Default.ShowSaveReminderBeforeCalculation = false;
                    Pollux.Properties.Settings.Default.AutoSaveBeforeCalculation = result.MbResult == MessageBoxResult.Yes;
                    Pollux.Properties.Settings.Default.Save();
                }
            }

            // Same policy as saving: automatic cleanup wins, otherwise an optional reminder, whose
            // remembered answer is stored in the same way.
            if (Pollux.Properties.Settings.Default.AutoCleanupBeforeCalculation)
            {
                var cleaner = new CentralDataManager.ModelCleaner();
                // All four cleanup options are enabled, as in the manual cleanup button.
                cleaner.CleanInputModel(true, true, true, true);
            }
            else if (Pollux.Properties.Settings.Default.ShowCleanupReminderBeforeCalculation)
            {
                var result = CheckboxMessageBox.Show("Es wird empfohlen, das Eingabemodell vor der Bemessung zu bereinigen. Soll die Bereinigung automatisch vor der Bemessung durchgeführt werden?", "Automatische Bereinigung", MessageBoxButton.YesNoCancel);
                if (result.MbResult == MessageBoxResult.Cancel || result.MbResult == MessageBoxResult.None)
                {
                    // user abort
                    return;
                }
                else if (result.MbResult == MessageBoxResult.Yes)
                {
                    var cleaner = new CentralDataManager.ModelCleaner();
                    cleaner.CleanInputModel(true, true, true, true);
                }

                if (result.DontShowAgain)
                {
                    Pollux.Properties.Settings.Default.ShowCleanupReminderBeforeCalculation = false;
                    Pollux.Properties.Settings.Default.AutoCleanupBeforeCalculation = result.MbResult == MessageBoxResult.Yes;
                    Pollux.Properties.Settings.Default.Save();
                }
            }

            mMainVM.CalculateResultNew();
        }

        /// <summary>
        /// Leaving a geometry tab commits any pending row edit in its grid, which the tab switch
        /// would otherwise leave uncommitted. Entering the points or surfaces tab switches the
        /// drawing mode; the lines and openings tabs keep the current mode.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
            {
                // SelectionChanged also reaches this handler from other selectors, so only changes
                // whose items are tabs are handled.
                if (e.RemovedItems[0] is TabItem)
                {
                    //prüfen, ob die letze zelle geändert wurde und durch Tabwechsel nicht mehr aktzeptiert wurde
                    TabItem removedTab = (e.RemovedItems[0] as TabItem);

                    if (removedTab == tab_GeoPoints)
                    {
                        NodeGrid.SelectedCells.Clear();
                        NodeGrid.CommitEdit(DataGridEditingUnit.Row, true);
                    }
                    else if (removedTab == tab_GeoEdges)
                    {
                        EdgeGrid.SelectedCells.Clear();
                        EdgeGrid.CommitEdit(DataGridEditingUnit.Row, true);
                    }
                    else if (removedTab == tab_GeoSurfaces)
                    {
                        SurfaceDataGrid.SelectedCells.Clear();
                        SurfaceDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                    }
                    else if (removedTab == tab_GeoHoles)
                    {
                        HoleDataGrid.SelectedCells.Clear();
                        HoleDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                    }
                }
            }
            if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0] is TabItem)
                {
                    // The mode is chosen from the header text of GeometrieTab's selected tab, so
                    // renaming a tab header in the XAML changes this behaviour.
                    var newtab = GeometrieTab.SelectedItem as TabItem;
                    var headerTxt = newtab.Header.ToString();
                    switch (headerTxt)
                    {
                        case "Punkte":
                            {
                                ViewManager.Instance.Mode = PBMode.SystemMode;
                            }
                            break;
                        case "Linien":
                            break;
                        case "Flächen":
                            {
                                ViewManager.Instance.Mode = PBMode.SurfaceMode;
                            }
                            break;
                        case "Öffnungen":
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// In hole mode a left click places a hole at the clicked model position; otherwise a plain
        /// left click clears the selection, while Ctrl+click keeps it so selections can be
        /// extended.
        /// </summary>
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewManager.Instance.Mode == PBMode.HoleMode)
            {
                var zoomCanvas = sender as MyZoomCanvas;
                var clickPos = e.GetPosition(zoomCanvas);
                // Converts canvas pixels to model units and rounds to 4 decimals. Example: click X
                // 250, translate X 50, scale 100 gives (250 - 50) / 100 = 2.0.
                mMainVM.Holes.Add(
                    new HoleModel(
                        Math.Round((clickPos.X - ViewManager.Instance.VisualTranslateX) / ViewManager.Instance.ScaleFactor, 4),
                        Math.Round((clickPos.Y - ViewManager.Instance.VisualTranslateY) / ViewManager.Instance.ScaleFactor, 4)));
            }
            else if (e.ChangedButton == MouseButton.Left && !((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                SelectionHandler.SelectionHandler.ClearSelection();
			}
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        private void SaveAs(object sender, RoutedEventArgs e)
        {
            SaveAs();
        }

        private void Load_Click(object sender, RoutedEventArgs e)
        {
            Load();
        }

        /// <summary>
        /// Confirmed resets close the result windows, reset and reinitialize the view model, clear
        /// the results and return to the input tab; any answer other than Yes changes nothing.
        /// </summary>
        private void New_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("Hierbei gehen alle bisherigen Änderungen verloren. Wollen Sie neu beginnen?", "Neu beginnen", MessageBoxButton.YesNoCancel);
            if (result == MessageBoxResult.Yes)
            {
                ResultViewerInstance.CloseAllWindows();
                mMainVM.Reset();
                mMainVM.Initialize();
                ResultViewerInstance.ClearResultview();
                ResultViewerInstance.ResetResult();
                DrawingTab.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Can be called from any thread: the result update is marshalled onto the UI thread with a
        /// blocking Invoke.
        /// </summary>
        public void VisualizeResults()
        {
            if (ResultViewerInstance == null)
                return;

            Application.Current.Dispatcher.Invoke(() =>
            {
                ResultViewerInstance.UpdateResult();
            });
        }

        private void NeuerLastfall_Click(object sender, RoutedEventArgs e)
        {
            var fall = new Lastfall();
            fall.Name = "Neuer Lastfall";
            mMainVM.Lastfälle.Add(fall);
        }

        private void NeueLFK_Click(object sender, RoutedEventArgs e)
        {
            var comb = new LastfallKombination();
            // The name is a fixed default; users rename it in the combination editor.
            comb.Name = "Neue Lastfallkombination 1";
            mMainVM.LastfallKombinationen.Add(comb);
        }

        /// <summary>
        /// Index 1 of the drawing tab control is the result view, index 0 the input drawing.
        /// </summary>
        internal void ShowResultTab()
        {
            DrawingTab.SelectedIndex = 1;
        }

        private void SystemZoomCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            // The canvas starts 45 px smaller than the scroll viewer in both directions;
            // UpdateCanvasSizes later enlarges it as needed.
            mSystemZoomCanvas = (MyZoomCanvas)sender;
            mSystemZoomCanvas.Width = SystemScrollViewer.ActualWidth - 45;
            mSystemZoomCanvas.Height = SystemScrollViewer.ActualHeight - 45;
        }

        /// <summary>
        /// While a middle-button pan is active, the scroll offsets move against the mouse delta, so
        /// the content follows the cursor. Example: moving 10 px right lowers the horizontal offset
        /// by 10.
        /// </summary>
        private void SystemScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (lastDragPoint.HasValue)
            {
                Point posNow = e.GetPosition(SystemScrollViewer);

                var dX = posNow.X - lastDragPoint.Value.X;
                var dY = posNow.Y - lastDragPoint.Value.Y;

                lastDragPoint = posNow;

                SystemScrollViewer.ScrollToHorizontalOffset(SystemScrollViewer.HorizontalOffset - dX);
                SystemScrollViewer.ScrollToVerticalOffset(SystemScrollViewer.VerticalOffset - dY);
            }
        }

        /// <summary>
        /// Each wheel event changes the canvas scale by a fixed 0.2 whatever its delta, then
        /// records the mouse and viewport-centre anchors for SystemScrollViewer_ScrollChanged.
        /// Marking the event handled keeps the scroll viewer from also scrolling.
        /// </summary>
        private void SystemScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            lastMousePositionOnTarget = Mouse.GetPosition(mSystemZoomCanvas);

            if (e.Delta > 0)
            {
                mSystemZoomCanvas.Scale += .2;
            }
            if (e.Delta < 0)
            {
                mSystemZoomCanvas.Scale -= .2;
            }

            Point centerOfViewport = new Point(SystemScrollViewer.ViewportWidth / 2, SystemScrollViewer.ViewportHeight / 2);
            lastCenterPositionOnTarget = SystemScrollViewer.TranslatePoint(centerOfViewport, mSystemZoomCanvas);

            e.Handled = true;
        }

        /// <summary>
        /// A middle-button press inside the viewport starts a pan: it records the start point and
        /// captures the mouse so moves outside the viewer still arrive. Presses on the scroll bars
        /// fall outside the viewport and are ignored.
        /// </summary>
        private void SystemScrollViewer_PreviewMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Middle)
                return;

            var pos = e.GetPosition(SystemScrollViewer);

            // bounds check
            if (pos.X > SystemScrollViewer.ViewportWidth)
                return;

            if (pos.Y >= SystemScrollViewer.ViewportHeight)
                return;

            SystemScrollViewer.Cursor = Cursors.SizeAll;
            lastDragPoint = pos;
            Mouse.Capture(SystemScrollViewer);
        }

        /// <summary>
        /// Ends a middle-button pan: restores the cursor, releases the capture and clears the drag
        /// point, so MouseMove stops scrolling.
        /// </summary>
        private void SystemScrollViewer_PreviewMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Middle)
                return;

            SystemScrollViewer.Cursor = Cursors.Arrow;
            SystemScrollViewer.ReleaseMouseCapture();
            lastDragPoint = null;
        }

        /// <summary>
        /// Repeats the preview handler's cleanup on the bubbling event; running it twice has no
        /// further effect.
        /// </summary>
        private void SystemScrollViewer_MouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Middle)
                return;

            SystemScrollViewer.Cursor = Cursors.Arrow;
            SystemScrollViewer.ReleaseMouseCapture();
            lastDragPoint = null;
        }

        /// <summary>
        /// Keeps the zoom anchor fixed on screen. It acts only when the extent changed while the
        /// viewport did not, which is a zoom and not a window resize. The mouse anchor is used once
        /// and then cleared; without it, the viewport-centre anchor is used.
        /// </summary>
        private void SystemScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // hier wird für das Zooming von der Mitte aus korrigiert
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                if (e.ViewportHeightChange == 0 && e.ViewportWidthChange == 0)
                {
                    Point? targetBefore = null;
                    Point? targetNow = null;

                    if (!lastMousePositionOnTarget.HasValue)
                    {
                        if (lastCenterPositionOnTarget.HasValue)
                        {
                            var centerOfViewport = new Point(SystemScrollViewer.ViewportWidth / 2, SystemScrollViewer.ViewportHeight / 2);
                            Point centerOfTargetNow = SystemScrollViewer.TranslatePoint(centerOfViewport, mSystemZoomCanvas);

                            targetBefore = lastCenterPositionOnTarget;
                            targetNow = centerOfTargetNow;
                        }
                    }
                    else
                    {
                        targetBefore = lastMousePositionOnTarget;
                        targetNow = Mouse.GetPosition(mSystemZoomCanvas);

                        lastMousePositionOnTarget = null;
                    }

                    if (targetBefore.HasValue)
                    {
                        // The anchor's shift in canvas pixels is converted into scroll units by
                        // the extent-to-canvas ratio. Example: anchor moved from X 100 to 80 (dX
                        // -20), extent 1200, canvas width 1000, ratio 1.2, so the horizontal
                        // offset grows by 24.
                        double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
                        double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                        double multiplicatorX = e.ExtentWidth / mSystemZoomCanvas.ActualWidth;
                        double multiplicatorY = e.ExtentHeight / mSystemZoomCanvas.ActualHeight;

                        double newOffsetX = SystemScrollViewer.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                        double newOffsetY = SystemScrollViewer.VerticalOffset - dYInTargetPixels * multiplicatorY;

                        // A zero canvas size can make the ratio NaN; the scroll offsets are then
                        // left unchanged.
                        if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                        {
                            return;
                        }

                        SystemScrollViewer.ScrollToHorizontalOffset(newOffsetX);
                        SystemScrollViewer.ScrollToVerticalOffset(newOffsetY);
                    }
                }
            }
        }

        /// <summary>
        /// Starts creating one surface: adds an empty surface to the model, highlights it and opens
        /// a non-modal settings window. The mode check prevents a second pending surface while one
        /// is still being drawn.
        /// </summary>
        private void NeueFläche_Click(object sender, RoutedEventArgs e)
        {
            if (ViewManager.Instance.Mode == PBMode.NewSurfaceMode)
            {
                return; //temp workaround
            }

            // Zustand ändern auf "neue Fläche erzeugen" 
            ViewManager.Instance.Mode = PBMode.NewSurfaceMode;

            // eine neue Fläche am Model anlegen
            addedSurface = new SurfaceModel();
            mMainVM.UserSurfaces.Add(addedSurface);

            // fläche im Modus Neu Zeichnen anzeigen
            mMainVM.SetHighlightSurface(addedSurface);

            // ein neues Fenster für Flächen Einstellungen
            var csw = new UserControls.CreateSurfaceWindow();
            csw.mMainVM = mMainVM;
            csw.BaseModel = addedSurface;
            csw.Closed += csw_Closed;
            csw.ShowActivated = true;
            csw.Topmost = true;
            csw.Owner = this;
            csw.WindowStartupLocation = WindowStartupLocation.Manual;
            // Places the settings window at the bottom centre of the main window, 20 px above its
            // lower edge.
            csw.Top = this.Top + this.Height - csw.Height - 20;
            csw.Left = this.Left + (this.Width / 2) - (csw.Width / 2);
            csw.Show();
        }

        /// <summary>
        /// An unsuccessful close removes the pending surface again; either way the reference is
        /// cleared, the highlight follows the grid selection and the mode returns to surface mode.
        /// </summary>
        void csw_Closed(object sender, EventArgs e)
        {
            if (!(sender as CreateSurfaceWindow).Success) // wenn ein Status != ok enthalten ist,..
            {
                if (addedSurface != null) // ist das Model noch vorhanden.. 
                {
                    mMainVM.UserSurfaces.Remove(addedSurface); // das Model entfernen
                }
            }
            addedSurface = null;

            // Zustand wieder auf Flächen Mode setzen
            UpdateSelectedSurface();
            ViewManager.Instance.Mode = PBMode.SurfaceMode;
        }

        private void DeleteSurfaceRow_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).DataContext is SurfaceModel)
            {
                SurfaceModel surf = (SurfaceModel)(sender as Button).DataContext;
                mMainVM.UserSurfaces.Remove(surf);
            }
        }

        /// <summary>
        /// Reacts only when surface rows are added to or removed from the selection, so selection
        /// changes of other item types leave the highlight alone.
        /// </summary>
        private void SurfaceDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((e.AddedItems.Count > 0 && e.AddedItems[0] is SurfaceModel) ||
                (e.RemovedItems.Count > 0 && e.RemovedItems[0] is SurfaceModel))
            {
                UpdateSelectedSurface();
            }
        }

        /// <summary>
        /// A null selection removes the highlight; any other item type leaves the current highlight
        /// unchanged.
        /// </summary>
        private void UpdateSelectedSurface()
        {
            if (SurfaceDataGrid.SelectedItem == null)
            {
                mMainVM.SetHighlightSurface(null);
            }
            else if (SurfaceDataGrid.SelectedItem is SurfaceModel)
            {
                mMainVM.SetHighlightSurface((SurfaceModel)SurfaceDataGrid.SelectedItem);
            }
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            // The settings dialog is modal; Close afterwards runs once the dialog has returned.
            var window = new SettingsWindow();
            window.ShowDialog();
            window.Close();
        }

        /// <summary>
        /// Without a current file name the user is asked for a path via SaveAs; otherwise the
        /// project is written back to the same file.
        /// </summary>
        private void Save()
        {
            var filename = DataManager.Instance.Input.CurrentFileName;

            if (filename == string.Empty)
            {
                SaveAs();
            }
            else
            {
                mMainVM.SerializeToXML(filename);
            }
        }

        /// <summary>
        /// A cancelled dialog saves nothing and keeps the old file name; a confirmed one serializes
        /// the project and then updates the file name and title.
        /// </summary>
        private void SaveAs()
        {
            var saveWindow = new SaveFileDialog();
            saveWindow.Filter = "Pollux Projektdatei|*" + PolluxFileHelper.PolluxFileExtension + "|Alle Dateien|*.*";
            saveWindow.DefaultExt = "pxs";
            saveWindow.OverwritePrompt = true;

            if (saveWindow.ShowDialog() == true)
            {
                var path = saveWindow.FileName;
                mMainVM.SerializeToXML(path);
                DataManager.Instance.Input.CurrentFileName = saveWindow.FileName;
            }
        }

        private void Load()
        {
            var loadWindow = new OpenFileDialog();
            loadWindow.Multiselect = false;
            loadWindow.Filter = "Pollux Projektdatei|*" + PolluxFileHelper.PolluxFileExtension + "|Alle Dateien|*.*";
            if (loadWindow.ShowDialog() == true)
            {
                //falls im result-tab, wechsel in geometriedaten
                DrawingTab.SelectedIndex = 0;

                var path = loadWindow.FileName;
                mMainVM.DeserializeFromXML(path);
                ResultViewerInstance.ClearResultview();
                ResultViewerInstance.ResetResult();
                // The file name is set only after deserializing and clearing the results, which
                // also updates the title.
                DataManager.Instance.Input.CurrentFileName = loadWindow.FileName;
            }
        }

        /// <summary>
        /// Closing asks whether to save; Cancel keeps the window open and stores no window
        /// preferences. An intentional shutdown returns at once, without the prompt and without
        /// saving preferences.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (App.IsShutdownIntentional)
            {
                return;
            }

            var result = MessageBox.Show("Möchten Sie das aktuelle Projekt speichern bevor das Programm geschlossen wird?", "Pollux Beenden", MessageBoxButton.YesNoCancel);
            if (result == MessageBoxResult.Yes)
            {
                this.Save();
            }
            else if (result == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
                return; // wenn cancel, dann runtergehen
            }

            
            // Size, position and state are saved for both Yes and No, so the next start reopens
            // the window where it was.
            var windowPreferences = new WindowPreferences
            {
                WindowHeight = Height,
                WindowWidth = Width,
                WindowTop = Top,
                WindowLeft = Left,
                WindowState = WindowState
            };
            windowPreferences.Save();
        }

        /// <summary>
        /// Mit der Enter Taste bekommt der Benutzer die Auswahl einer neuen Zeile vorgeschlagen
        /// </summary>
        private void NodeGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // On Enter the current cell leaves edit mode; if the current row is the last one, a
            // new node row is appended. With no current item IndexOf returns -1, so an empty grid
            // also gets a new row.
            if (e.Key == Key.Return)
            {
                int index = NodeGrid.Items.IndexOf(NodeGrid.CurrentItem);

                var cellInfo = NodeGrid.CurrentCell;

                var content = cellInfo.Column?.GetCellContent(cellInfo.Item);
                if (content != null)
                {
                    var cell = (content.Parent as DataGridCell);
                    cell.IsEditing = false;
                }

                if (NodeGrid.Items.Count == index + 1) // wenn letztes Item
                {
                    mMainVM.UserNodes.Add(new NodeModel());
                }

                // Moves the caret to the X column of the current row.
                NodeGrid.CurrentColumn = NodeGrid.Columns[1]; // Spalte 1 ist X
            }
        }

        private void Eigengewicht_Checkbox_Changed(object sender, RoutedEventArgs e)
        {
            // The handler can run while the window is still being built, before the tab control
            // field is assigned.
            if (LastfallTabControl == null)
                return;

            // With self-weight enabled, the first load-case tab (where Lastfälle_CollectionChanged
            // places the master load case) is pinned as a fixed header.
            if (Eigengewicht_Checkbox.IsChecked == true)
            {
                LastfallTabControl.FixedHeaderCount = 1;
            }
            else
            {
                LastfallTabControl.FixedHeaderCount = 0;
            }
        }

        /// <summary>
        /// Wenn eine Zelle im XAML selektiert wird, soll automatisch in den Edit Modus gewechselt werden
        /// </summary>
        private void NodeGrid_Selected(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                // Cells without a header and the spring column are not put into edit mode; all
                // other selected cells begin editing at once.
                if ((e.OriginalSource as DataGridCell).Column.Header == null)
                    return;

                if ((e.OriginalSource as DataGridCell).Column.Header.ToString().Equals("Feder"))
                    return;
                
                var grid = (sender as DataGrid);
                grid.BeginEdit(e);
            }
        }

        #region Icon-Toolbar Events


        /// <summary>
        /// Opens the geometry expander and points tab, commits any pending row, appends a node and
        /// begins editing its X cell. SelectExpander is not awaited, so these steps run without its
        /// delay.
        /// </summary>
        private void Toolbar_NeuerPunkt_Click(object sender, RoutedEventArgs e)
        {
            SelectExpander(ExpanderType.Geometrie);

            GeometrieTab.SelectedIndex = 0;

            NodeGrid.Focus();
            NodeGrid.CommitEdit(DataGridEditingUnit.Row, true);

            mMainVM.UserNodes.Add(new NodeModel());
            // The new node is the last grid item; column 1 is the X coordinate, as in
            // NodeGrid_PreviewKeyDown.
            NodeGrid.CurrentCell = new DataGridCellInfo(NodeGrid.Items[NodeGrid.Items.Count - 1], NodeGrid.Columns[1]);
            
            NodeGrid.SelectedCells.Clear();
            NodeGrid.SelectedCells.Add(NodeGrid.CurrentCell);

            NodeGrid.BeginEdit();
        }

        private void Toolbar_NeueKante_Click(object sender, RoutedEventArgs e)
        {
            // An edge needs two nodes; the new edge joins the first two nodes, and the user
            // adjusts the ends in the grid.
            if (mMainVM.UserNodes.Count < 2)
            {
                MessageBox.Show("Zum Erstellen einer Linie müssen mindestens zwei Punkte existieren.", "Neue Linie", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            SelectExpander(ExpanderType.Geometrie);
            ((IEditableCollectionView)NodeGrid.Items).CommitEdit();

            GeometrieTab.SelectedIndex = 1;

            var edge = new EdgeModel();
            edge.StartNode = mMainVM.UserNodes[0];
            edge.EndNode = mMainVM.UserNodes[1];
            mMainVM.UserEdges.Add(edge);
        }

        private void Toolbar_NeueFläche_Click(object sender, RoutedEventArgs e)
        {
            // A surface needs at least three lines; after the check this goes through the same
            // path as the surface button.
            if (mMainVM.UserEdges.Count < 3)
            {
                MessageBox.Show("Zum Erstellen einer Fläche müssen mindestens drei Linien existieren.", "Neue Fläche", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            SelectExpander(ExpanderType.Geometrie);
            ((IEditableCollectionView)NodeGrid.Items).CommitEdit();

            GeometrieTab.SelectedIndex = 2;
            this.NeueFläche_Click(this, new RoutedEventArgs());
        }

        private void Toolbar_NeuesLoch_Click(object sender, RoutedEventArgs e)
        {
            SelectExpander(ExpanderType.Geometrie);
            ((IEditableCollectionView)NodeGrid.Items).CommitEdit();

            // Only opens the openings tab; holes are then placed by clicking in hole mode.
            GeometrieTab.SelectedIndex = 3;
        }

        /// <summary>
        /// Adding the load case creates and selects its tab synchronously, so the selected tab
        /// holds the new editor. The 100 ms delay gives the editor time to load before its name box
        /// gets focus and its text is selected.
        /// </summary>
        private async void Toolbar_NeuerLastfall_Click(object sender, RoutedEventArgs e)
        {
            SelectExpander(ExpanderType.Lastfall);

            var fall = new Lastfall();
            fall.Name = "Neuer Lastfall";
            mMainVM.Lastfälle.Add(fall);

            // fokusieren auf name

            var item = (TabItem)LastfallTabControl.SelectedItem;
            var lfedit = (LastfallEditor)item.Content;

            await System.Threading.Tasks.Task.Delay(100);
            lfedit.LFNameTextBox.Focus();
            lfedit.LFNameTextBox.SelectAll();
        }

        /// <summary>
        /// Same pattern as for a new load case: the collection handler has already selected the new
        /// combination's tab, and the short delay lets it load before the name box is focused.
        /// </summary>
        private async void Toolbar_NeueLFK_Click(object sender, RoutedEventArgs e)
        {
            SelectExpander(ExpanderType.LFK);

            var comb = new LastfallKombination();
            comb.Name = "Neue Lastkombination";
            mMainVM.LastfallKombinationen.Add(comb);

            // fokusieren auf name
            var item = (TabItem)LFKTabControl.SelectedItem;
            var lfkombi = (LastfallKombinator)item.Content;

            await System.Threading.Tasks.Task.Delay(100);
            lfkombi.txtLfkName.Focus();
            lfkombi.txtLfkName.SelectAll();
        }


        /// <summary>
        /// Expands the requested section if it is collapsed and then waits 350 ms; callers do not
        /// await it, so the wait does not hold them back. An already expanded section is left as it
        /// is.
        /// </summary>
        private async void SelectExpander(ExpanderType type)
        {
            if (type == ExpanderType.Bemessung && !BemessungsExpander.IsExpanded)
            {
                BemessungsExpander.IsExpanded = true;
                await System.Threading.Tasks.Task.Delay(350);
            }
            else if (type == ExpanderType.Geometrie && !GeometrieExpander.IsExpanded)
            {
                GeometrieExpander.IsExpanded = true;
                await System.Threading.Tasks.Task.Delay(350);

            }
            else if (type == ExpanderType.Lastfall && !LastfallExpander.IsExpanded)
            {
                LastfallExpander.IsExpanded = true;
                await System.Threading.Tasks.Task.Delay(350);
            }
            else if (type == ExpanderType.LFK && !LFKExpander.IsExpanded)
            {
                LFKExpander.IsExpanded = true;
                await System.Threading.Tasks.Task.Delay(350);
            }
            else if (type == ExpanderType.Projekt && !ProjektExpander.IsExpanded)
            {
                ProjektExpander.IsExpanded = true;
                await System.Threading.Tasks.Task.Delay(350);
            }
        }

        #endregion


        /// <summary>
        /// Manual cleanup with all four options enabled, the same call used before a calculation.
        /// </summary>
        private void btn_Berinigen_Click(object sender, RoutedEventArgs e)
        {
            var cleaner = new CentralDataManager.ModelCleaner();
            cleaner.CleanInputModel(true, true, true, true);
        }

        private void btn_Print_Click(object sender, RoutedEventArgs e)
        {
            // The print window gets this window as a reference and is shown modally.
            var print = new UserControls.PrintDialog.PrintWindow
            {
                MainWindow = this,
                WindowStyle = WindowStyle.ToolWindow
            };
            print.ShowDialog();
        }

        /// <summary>
        /// The queue is read on the calling thread, because the snackbar is a UI object; only the
        /// enqueue runs on a background task.
        /// </summary>
        public void DisplaySnackbarMessage(string message)
        {
            var queue = PolluxSnackbar.MessageQueue;
            Task.Factory.StartNew(() => queue.Enqueue(message));
        }

        #region Darstellung:
        /// <summary>
        /// Marks exactly one of the three load display items as checked, applies that mode to the
        /// ViewManager and saves it. Before the window has loaded the call returns at once, leaving
        /// the setting untouched.
        /// </summary>
        private void menuLoadvisualization_Click(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
            {
                return;
            }

            //Menüpunkte checken:
            if (sender == menuLoadvisualizationGraphics)
            {
                menuLoadvisualizationGraphics.IsChecked = true;
                menuLoadvisualizationIcon.IsChecked = false;
                menuLoadvisualizationNone.IsChecked = false;
                ViewManager.Instance.LoadVisualization = LoadVisualizationType.Graphic;
            }
            else if (sender == menuLoadvisualizationIcon)
            {
                menuLoadvisualizationIcon.IsChecked = true;
                menuLoadvisualizationGraphics.IsChecked = false;
                menuLoadvisualizationNone.IsChecked = false;
                ViewManager.Instance.LoadVisualization = LoadVisualizationType.Icon;
            }
            else if (sender == menuLoadvisualizationNone)
            {
                menuLoadvisualizationNone.IsChecked = true;
                menuLoadvisualizationGraphics.IsChecked = false;
                menuLoadvisualizationIcon.IsChecked = false;
                ViewManager.Instance.LoadVisualization = LoadVisualizationType.None;
            }

            //Menüeinstellung speichern:
            Properties.Settings.Default.LoadIconVisualization = ViewManager.Instance.LoadVisualization;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Bearing counterpart of the load display handler: one item checked, ViewManager updated,
        /// choice saved. There is no loaded check here, so it acts during LoadViewSettings too.
        /// </summary>
        private void menuBearingVisualization_Click(object sender, RoutedEventArgs e)
        {
            //Menüpunkte checken:
            if (sender == menuBearingVisualizationGraphics)
            {
                menuBearingVisualizationGraphics.IsChecked = true;
                menuBearingVisualizationIcon.IsChecked = false;
                menuBearingVisualizationNone.IsChecked = false;
                ViewManager.Instance.BearingVisualization = BearingVisualizationType.Graphik;
            }
            else if (sender == menuBearingVisualizationIcon)
            {
                menuBearingVisualizationGraphics.IsChecked = false;
                menuBearingVisualizationIcon.IsChecked = true;
                menuBearingVisualizationNone.IsChecked = false;
                ViewManager.Instance.BearingVisualization = BearingVisualizationType.Symbol;
            }
            else if (sender == menuBearingVisualizationNone)
            {
                menuBearingVisualizationGraphics.IsChecked = false;
                menuBearingVisualizationIcon.IsChecked = false;
                menuBearingVisualizationNone.IsChecked = true;
                ViewManager.Instance.BearingVisualization = BearingVisualizationType.None;
            }

            //Menüeinstellung speichern:
            Pollux.Properties.Settings.Default.BearingIconVisualization = ViewManager.Instance.BearingVisualization;
            Pollux.Properties.Settings.Default.Save();
        }
        #endregion

        /// <summary>
        /// Turning the display on selects the first load case in the combo box when there is one;
        /// turning it off clears the displayed load case.
        /// </summary>
        private void chkLastfallanzeigeAktiv_Click(object sender, RoutedEventArgs e)
        {
            if (chkLastfallanzeigeAktiv.IsChecked == true)
            {
                if (comboSelectedDisplayLastfall.Items.Count > 0)
                {
                    comboSelectedDisplayLastfall.SelectedIndex = 0;
                }
            }
            else
            {
                ViewManager.Instance.CurrentSystemDisplayLastfall = null;
            }
        }

        /// <summary>
        /// While the display is active, the drawn load case follows the selected load-case tab;
        /// with no tab selected, nothing is drawn.
        /// </summary>
        private void LastfallTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (chkLastfallanzeigeAktiv.IsChecked != true)
                return;

            var item = (TabItem)LastfallTabControl.SelectedItem;
            if (item == null)
            {
                ViewManager.Instance.CurrentSystemDisplayLastfall = null;
                return;
            }

            var lfedit = (LastfallEditor)item.Content;
            ViewManager.Instance.CurrentSystemDisplayLastfall = lfedit.CurrentLastfall;
        }

        /// <summary>
        /// In line mode, Escape ends the line drawing. Otherwise, on the geometry tab, it clears
        /// the selection. Holding Shift shows the drag-selection overlay until the key is released.
        /// Delete on the geometry tab deletes the selection, unless a text field has the focus,
        /// but leaves the key unhandled, so it still reaches the focused control.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // mit "Escape" kann der Benutzer das Zeichnen einer Linie abbrechen und geht im Zustand in den Systemmode
            e.Handled = false;
            // Escape in edge mode is checked first, so the later Escape branch does not clear the
            // selection while a line is being drawn.
            if (e.Key == Key.Escape && ViewManager.Instance.Mode == PBMode.EdgeMode)
            {
                mMainVM.EscapePressedInEdgeMode();
                e.Handled = true;
            }
            else if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                DragCanvas.Visibility = Visibility.Visible;
                e.Handled = true;
            }
            else if (e.Key == Key.Delete && DrawingTab.SelectedIndex == 0 && !(Keyboard.FocusedElement is System.Windows.Controls.Primitives.TextBoxBase))
            {
                mMainVM.DeleteSelection();
            } 
            else if (e.Key == Key.Escape && DrawingTab.SelectedIndex == 0)
            {
                SelectionHandler.SelectionHandler.ClearSelection();
            }
        }

        /// <summary>
        /// Releasing either Shift key hides the drag-selection overlay that Window_PreviewKeyDown
        /// showed.
        /// </summary>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                DragCanvas.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The pressed button decides whether the new spring goes to the node or edge spring list.
        /// </summary>
        private void btnAddSpring_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnAddNodeSpring)
            {
                mMainVM.NodeSprings.Add(new SpringModel());
            }
            else if (sender == btnAddEdgeSpring)
            {
                mMainVM.EdgeSprings.Add(new SpringModel());
            }
        }

        private void OSLicenses_Click(object sender, RoutedEventArgs e)
        {
            var window = new OSLicenseViewer();
            window.ShowDialog();
        }

        /// <summary>
        /// When focus leaves a grid for a control that is not inside a grid cell, the grid's cell
        /// selection is cleared and the pending row edit committed, so a half-edited value is kept.
        /// </summary>
        private void DataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            var focused = System.Windows.Input.FocusManager.GetFocusedElement(this) as Control;
            if (focused == null)
                return;

            if (focused.Parent != null && focused.Parent.GetType() != typeof(DataGridCell) && sender is DataGrid)
            {
                (sender as DataGrid).SelectedCells.Clear();
                (sender as DataGrid).CommitEdit(DataGridEditingUnit.Row, true);
            }
        }

        private void GeometrieExpander_LostFocus(object sender, RoutedEventArgs e)
        {
            var focused = System.Windows.Input.FocusManager.GetFocusedElement(this) as Control;
            var expander = Util.MyVisualTreeHelper.FindParent<Expander>(focused);
        }

        /// <summary>
        /// Opens the image dialog in the dialog host; btnAddImage_Click handles its confirmation.
        /// </summary>
        private async void btn_AddImage_Click(object sender, RoutedEventArgs e)
        {
            AddImageDialog.Visibility = Visibility.Visible;
            PxDialogHost.IsOpen = true;
        }

        /// <summary>
        /// Builds an image of the input or result drawing. It goes into the document or, after a
        /// file dialog, into a PNG file. The area is either typed coordinates or the whole system.
        /// </summary>
        private void btnAddImage_Click(object sender, RoutedEventArgs e)
        {
            PxDialogHost.IsOpen = false;

            // coordinates
            Rect rect = new Rect();
            if (rbImageAll.IsChecked != true)
            {
                //coordinates are specified
                try
                {
                    // double.Parse uses the current culture, so the decimal separator must match
                    // it; any parse failure shows the warning and stops.
                    var minx = double.Parse(txtSelectionImageMinX.Text);
                    var maxx = double.Parse(txtSelectionImageMaxX.Text);
                    var miny = double.Parse(txtSelectionImageMinY.Text);
                    var maxy = double.Parse(txtSelectionImageMaxY.Text);

                    // check if min/max is not correct
                    if (minx > maxx)
                    {
                        var temp = minx;
                        minx = maxx;
                        maxx = temp;
                    }
                    if (miny > maxy)
                    {
                        var temp = miny;
                        miny = maxy;
                        maxy = temp;
                    }

                    rect.X = minx;
                    rect.Y = miny;
                    rect.Width = maxx - minx;
                    rect.Height = maxy - miny;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Leider konnten die eingegebenen Koordinaten für den Bildausschnitt nicht erkannt werden. Bitte stellen Sie sicher, dass in den Eingabefeldern nur Zahlen eingegeben werden.", "Fehler bei Bildkoordinaten", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return; //cancel
                }
            }
            else if (DataManager.Instance.Input.UserNodes.Count == 0)
            {
                // The whole drawing of a system without nodes has no extent to draw.
                MessageBox.Show("Das System enthält keine Knoten, daher kann keine Grafik erstellt werden.", "Fehler bei Bildkoordinaten", MessageBoxButton.OK, MessageBoxImage.Warning);
                return; //cancel
            }

            // image type
            DocImageType type = DocImageType.Input;
            // The selected drawing tab decides the image type: index 0 is the input drawing,
            // anything else the result view.
            if (DrawingTab.SelectedIndex == 0)
            {
                type = DocImageType.Input;
            }
            else
            {
                type = DocImageType.Output;
            }

            // result data 
            object resultData = null;
            LFKResultDisplayUnit resultunit = LFKResultDisplayUnit.None;
            if (type == DocImageType.Output)
            {
                // In results, the image uses the selected combination with the combination unit,
                // or the selected load case with its unit converted to the combination unit type.
                if (ResultViewerInstance.LFKRadio.IsChecked == true)
                {
                    resultData = ResultViewerInstance.SelectedLFK;
                    resultunit = ViewManager.Instance.LFKDisplayUnit;
                }
                else
                {
                    resultData = ResultViewerInstance.SelectedLastfall;
                    resultunit = HelperMethods.GetLfkUnitForLfUnit(ViewManager.Instance.LFDisplayUnit);
                }
            }
            else
            {
                // For input images, load data is drawn only when the load display is active, using
                // the chosen load case.
                if (chkLastfallanzeigeAktiv.IsChecked == true)
                {
                    resultData = comboSelectedDisplayLastfall.SelectedItem;
                }
            }
            var restype = ViewManager.Instance.ResVizType;

            //save directly to document or save as file?
            if (rbImageDoc.IsChecked == true)
            {
                // The first argument tells the document code to draw the whole system, so the
                // empty rectangle is not used as an area here.
                ImageHandler.AddImage(rbImageAll.IsChecked == true, rect, type, resultData, resultunit, restype, ViewManager.Instance.LoadVisualization
                    );
                DisplaySnackbarMessage("Grafik wurde zum PDF-Dokument hinzugefügt");
            }
            else
            {
                var saveDialog = new SaveFileDialog();
                saveDialog.Filter = "png|*.png";
                saveDialog.DefaultExt = "png";
                saveDialog.OverwritePrompt = true;
                if (saveDialog.ShowDialog() == true)
                {
                    var path = saveDialog.FileName;
                    var imageBuilder = new ImageBuilder();

                    // sicherheitsnetz, wenn die gesamte Grafik gezeichnet werden soll, werden die Punkte korrigiert
                    if (rbImageAll.IsChecked == true)
                    {
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;

                        foreach (var node in DataManager.Instance.Input.UserNodes)
                        {
                            minX = Math.Min(minX, node.X);
                            minY = Math.Min(minY, node.Y);
                            maxX = Math.Max(maxX, node.X);
                            maxY = Math.Max(maxY, node.Y);
                        }

                        rect = new Rect(minX, minY, maxX - minX, maxY - minY);
                    }

                    
                    // do it!
                    byte[] imgbytes;
                    if (type == DocImageType.Input)
                    {
                        imgbytes = imageBuilder.CreateInputImage(rect, ViewManager.Instance.BearingVisualization, ViewManager.Instance.LoadVisualization
                            );
                    }
                    else
                    {
                        imgbytes = imageBuilder.CreateResultImage(resultData, rect, restype, resultunit);
                    }

                    // An existing file is replaced; the dialog already asked the user to confirm
                    // overwriting.
                    System.IO.File.WriteAllBytes(path, imgbytes);
                    DisplaySnackbarMessage("Grafik wurde gespeichert");
                }
            }
        }

        private void SystemScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateCanvasSizes(e.NewSize);
        }

        private void btnAddNode_Click(object sender, RoutedEventArgs e)
        {
            mMainVM.UserNodes.Add(new NodeModel());
        }

        /// <summary>
        /// Each canvas gets the larger of the required drawing size and the available view size.
        /// Example: required 2000 x 800 and viewport 1200 x 900 give 2000 x 900. The result canvas
        /// is resized only when all its parts exist.
        /// </summary>
        private void UpdateCanvasSizes(Size newSize)
        {
            if (mSystemZoomCanvas != null)
            {
                mSystemZoomCanvas.Width = Math.Max(ViewManager.Instance.RequiredCanvasSize.Width, newSize.Width);
                mSystemZoomCanvas.Height = Math.Max(ViewManager.Instance.RequiredCanvasSize.Height, newSize.Height);
            }

            if (ResultViewerInstance != null && ResultViewerInstance.ResultZoomControl != null && ResultViewerInstance.ResultZoomControl.ZCanvas != null)
            {
                ResultViewerInstance.ResultZoomControl.ZCanvas.Width = Math.Max(ViewManager.Instance.RequiredCanvasSize.Width, ResultViewerInstance.ResultZoomControl.ActualWidth);
                ResultViewerInstance.ResultZoomControl.ZCanvas.Height = Math.Max(ViewManager.Instance.RequiredCanvasSize.Height, ResultViewerInstance.ResultZoomControl.ActualHeight);
            }
        }

        /// <summary>
        /// Maps the percentage text of the chosen item to a font size level; text not listed keeps
        /// the Medium default.
        /// </summary>
        private void cbFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(cbFontSize.SelectedItem != null) {
                var selectedItem = (ComboBoxItem)cbFontSize.SelectedItem;

                var fontsizeLevel = FontsizeLevel.Medium;
                switch (selectedItem.Content as string)
                {
                    case "25%":
                        fontsizeLevel = FontsizeLevel.Smallest;
                        break;
                    case "50%":
                        fontsizeLevel = FontsizeLevel.Smaller;
                        break;
                    case "100%":
                        fontsizeLevel = FontsizeLevel.Medium;
                        break;
                    case "125%":
                        fontsizeLevel = FontsizeLevel.Larger;
                        break;
                    case "150%":
                        fontsizeLevel = FontsizeLevel.Larger2;
                        break;
                    case "200%":
                        fontsizeLevel = FontsizeLevel.Largest;
                        break;
                }

                ViewManager.Instance.FontSize = fontsizeLevel;
            }
        }

		private void menuOpenWebsite_Click(object sender, RoutedEventArgs e)
		{
			// Opens a fixed web address through Process.Start.
			Process.Start("https://www.structural-software.example");
		}

		/// <summary>
		/// The beam dialog is modal; only a non-null Beam afterwards is added to the model.
		/// </summary>
		private void btnAddBeam_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new BeamDialog();
            dialog.ShowDialog();
            if (dialog.Beam != null)
            {
                mMainVM.Beams.Add(dialog.Beam);
            }
        }

        private void DeleteBeamRow_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).DataContext is BeamModel)
            {
                var beam = (BeamModel)(sender as Button).DataContext;
                mMainVM.Beams.Remove(beam);
            }
        }

        /// <summary>
        /// Edits the row's beam in the modal dialog; nothing is added, since the beam is already in
        /// the model.
        /// </summary>
        private void btn_EditBeam_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).DataContext is BeamModel)
            {
                BeamModel beam = (BeamModel)(sender as Button).DataContext;
                var dialog = new BeamDialog();
                dialog.SetBeam(beam);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Line mode and hole mode exclude each other, and each mode has a toolbar toggle and a tab
        /// toggle that are kept in sync. Switching line mode off falls back to system mode only
        /// when hole mode is not active, so switching straight to hole mode keeps it.
        /// </summary>
        private void toggleLineMode_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender is ToggleButton))
                return;

            var isChecked = (sender as ToggleButton).IsChecked;
            if (isChecked.Value)
            {
                toggleHoleMode.IsChecked = false;
                toggleHoleModeTab.IsChecked = false;

                toggleLineMode.IsChecked = true;
                toggleLineModeTab.IsChecked = true;
                ViewManager.Instance.Mode = PBMode.EdgeMode;
                lblLineMode.Content = "Linien hinzufügen: an";
                lblLineMode.FontWeight = FontWeights.Bold;
                lblLineModeTab.Content = "Linien hinzufügen: an";
                lblLineModeTab.FontWeight = FontWeights.Bold;
            }
            else
            {

                lblLineMode.Content = "Linien hinzufügen: aus";
                lblLineMode.FontWeight = FontWeights.Normal;
                lblLineModeTab.Content = "Linien hinzufügen: aus";
                lblLineModeTab.FontWeight = FontWeights.Normal;
                toggleLineMode.IsChecked = false;
                toggleLineModeTab.IsChecked = false;

                if (toggleHoleMode.IsChecked != true)
                {
                    ViewManager.Instance.Mode = PBMode.SystemMode;
                }
            }
        }

        /// <summary>
        /// Mirror of the line mode handler: checking hole mode switches line mode off, and
        /// unchecking returns to system mode only when line mode is not active.
        /// </summary>
        private void toggleHoleMode_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender is ToggleButton))
                return;

            var isChecked = (sender as ToggleButton).IsChecked;
            if (isChecked.Value)
            {
                toggleLineMode.IsChecked = false;
                toggleLineModeTab.IsChecked = false;

                toggleHoleMode.IsChecked = true;
                toggleHoleModeTab.IsChecked = true;
                ViewManager.Instance.Mode = PBMode.HoleMode;
                lblHoleMode.Content = "Öffnungen hinzufügen: an";
                lblHoleMode.FontWeight = FontWeights.Bold;
                lblHoleModeTab.Content = "Öffnungen hinzufügen: an";
                lblHoleModeTab.FontWeight = FontWeights.Bold;
            }
            else
            {
                toggleHoleMode.IsChecked = false;
                toggleHoleModeTab.IsChecked = false;
                lblHoleMode.Content = "Öffnungen hinzufügen: aus";
                lblHoleMode.FontWeight = FontWeights.Normal;
                lblHoleModeTab.Content = "Öffnungen hinzufügen: aus";
                lblHoleModeTab.FontWeight = FontWeights.Normal;
                if (toggleLineMode.IsChecked != true)
                {
                    ViewManager.Instance.Mode = PBMode.SystemMode;
                }
            }
        }

        private void MoveSelected_Click(object sender, RoutedEventArgs e)
        {
            var window = new MoveSelectionWindow();
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowDialog();
        }

        /// <summary>
        /// Loads can be added only to the load case currently shown in the drawing, so the display
        /// must be active with a load case selected.
        /// </summary>
        private void AddLoadToSelected_Click(object sender, RoutedEventArgs e)
        {
            if (chkLastfallanzeigeAktiv.IsChecked != true || ViewManager.Instance.CurrentSystemDisplayLastfall == null)
            {
                MessageBox.Show("Um Lasten über die Toolbar hinzuzufügen, müssen Sie zuerst die Checkbox \"Lastfallanzeige aktiv\" aktivieren und den Lastfall auswählen, zu dem eine Last hinzugefügt werden soll", "Last hinzufügen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            var window = new AddLoadToSelectionWindow();
            // The displayed load case is cast to Lastfall for the window.
            window.SelectedLastfall = (Lastfall)ViewManager.Instance.CurrentSystemDisplayLastfall;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowDialog();
        }

        private void AddBearingtoSelected_Click(object sender, RoutedEventArgs e)
        {
            var window = new AddBearingToSelectionWindow(mMainVM);
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowDialog();
        }

        private void btnDeleteSelection_Click(object sender, RoutedEventArgs e)
        {
            mMainVM.DeleteSelection();
        }

        /// <summary>
        /// Reads which norm radio is checked rather than which one raised the event, so all three
        /// can share this handler. It sets the flag images, the description and the input's current
        /// norm, passing the current accidental-load flag. The null check covers calls made before
        /// every radio has been created.
        /// </summary>
        private void radioNormEU_Checked(object sender, RoutedEventArgs e)
        {
            if (radioNormAT == null)
                return;

            if (radioNormAT.IsChecked == true)
            {
                imgAT.Opacity = 1;
                imgEU.Opacity = 0.3;
                imgDE.Opacity = 0.3;
                this.lblNormDescription.Content = "EC2 + NAÖ (ÖNORM B 1992:2018)";
                CentralDataManager.DataManager.Instance.Input.CurrentNorm = global::Util.NormHandler.Instance.GetNorm(NormType.NAO, CentralDataManager.DataManager.Instance.Input.IsAussergewoehnlicheBelastung);
            }
            else if (radioNormDE.IsChecked == true)
            {
                imgAT.Opacity = 0.3;
                imgEU.Opacity = 0.3;
                imgDE.Opacity = 1;
                this.lblNormDescription.Content = "EC2 + NAD (DIN EN 1992:2015)";
                CentralDataManager.DataManager.Instance.Input.CurrentNorm = global::Util.NormHandler.Instance.GetNorm(NormType.NAD, CentralDataManager.DataManager.Instance.Input.IsAussergewoehnlicheBelastung);
            }
            else if (radioNormEU.IsChecked == true)
            {
                imgAT.Opacity = 0.3;
                imgEU.Opacity = 1;
                imgDE.Opacity = 0.3;
                this.lblNormDescription.Content = "EC2 (Grundfassung / EN 1992:2014)";
                CentralDataManager.DataManager.Instance.Input.CurrentNorm = global::Util.NormHandler.Instance.GetNorm(NormType.EUROCODE, CentralDataManager.DataManager.Instance.Input.IsAussergewoehnlicheBelastung);
            }
        }

        /// <summary>
        /// Only a chosen .dxf file opens the modal import window; cancelling the file dialog does
        /// nothing.
        /// </summary>
        private void btnDxfImport_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "DXF Datei|*.dxf";
            if (openFileDialog.ShowDialog() == true)
            {
                var dxfImport = new DxfImportWindow(new DxfImporter(openFileDialog.FileName));
                dxfImport.ShowDialog();
            }
        }
    }
}
