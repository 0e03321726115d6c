/*
 * Serves as the view model between the drawing canvas and the shared DataManager input. It takes
 * the node, edge, surface, hole and load-case collections lazily from DManager.Input, and their
 * change handlers keep CanvasObjects, mModelToVMMap, CurrentNodeIDs and the loads in every
 * Lastfall in step as elements are added or removed. Deleting a node or edge works through these
 * handlers: removing it from its collection strips its loads, drops its view model and, for edges,
 * detaches it from its end nodes. SerializeToXML and DeserializeFromXML write and read the whole
 * model as compressed XML, and loading calls Reset before rebuilding the model. CalculateResultNew
 * saves a backup, renumbers the nodes and runs the FE process under a progress dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Xml.Linq;
using System.Xml.Serialization;
using CentralDataManager;
using DataModel;
using DocWriter;
using Parago.Windows;
using Util;
using Util.Helpers;

namespace Pollux
{
    public class MainViewModel : Model
    {
        /// <summary>
        /// Objects shown on the drawing canvas: the highlight surface plus one view model per node,
        /// edge and hole.
        /// </summary>
        [XmlIgnore]
        private BindingList<object> mCanvasObjects;
        /// <summary>
        /// IDs of the nodes currently in UserNodes, kept in step by OnUserNodesCollectionChanged.
        /// </summary>
        [XmlIgnore]
        private ObservableCollection<int> mCurrentNodeIDs;
        private ObservableCollection<NodeModel> mUserNodes;
        /// <summary>
        /// First node picked in edge mode, waiting for a second node to complete an edge; null when
        /// no edge is in progress.
        /// </summary>
        private NodeModel firstSelected;
        private ObservableCollection<EdgeModel> mUserEdges;
        private ObservableCollection<SurfaceModel> mUserSurfaces;
        private ObservableCollection<HoleModel> mHoles;
        private ObservableCollection<SpringModel> mNodeSprings;
        private ObservableCollection<SpringModel> mEdgeSprings;
        private CompositeCollection mNodeSpringCollection;
        private CompositeCollection mEdgeSpringCollection;
        private ObservableCollection<Lastfall> mLastfälle;
        private ObservableCollection<LastfallKombination> mLastfallKombinationen;
        private MainWindow mMainWindow;
        private HighlightSurfaceVM currentHighlightSurface;
        public double maxX;
        public double maxY;

        /// <summary>
        /// Maps each NodeModel and EdgeModel to the NodeVM or EdgeVM made for it, so removal can
        /// find the canvas object again. Holes are not tracked here and are found by scanning
        /// CanvasObjects instead.
        /// </summary>
        private Dictionary<object, object> mModelToVMMap = new Dictionary<object, object>();
        /// <summary>
        /// Set to false only while DeserializeFromXML applies the saved EigengewichtAktiviert
        /// value, so turning self-weight on during a load does not insert an extra master Lastfall
        /// next to the ones read from the file.
        /// </summary>
        private bool createMasterLastfallOnEnable = true;
        [XmlIgnore]
        private double mCurrentLongestEdge = -1d;
        [XmlIgnore]
        private string mOOFEMText = "";
        private bool mEigengewichtAktiviert = true;

        [XmlIgnore]
        public ViewManager VManager
        {
            get { return ViewManager.Instance; }
        }

        public DataManager DManager
        {
            get { return DataManager.Instance; }
        }

        [XmlIgnore]
        public BindingList<object> CanvasObjects
        {
            get
            {
                // Created on first access with editing, adding and removing allowed.
                if (mCanvasObjects == null)
                {
                    mCanvasObjects = new BindingList<object>();
                    mCanvasObjects.AllowEdit = true;
                    mCanvasObjects.AllowNew = true;
                    mCanvasObjects.AllowRemove = true;
                }
                return mCanvasObjects;
            }
        }

        [XmlIgnore]
        public ObservableCollection<int> CurrentNodeIDs
        {
            get
            {
                // The change handler is attached once, when the collection is first created.
                if (mCurrentNodeIDs == null)
                {
                    mCurrentNodeIDs = new ObservableCollection<int>();
                    mCurrentNodeIDs.CollectionChanged += OnCurrentNodeIDsCollectionChanged;
                }
                return mCurrentNodeIDs;
            }
        }

        protected virtual void OnCurrentNodeIDsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (int oldItem in e.OldItems)
                {
                }
            }
            if (e.NewItems != null)
            {
                foreach (int newItem in e.NewItems)
                {
                }
            }
        }

        public ObservableCollection<NodeModel> UserNodes
        {
            get
            {
                // The collection belongs to DManager.Input; it is cached and the handler attached
                // on first access only, so changes made before anything reads UserNodes are not
                // handled here. The other lazy collection properties below follow the same
                // pattern.
                if (mUserNodes == null)
                {
                    mUserNodes = DManager.Input.UserNodes;
                    mUserNodes.CollectionChanged += OnUserNodesCollectionChanged;
                }
                return mUserNodes;
            }
        }

        /// <summary>
        /// Keeps loads, canvas objects and ID lists in step with UserNodes. A removed node loses
        /// its point loads in every Lastfall, its registry entry, its ID and its view model. An
        /// added node gets a NodeVM on the canvas and a PropertyChanged subscription. The required
        /// canvas size is recomputed afterwards.
        /// </summary>
        protected virtual void OnUserNodesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (NodeModel oldNode in e.OldItems)
                {
                    oldNode.PropertyChanged -= node_PropertyChanged;
                    foreach (Lastfall lastfall in Lastfälle)
                    {
                        // Matching loads are gathered first and removed in a second loop, because
                        // PointLoads cannot be changed while it is being enumerated.
                        HashSet<Punktlast> loadsToRemove = new HashSet<Punktlast>();
                        foreach (Punktlast load in lastfall.PointLoads)
                        {
                            if (load.Node == oldNode)
                                loadsToRemove.Add(load);
                        }
                        foreach (Punktlast load in loadsToRemove)
                        {
                            lastfall.PointLoads.Remove(load);
                        }
                    }
                    NodeModel.RemoveNode(oldNode.ID);
                    CurrentNodeIDs.Remove(oldNode.ID);
                    // Throws if the node has no entry in mModelToVMMap, so every removed node must
                    // have been added through this collection while the handler was attached.
                    CanvasObjects.Remove(mModelToVMMap[oldNode]);
                    mModelToVMMap.Remove(oldNode);
                }
            }
            if (e.NewItems != null)
            {
                foreach (NodeModel newNode in e.NewItems)
                {
                    CurrentNodeIDs.Add(newNode.ID);
                    NodeVM nodeVM = new NodeVM(newNode);
                    CanvasObjects.Add(nodeVM);
                    mModelToVMMap.Add(newNode, nodeVM);
                    newNode.PropertyChanged += node_PropertyChanged;
                }
            }
            UpdateRequiredCanvasSize();
        }

        /// <summary>
        /// Builds edges from node selections and tracks node moves. Outside edge mode, any
        /// selection is undone at once. In edge mode, the first selected node is remembered, and
        /// unselecting it cancels the edge. When another node is selected, an edge from the first
        /// to this node is added to UserEdges and both nodes are unselected. Changing X or Y
        /// recomputes the canvas size.
        /// </summary>
        private void node_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NodeModel node = (NodeModel)sender;
            if (e.PropertyName == "IsSelected")
            {
                if (VManager.Mode != PBMode.EdgeMode)
                {
                    node.IsSelected = false;
                    return;
                }
                if (firstSelected == null && node.IsSelected)
                {
                    firstSelected = node;
                    return;
                }
                if (firstSelected == sender)
                {
                    firstSelected = null;
                    return;
                }
                // Example: node 4 is selected and becomes firstSelected; selecting node 7 then
                // adds an edge with StartNode 4 and EndNode 7.
                if (firstSelected != null && node.IsSelected && VManager.Mode == PBMode.EdgeMode)
                {
                    EdgeModel edge = new EdgeModel();
                    edge.StartNode = firstSelected;
                    edge.EndNode = node;
                    UserEdges.Add(edge);
                    firstSelected.IsSelected = false;
                    node.IsSelected = false;
                }
            }
            else if (e.PropertyName == "X" || e.PropertyName == "Y")
            {
                UpdateRequiredCanvasSize();
            }
        }

        /// <summary>
        /// Asks before a node with connected edges is deleted, listing those edges and every
        /// surface that contains one of them. Only a Yes answer deletes; No and Cancel leave
        /// everything unchanged. A node without edges is removed without asking.
        /// </summary>
        internal void DeleteNode(NodeModel nodeToDelete)
        {
            if (nodeToDelete.ConnectedEdges.Count > 0)
            {
                string message = "Mit diesem Punkt sind folgende Elemente verbunden:\n\nLinien: ";
                List<SurfaceModel> connectedSurfaces = new List<SurfaceModel>();
                foreach (EdgeModel edge in nodeToDelete.ConnectedEdges)
                {
                    message += string.Format("{0}, ", edge.ID);
                    foreach (SurfaceModel surface in UserSurfaces)
                    {
                        if (!connectedSurfaces.Contains(surface) && surface.SurfaceEdges.Contains(edge))
                            connectedSurfaces.Add(surface);
                    }
                }
                // Cuts the trailing ", " left by the loop, e.g. "Linien: 3, 5, " becomes "Linien:
                // 3, 5".
                message = message.Substring(0, message.Length - 2);
                if (connectedSurfaces.Count > 0)
                {
                    message += "\nFlächen: ";
                    foreach (SurfaceModel surface in connectedSurfaces)
                    {
                        message += string.Format("{0}, ", surface.SurfaceLabel);
                    }
                    message = message.Substring(0, message.Length - 2);
                }
                if (connectedSurfaces.Count == 0)
                    message += "\n\nWenn Sie den Punkt löschen werden die verbundenen Linien ebenso gelöscht.\n\nMöchten Sie den Punkt und die verbundenen Linien löschen?";
                else
                    message += "\n\nWenn Sie den Punkt löschen werden die verbundenen Linien und Flächen ebenso gelöscht.\n\nMöchten Sie den Punkt und die verbundenen Linien und Flächen löschen?";

                if (MessageBox.Show(message, string.Format("Punkt Löschen: {0}", nodeToDelete.ID), MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    // The loop ends because removing an edge from UserEdges makes
                    // OnUserEdgesCollectionChanged take it out of its nodes' ConnectedEdges, which
                    // shrinks this list on each pass.
                    while (nodeToDelete.ConnectedEdges.Count > 0)
                    {
                        UserEdges.Remove(nodeToDelete.ConnectedEdges[0]);
                    }
                    foreach (SurfaceModel surface in connectedSurfaces)
                    {
                        UserSurfaces.Remove(surface);
                    }
                    // The node is removed last, after its edges and surfaces have been removed.
                    UserNodes.Remove(nodeToDelete);
                }
            }
            else
            {
                UserNodes.Remove(nodeToDelete);
            }
        }

        public ObservableCollection<EdgeModel> UserEdges
        {
            get
            {
                if (mUserEdges == null)
                {
                    mUserEdges = DManager.Input.UserEdges;
                    mUserEdges.CollectionChanged += OnUserEdgesCollectionChanged;
                }
                return mUserEdges;
            }
        }

        /// <summary>
        /// When an edge is removed, its edge loads are stripped from every Lastfall, its view model
        /// leaves the canvas, and it is detached from the ConnectedEdges of both end nodes, each if
        /// present. A new edge gets an EdgeVM and a PropertyChanged subscription for surface
        /// picking.
        /// </summary>
        protected virtual void OnUserEdgesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (EdgeModel oldEdge in e.OldItems)
                {
                    oldEdge.PropertyChanged -= UserEdge_PropertyChanged;
                    foreach (Lastfall lastfall in Lastfälle)
                    {
                        HashSet<Linienlast> loadsToRemove = new HashSet<Linienlast>();
                        foreach (Linienlast load in lastfall.EdgeLoads)
                        {
                            if (load.Edge == oldEdge)
                                loadsToRemove.Add(load);
                        }
                        foreach (Linienlast load in loadsToRemove)
                        {
                            lastfall.EdgeLoads.Remove(load);
                        }
                    }
                    CanvasObjects.Remove(mModelToVMMap[oldEdge]);
                    mModelToVMMap.Remove(oldEdge);
                    if (oldEdge.StartNode != null)
                        oldEdge.StartNode.ConnectedEdges.Remove(oldEdge);
                    if (oldEdge.EndNode != null)
                        oldEdge.EndNode.ConnectedEdges.Remove(oldEdge);
                }
            }
            if (e.NewItems != null)
            {
                foreach (EdgeModel newEdge in e.NewItems)
                {
                    EdgeVM edgeVM = new EdgeVM(newEdge);
                    CanvasObjects.Add(edgeVM);
                    mModelToVMMap.Add(newEdge, edgeVM);
                    newEdge.PropertyChanged += UserEdge_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// In surface mode and while a new surface is drawn, clicking an edge toggles it in or out
        /// of the last surface in UserSurfaces. This assumes at least one surface exists, because
        /// Last throws on an empty list.
        /// </summary>
        private void UserEdge_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EdgeModel edge = sender as EdgeModel;
            if (e.PropertyName == "WasClicked" && (VManager.Mode == PBMode.SurfaceMode || VManager.Mode == PBMode.NewSurfaceMode))
            {
                SurfaceModel lastSurface = UserSurfaces.Last();
                if (lastSurface.SurfaceEdges.Contains(edge))
                {
                    lastSurface.SurfaceEdges.Remove(edge);
                    return;
                }
                lastSurface.SurfaceEdges.Add(edge);
            }
        }

        /// <summary>
        /// Collects every surface that contains the edge and asks before deleting the edge together
        /// with them. Only Yes deletes; No and Cancel keep all. An edge in no surface is removed
        /// without asking.
        /// </summary>
        internal void DeleteEdge(EdgeModel edgeToDelete)
        {
            string surfaceLabels = "";
            HashSet<SurfaceModel> connectedSurfaces = new HashSet<SurfaceModel>();
            foreach (SurfaceModel surface in UserSurfaces)
            {
                if (surface.SurfaceEdges.Contains(edgeToDelete))
                {
                    connectedSurfaces.Add(surface);
                    surfaceLabels = surfaceLabels + surface.SurfaceLabel + ", ";
                }
            }
            if (connectedSurfaces.Count > 0)
            {
                // Cuts the trailing ", " from the list of labels.
                surfaceLabels = surfaceLabels.Substring(0, surfaceLabels.Length - 2);
                if (MessageBox.Show("Mit dieser Linie sind folgende Flächen verbunden:\n" + surfaceLabels + "\n\nWenn Sie die Linie löschen werden die verbundenen Flächen ebenso gelöscht.\n\nMöchten Sie die Linie und die verbundenen Flächen löschen?", string.Format("Linie Löschen: {0}", edgeToDelete.ID), MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    foreach (SurfaceModel surface in connectedSurfaces)
                    {
                        // The surfaces are removed before the edge is.
                        UserSurfaces.Remove(surface);
                    }
                    UserEdges.Remove(edgeToDelete);
                }
            }
            else
            {
                UserEdges.Remove(edgeToDelete);
            }
        }

        public ObservableCollection<SurfaceModel> UserSurfaces
        {
            get
            {
                if (mUserSurfaces == null)
                {
                    mUserSurfaces = DManager.Input.UserSurfaces;
                    mUserSurfaces.CollectionChanged += OnUserSurfacesCollectionChanged;
                }
                return mUserSurfaces;
            }
        }

        /// <summary>
        /// A removed surface loses its body loads in every Lastfall and its registry entry. The
        /// highlight is cleared if it points at that surface. currentHighlightSurface is created in
        /// the constructor, so it is set by the time this runs.
        /// </summary>
        protected virtual void OnUserSurfacesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (SurfaceModel oldSurface in e.OldItems)
                {
                    foreach (Lastfall lastfall in Lastfälle)
                    {
                        HashSet<Flächenlast> loadsToRemove = new HashSet<Flächenlast>();
                        foreach (Flächenlast load in lastfall.BodyLoads)
                        {
                            if (load.Surface == oldSurface)
                                loadsToRemove.Add(load);
                        }
                        foreach (Flächenlast load in loadsToRemove)
                        {
                            lastfall.BodyLoads.Remove(load);
                        }
                    }
                    SurfaceModel.RemoveSurface(oldSurface.ID);
                    if (currentHighlightSurface.ParentSurfaceModel == oldSurface)
                        currentHighlightSurface.ParentSurfaceModel = null;
                }
            }
            if (e.NewItems != null)
            {
                foreach (SurfaceModel newSurface in e.NewItems)
                {
                }
            }
        }

        public ObservableCollection<BeamModel> Beams
        {
            get { return DManager.Input.Beams; }
        }

        public ObservableCollection<HoleModel> Holes
        {
            get
            {
                if (mHoles == null)
                {
                    mHoles = DManager.Input.Holes;
                    mHoles.CollectionChanged += OnHolesCollectionChanged;
                }
                return mHoles;
            }
        }

        /// <summary>
        /// Hole view models are found by scanning CanvasObjects for a HoleVM whose ParentModel is
        /// the removed hole. ToList makes a copy, so removing items does not disturb the query.
        /// </summary>
        protected virtual void OnHolesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (HoleModel oldItem in e.OldItems)
                {
                    foreach (object canvasObject in CanvasObjects.Where(elem => elem is HoleVM && (elem as HoleVM).ParentModel == oldItem).ToList())
                    {
                        CanvasObjects.Remove(canvasObject);
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (HoleModel newItem in e.NewItems)
                {
                    CanvasObjects.Add(new HoleVM(newItem));
                }
            }
        }

        /// <summary>
        /// No change handler is attached to either spring collection; they reach the UI only
        /// through the composite collections built in the constructor.
        /// </summary>
        public ObservableCollection<SpringModel> NodeSprings
        {
            get
            {
                if (mNodeSprings == null)
                    mNodeSprings = DManager.Input.NodeSprings;
                return mNodeSprings;
            }
        }

        public ObservableCollection<SpringModel> EdgeSprings
        {
            get
            {
                if (mEdgeSprings == null)
                    mEdgeSprings = DManager.Input.EdgeSprings;
                return mEdgeSprings;
            }
        }

        public CompositeCollection NodeSpringCollection
        {
            get { return mNodeSpringCollection; }
        }

        public CompositeCollection EdgeSpringCollection
        {
            get { return mEdgeSpringCollection; }
        }

        [XmlIgnore]
        public double CurrentLongestEdge
        {
            get { return mCurrentLongestEdge; }
            set
            {
                if (mCurrentLongestEdge != value)
                {
                    mCurrentLongestEdge = value;
                    OnPropertyChanged("CurrentLongestEdge", null);
                }
            }
        }

        [XmlIgnore]
        public string OOFEMText
        {
            get { return mOOFEMText; }
            set
            {
                if (mOOFEMText != value)
                {
                    mOOFEMText = value;
                    OnPropertyChanged("OOFEMText", null);
                }
            }
        }

        public ObservableCollection<Lastfall> Lastfälle
        {
            get
            {
                if (mLastfälle == null)
                {
                    mLastfälle = DManager.Input.Lastfälle;
                    mLastfälle.CollectionChanged += OnLastfälleCollectionChanged;
                }
                return mLastfälle;
            }
        }

        /// <summary>
        /// Subscribes to each Lastfall added and unsubscribes from each removed, so any property
        /// change of a load case refreshes the HasLoad flags.
        /// </summary>
        protected virtual void OnLastfälleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Lastfall oldItem in e.OldItems)
                {
                    oldItem.PropertyChanged -= Lastfall_PropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (Lastfall newItem in e.NewItems)
                {
                    newItem.PropertyChanged += Lastfall_PropertyChanged;
                }
            }
        }

        private void Lastfall_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateHasLoadProperty();
        }

        /// <summary>
        /// Sets HasLoad on every node and edge to true only if the Lastfall shown in
        /// VManager.CurrentSystemDisplayLastfall has a point or edge load referring to it. With no
        /// displayed Lastfall, every flag becomes false. Each element scans the full load list, so
        /// the cost grows with elements times loads.
        /// </summary>
        private void UpdateHasLoadProperty()
        {
            foreach (NodeModel node in UserNodes)
            {
                bool hasLoad = false;
                if (VManager.CurrentSystemDisplayLastfall != null)
                {
                    foreach (Punktlast load in ((Lastfall)VManager.CurrentSystemDisplayLastfall).PointLoads)
                    {
                        if (load.Node == node)
                        {
                            hasLoad = true;
                            break;
                        }
                    }
                }
                node.HasLoad = hasLoad;
            }
            foreach (EdgeModel edge in UserEdges)
            {
                bool hasLoad = false;
                if (VManager.CurrentSystemDisplayLastfall != null)
                {
                    foreach (Linienlast load in ((Lastfall)VManager.CurrentSystemDisplayLastfall).EdgeLoads)
                    {
                        if (load.Edge == edge)
                        {
                            hasLoad = true;
                            break;
                        }
                    }
                }
                edge.HasLoad = hasLoad;
            }
        }

        public ObservableCollection<LastfallKombination> LastfallKombinationen
        {
            get
            {
                if (mLastfallKombinationen == null)
                {
                    mLastfallKombinationen = DManager.Input.LastfallKombinationen;
                    mLastfallKombinationen.CollectionChanged += OnLastfallKombinationenCollectionChanged;
                }
                return mLastfallKombinationen;
            }
        }

        protected virtual void OnLastfallKombinationenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (LastfallKombination oldItem in e.OldItems)
                {
                }
            }
            if (e.NewItems != null)
            {
                foreach (LastfallKombination newItem in e.NewItems)
                {
                }
            }
        }

        /// <summary>
        /// Turning self-weight off removes the first master Lastfall, if there is one. Turning it
        /// on inserts a new master Lastfall at index 0 unless createMasterLastfallOnEnable is
        /// false. Setting the current value again does nothing.
        /// </summary>
        public bool EigengewichtAktiviert
        {
            get { return mEigengewichtAktiviert; }
            set
            {
                if (mEigengewichtAktiviert != value)
                {
                    mEigengewichtAktiviert = value;
                    OnPropertyChanged("EigengewichtAktiviert", value);
                    if (!mEigengewichtAktiviert)
                    {
                        // Count and First each run the Where query over Lastfälle again.
                        IEnumerable<Lastfall> masterLastfälle = Lastfälle.Where(s => s.IstMasterlastfall);
                        if (masterLastfälle.Count() > 0)
                        {
                            Lastfall masterLastfall = masterLastfälle.First();
                            Lastfälle.Remove(masterLastfall);
                        }
                    }
                    else if (createMasterLastfallOnEnable)
                    {
                        CreateMasterLastfall();
                    }
                }
            }
        }

        [XmlIgnore]
        public Dictionary<string, string> ConcreteClasses { get; private set; }

        /// <summary>
        /// Keeps the current UI culture, fills the concrete classes, takes the mesh size from the
        /// settings, puts the highlight surface on the canvas and builds the spring lists used by
        /// the UI. It also listens to VManager so that changing the displayed Lastfall refreshes
        /// the HasLoad flags.
        /// </summary>
        public MainViewModel(MainWindow mainWindow)
        {
            Globals.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
            mMainWindow = mainWindow;
            ConcreteClasses = Betonfestigkeiten.ConcreteClassDictionary;
            DataManager.Instance.Input.TriangleMaxEdgeLength = Properties.Settings.Default.TriangleMeshSize;
            currentHighlightSurface = new HighlightSurfaceVM();
            CanvasObjects.Add(currentHighlightSurface);

            // The node spring list starts with SpringModel.EmptySpring, followed by the live
            // NodeSprings collection.
            mNodeSpringCollection = new CompositeCollection();
            CollectionContainer nodeSpringContainer = new CollectionContainer();
            nodeSpringContainer.Collection = NodeSprings;
            mNodeSpringCollection.Add(SpringModel.EmptySpring);
            mNodeSpringCollection.Add(nodeSpringContainer);

            // The edge list starts with BeamOrSpring.EmptyModel, followed by the edge springs and
            // then the beams, each as a live CollectionContainer.
            mEdgeSpringCollection = new CompositeCollection();
            CollectionContainer edgeSpringContainer = new CollectionContainer();
            edgeSpringContainer.Collection = EdgeSprings;
            mEdgeSpringCollection.Add(BeamOrSpring.EmptyModel);
            mEdgeSpringCollection.Add(edgeSpringContainer);
            CollectionContainer beamContainer = new CollectionContainer();
            beamContainer.Collection = Beams;
            mEdgeSpringCollection.Add(beamContainer);

            VManager.PropertyChanged += VManager_PropertyChanged;
        }

        private void VManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentSystemDisplayLastfall")
                UpdateHasLoadProperty();
        }

        /// <summary>
        /// Sets up a new model: the self-weight Lastfall, one surface marked as the master surface,
        /// and the default norm from the settings.
        /// </summary>
        internal void Initialize()
        {
            // Reset clears CanvasObjects, which also drops the highlight surface; it is added back
            // here.
            CanvasObjects.Add(currentHighlightSurface);
            CreateMasterLastfall();
            SurfaceModel masterSurface = new SurfaceModel();
            masterSurface.IsMasterSurface = true;
            UserSurfaces.Add(masterSurface);
            DataManager.Instance.Input.CurrentNorm = NormHandler.Instance.GetNorm(Properties.Settings.Default.DefaultNormType, false);
        }

        /// <summary>
        /// The self-weight case is inserted at index 0, so it comes before every other Lastfall.
        /// </summary>
        private void CreateMasterLastfall()
        {
            Lastfall masterLastfall = new Lastfall();
            masterLastfall.Name = "Eigengewicht";
            masterLastfall.HatEigenlast = true;
            masterLastfall.IstMasterlastfall = true;
            Lastfälle.Insert(0, masterLastfall);
        }

        /// <summary>
        /// Sizes the canvas from the node bounding box, which is stretched to include the origin.
        /// Example: nodes at X 2 and 10 give min 0 and max 10, so width = 10 * ScaleFactor +
        /// VisualTranslateX + 50. With no nodes, the size is fixed at 300 by 300.
        /// </summary>
        internal void UpdateRequiredCanvasSize()
        {
            if (UserNodes.Count == 0)
            {
                VManager.RequiredCanvasSize = new Size(300d, 300d);
                return;
            }
            double maxNodeX = double.MinValue;
            double maxNodeY = double.MinValue;
            double minNodeX = double.MaxValue;
            double minNodeY = double.MaxValue;
            foreach (NodeModel node in UserNodes)
            {
                maxNodeX = Math.Max(maxNodeX, node.X);
                maxNodeY = Math.Max(maxNodeY, node.Y);
                minNodeX = Math.Min(minNodeX, node.X);
                minNodeY = Math.Min(minNodeY, node.Y);
            }
            if (minNodeX > 0d)
                minNodeX = 0d;
            if (minNodeY > 0d)
                minNodeY = 0d;
            // Min and max can only be equal and nonzero here when every node has the same negative
            // coordinate. Example: all X are -5, so max becomes 0 and the width is 5.
            if (minNodeX == maxNodeX && minNodeX != 0d)
            {
                if (minNodeX < maxNodeX)
                    minNodeX = 0d;
                else
                    maxNodeX = 0d;
            }
            if (minNodeY == maxNodeY && minNodeY != 0d)
            {
                if (minNodeY < maxNodeY)
                    minNodeY = 0d;
                else
                    maxNodeY = 0d;
            }
            double width = Math.Abs(maxNodeX - minNodeX);
            double height = Math.Abs(maxNodeY - minNodeY);
            width = width * VManager.ScaleFactor + VManager.VisualTranslateX + 50d;
            height = height * VManager.ScaleFactor + VManager.VisualTranslateY + 50d;
            VManager.RequiredCanvasSize = new Size(width, height);
        }

        public void SetHighlightSurface(SurfaceModel sm)
        {
            if (sm != null)
            {
                currentHighlightSurface.ParentSurfaceModel = sm;
                return;
            }
            currentHighlightSurface.ParentSurfaceModel = null;
        }

        /// <summary>
        /// Saves a backup first, then numbers the nodes 1..n in UserNodes order (IDs 3, 7, 9 become
        /// 1, 2, 3). It then picks the result view: Lastfall results when there are no
        /// combinations, combinations otherwise. The FE run, the deformation check and the redraw
        /// happen inside the progress dialog.
        /// </summary>
        public void CalculateResultNew()
        {
            SaveBackup();
            int nodeID = 1;
            foreach (NodeModel node in UserNodes)
            {
                node.ID = nodeID;
                nodeID++;
            }
            if (LastfallKombinationen.Count == 0)
            {
                mMainWindow.ResultViewerInstance.LFRadio.IsChecked = true;
                mMainWindow.ResultViewerInstance.LFKRadio.IsEnabled = false;
            }
            else
            {
                mMainWindow.ResultViewerInstance.LFKRadio.IsEnabled = true;
                mMainWindow.ResultViewerInstance.LFKRadio.IsChecked = true;
            }
            bool verformungOutOfRange = false;
            // The flag is set inside the dialog's action and read after Execute returns, so the
            // warning box appears after the dialog has closed.
            ProgressDialog.Execute(mMainWindow, " ", () =>
            {
                // Old output is cleared before the run. If ExecuteFEProcess returns false, the
                // action ends without visualising, but the result tab is still shown below.
                DManager.Output.ClearAll();
                if (!new FELibrary.FEProcessor().ExecuteFEProcess(GlobalSettings.Instance.LinesplitMaxSegmentLength, DManager.Input.TriangleMaxEdgeLength))
                    return;
                foreach (Lastfall lastfall in Lastfälle)
                {
                    // Any Lastfall whose largest element deformation exceeds 1000 in absolute
                    // value stops the scan and triggers the warning below.
                    if (Math.Abs(DataManager.Instance.Output.LastfallErgebnisse[lastfall].FEResult.MaxFEElementResult.Verformung) > 1000d)
                    {
                        verformungOutOfRange = true;
                        break;
                    }
                }
                ProgressDialog.Current.Report("Darstellung der Ergebnisse...");
                mMainWindow.VisualizeResults();
                ProgressDialog.Current.Report("Aktualisieren der Bilder im Druckdokument...");
                ImageHandler.UpdateAllImages();
            }, ProgressDialogSettings.WithSubLabel, "System wird berechnet");
            mMainWindow.ShowResultTab();
            if (verformungOutOfRange)
                MessageBox.Show("Steifigkeitsmatrix singulär oder Verformungsgrenze erreicht! Bitte überprüfen Sie das System auf korrekte Lagerbedingungen.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// SaveBackup and LoadBackup use the same file name, so LoadBackup restores the state saved
        /// at the last calculation.
        /// </summary>
        private void SaveBackup()
        {
            string backupFileName = PolluxFileHelper.PolluxBackupFileName;
            SerializeToXML(backupFileName);
        }

        internal void LoadBackup()
        {
            DeserializeFromXML(PolluxFileHelper.PolluxBackupFileName);
        }

        /// <summary>
        /// Resets the point, line and surface loads of every element and zeroes the stored
        /// last-result values of mesh triangles and vertices. The mesh part runs only when a
        /// triangle result with triangles exists.
        /// </summary>
        private void ResetLoads()
        {
            foreach (NodeModel node in UserNodes)
            {
                node.PunktLast.Reset();
            }
            foreach (EdgeModel edge in UserEdges)
            {
                edge.LinienLast.Reset();
            }
            foreach (SurfaceModel surface in UserSurfaces)
            {
                surface.SurfaceLoad.Reset();
            }
            TriangleResult triangleResult = DataManager.Instance.Output.TriangleResult;
            if (triangleResult != null && triangleResult.CurrentTriangles != null)
            {
                foreach (TriangleElement triangle in triangleResult.CurrentTriangles.Values)
                {
                    triangle.LastDw = 0d;
                }
                foreach (TriangleNet.Geometry.Vertex vertex in triangleResult.CurrentMesh.Vertices)
                {
                    vertex.LastDw = 0d;
                    vertex.LastRu = 0d;
                    vertex.LastRv = 0d;
                }
            }
        }

        public void SerializeToXML(string filename)
        {
            // TriangleMaxEdgeLength, Bettungsmodul and Theta are formatted with Globals.CurrentCulture.
            // The loader parses them with the Locale attribute written below.
            XElement systemElement = new XElement("System",
                new XElement("Projekt", DManager.Input.ProjectName),
                new XElement("Position", DManager.Input.Positionsbezeichnung),
                new XElement("TriangleMaxEdgeLength", DManager.Input.TriangleMaxEdgeLength.ToString(Globals.CurrentCulture)),
                new XElement("IstBodenplatte", DManager.Input.IstBodenplatte.ToString()),
                new XElement("Bettungsmodul", DManager.Input.Bettungsmodul.ToString(Globals.CurrentCulture)),
                new XElement("EigengewichtAktiviert", mEigengewichtAktiviert.ToString()),
                new XElement("VerwendeMindestbewehrung", DManager.Input.VerwendeMindestbewehrung.ToString()),
                new XElement("VerwendeMindestbewehrungBalken", DManager.Input.VerwendeMindestbewehrungBalken.ToString()),
                new XElement("BerechneThetaAutomatisch", DManager.Input.CalculateThetaAutomatically.ToString()),
                new XElement("Theta", DManager.Input.Theta.ToString(Globals.CurrentCulture)),
                new XElement("Norm", DManager.Input.CurrentNorm.Type.ToString()),
                new XElement("AussergewoehnlicheBemessungAktiviert", DManager.Input.IsAussergewoehnlicheBelastung.ToString()));

            // Child order: system settings, print document, springs, beams, nodes, edges, holes,
            // surfaces, load cases, combinations and images. Only images that are not automatic
            // are saved.
            XElement root = new XElement("PolluxSaveFile",
                systemElement,
                PolluxDocument.Current.SerializeToXML(),
                new XElement("NodeSprings", NodeSprings.Select(s => s.SerializeToXML())),
                new XElement("EdgeSprings", EdgeSprings.Select(s => s.SerializeToXML())),
                new XElement("Beams", Beams.Select(b => b.SerializeToXML())),
                new XElement("UserNodes", UserNodes.Select(n => n.SerializeToXML())),
                new XElement("UserEdges", UserEdges.Select(e => e.SerializeToXML())),
                new XElement("Holes", Holes.Select(hole => hole.SerializeToXML())),
                new XElement("Surfaces", UserSurfaces.Select(s => s.SerializeToXML())),
                new XElement("Lastfälle", Lastfälle.Select(l => l.SerializeToXML())),
                new XElement("Lastfallkombinationen", LastfallKombinationen.Select(lfk => lfk.SerializeToXML())),
                new XElement("Images", ImageHandler.DocumentImages.Where(image => !image.IsAutomaticImage).Select(image => image.SerializeToXML())));

            XDocument document = new XDocument(root);
            // Version and Locale are root attributes; DeserializeFromXML reads Locale back to
            // parse the numbers.
            root.Add(new XAttribute("Version", Util.AssemblyHelper.GetFullVersionNumber()));
            root.Add(new XAttribute("Locale", Thread.CurrentThread.CurrentUICulture.Name));
            string xmlText = document.ToString();
            StringEncryptor.EncryptWithInternalKey(xmlText);
            // The XML text is compressed and the result is written as the file content.
            string compressedText = StringCompression.CompressString(xmlText);
            File.WriteAllText(filename, compressedText);
        }

        /// <summary>
        /// Loads a save file and replaces the current model with it. A missing file only shows a
        /// message and returns before Reset, so the open model stays. Reset runs before parsing, so
        /// a file that fails to parse leaves an empty model behind.
        /// </summary>
        public void DeserializeFromXML(string filename)
        {
            if (!File.Exists(filename))
            {
                MessageBox.Show(string.Format("Die folgende Datei konnte nicht geladen werden, da sie nicht existiert: {0}", filename), "Datei nicht gefunden", MessageBoxButton.OK);
                return;
            }
            string fileContent = File.ReadAllText(filename);
            try
            {
                // Text that cannot be decompressed is kept as read, so uncompressed files still
                // load.
                fileContent = StringCompression.DecompressString(fileContent);
            }
            catch (Exception)
            {
            }
            // Text that begins with neither an XML declaration nor the root tag is decrypted
            // before parsing.
            if (!fileContent.StartsWith("<?xml") && !fileContent.StartsWith("<PolluxSaveFile"))
                fileContent = StringEncryptor.DecryptWithInternalKey(fileContent);

            Reset();
            XDocument document = XDocument.Parse(fileContent);
            XElement root = document.Root;

            // Numbers are parsed with the culture named in the Locale attribute, falling back to
            // the UI culture; the culture is set back to the UI culture at the end.
            Globals.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
            if (root.Attribute("Locale") != null)
                Globals.CurrentCulture = new CultureInfo(root.Attribute("Locale").Value);

            XElement systemElement = root.Element("System");
            if (systemElement != null)
            {
                if (systemElement.Element("Projekt") != null)
                    DManager.Input.ProjectName = systemElement.Element("Projekt").Value;
                if (systemElement.Element("Position") != null)
                    DManager.Input.Positionsbezeichnung = systemElement.Element("Position").Value;
                if (systemElement.Element("TriangleMaxEdgeLength") != null)
                    DManager.Input.TriangleMaxEdgeLength = double.Parse(systemElement.Element("TriangleMaxEdgeLength").Value, Globals.CurrentCulture);
                if (systemElement.Element("IstBodenplatte") != null)
                    DManager.Input.IstBodenplatte = bool.Parse(systemElement.Element("IstBodenplatte").Value);
                if (systemElement.Element("Bettungsmodul") != null)
                    DManager.Input.Bettungsmodul = double.Parse(systemElement.Element("Bettungsmodul").Value, Globals.CurrentCulture);
                if (systemElement.Element("EigengewichtAktiviert") != null)
                {
                    // The flag is switched off only around this assignment, so turning self-weight
                    // on here creates no extra master Lastfall; the file's own load cases are
                    // added later.
                    createMasterLastfallOnEnable = false;
                    EigengewichtAktiviert = bool.Parse(systemElement.Element("EigengewichtAktiviert").Value);
                    createMasterLastfallOnEnable = true;
                }
                if (systemElement.Element("VerwendeMindestbewehrung") != null)
                    DManager.Input.VerwendeMindestbewehrung = bool.Parse(systemElement.Element("VerwendeMindestbewehrung").Value);
                if (systemElement.Element("VerwendeMindestbewehrungBalken") != null)
                    DManager.Input.VerwendeMindestbewehrungBalken = bool.Parse(systemElement.Element("VerwendeMindestbewehrungBalken").Value);
                if (systemElement.Element("AussergewoehnlicheBemessungAktiviert") != null)
                    DManager.Input.IsAussergewoehnlicheBelastung = bool.Parse(systemElement.Element("AussergewoehnlicheBemessungAktiviert").Value);

                // Without a Norm element, CurrentNorm keeps the default set by Reset.
                Norm norm = NormHandler.Instance.GetNorm(default(NormType), DManager.Input.IsAussergewoehnlicheBelastung);
                if (systemElement.Element("Norm") != null)
                {
                    NormType normType = (NormType)Enum.Parse(typeof(NormType), systemElement.Element("Norm").Value);
                    norm = NormHandler.Instance.GetNorm(normType, DManager.Input.IsAussergewoehnlicheBelastung);
                    DManager.Input.CurrentNorm = norm;
                }
                if (systemElement.Element("BerechneThetaAutomatisch") != null)
                    DManager.Input.CalculateThetaAutomatically = bool.Parse(systemElement.Element("BerechneThetaAutomatisch").Value);
                if (systemElement.Element("Theta") != null)
                    DManager.Input.Theta = double.Parse(systemElement.Element("Theta").Value, Globals.CurrentCulture);
            }

            if (root.Element("PrintDocument") != null)
                PolluxDocument.Current.DeserializeFromXML(root.Element("PrintDocument"));

            // The springs and beams are read before the nodes and edges.
            if (root.Element("NodeSprings") != null)
            {
                foreach (XElement springElement in root.Element("NodeSprings").Elements("Spring"))
                {
                    SpringModel spring = new SpringModel();
                    spring.DeserializeFromXML(springElement);
                    NodeSprings.Add(spring);
                }
            }
            if (root.Element("EdgeSprings") != null)
            {
                foreach (XElement springElement in root.Element("EdgeSprings").Elements("Spring"))
                {
                    SpringModel spring = new SpringModel();
                    spring.DeserializeFromXML(springElement);
                    EdgeSprings.Add(spring);
                }
            }
            if (root.Element("Beams") != null)
            {
                foreach (XElement beamElement in root.Element("Beams").Elements("Beam"))
                {
                    BeamModel beam = new BeamModel();
                    beam.DeserializeFromXML(beamElement);
                    Beams.Add(beam);
                }
            }
            // UserNodes and UserEdges are read without a presence check, so a file lacking either
            // section throws here.
            foreach (XElement nodeElement in root.Element("UserNodes").Elements("Node"))
            {
                NodeModel node = new NodeModel();
                node.DeserializeFromXML(nodeElement);
                UserNodes.Add(node);
            }
            foreach (XElement edgeElement in root.Element("UserEdges").Elements("Edge"))
            {
                EdgeModel edge = new EdgeModel();
                edge.DeserializeFromXML(edgeElement);
                UserEdges.Add(edge);
            }
            if (root.Element("Holes") != null)
            {
                foreach (XElement holeElement in root.Element("Holes").Elements("Hole"))
                {
                    HoleModel hole = new HoleModel();
                    hole.DeserializeFromXML(holeElement);
                    Holes.Add(hole);
                }
            }
            if (root.Element("Surfaces") != null)
            {
                foreach (XElement surfaceElement in root.Element("Surfaces").Elements("Surface"))
                {
                    SurfaceModel surface = new SurfaceModel();
                    surface.DeserializeFromXML(surfaceElement);
                    UserSurfaces.Add(surface);
                }
            }
            if (root.Element("Lastfälle") != null)
            {
                foreach (XElement lastfallElement in root.Element("Lastfälle").Elements("Lastfall"))
                {
                    Lastfall lastfall = new Lastfall();
                    lastfall.DeserializeFromXML(lastfallElement);
                    // Loads keep only IDs after deserialization; they are linked to the node and
                    // edge objects here, which is why nodes and edges must be read first.
                    foreach (Punktlast pointLoad in lastfall.PointLoads)
                    {
                        pointLoad.Node = NodeModel.GetNodeWithID(pointLoad.NodeID);
                    }
                    foreach (Linienlast edgeLoad in lastfall.EdgeLoads)
                    {
                        edgeLoad.Edge = EdgeModel.GetEdgeWithID(edgeLoad.EdgeID);
                    }
                    Lastfälle.Add(lastfall);
                }
                // Combinations are read only when a Lastfälle section exists.
                if (root.Element("Lastfallkombinationen") != null)
                {
                    foreach (XElement kombinationElement in root.Element("Lastfallkombinationen").Elements("Lastfallkombination"))
                    {
                        LastfallKombination kombination = new LastfallKombination();
                        kombination.DeserializeFromXML(kombinationElement);
                        LastfallKombinationen.Add(kombination);
                    }
                }
            }
            if (root.Element("RawResults") != null)
            {
                foreach (XElement rawResultElement in root.Element("RawResults").Elements())
                {
                    // The first two characters of the element name are dropped and the rest is
                    // parsed as the Lastfall ID. Raw results whose Lastfall is not found are
                    // skipped.
                    int lastfallID = int.Parse(rawResultElement.Name.ToString().Remove(0, 2));
                    string rawResultData = rawResultElement.Value;
                    Lastfall lastfall = Lastfall.GetLastfallWithID(lastfallID);
                    if (lastfall != null)
                        lastfall.RawResultData = rawResultData;
                }
            }
            if (root.Element("Images") != null)
            {
                foreach (XElement imageElement in root.Element("Images").Elements("Image"))
                {
                    DocImage image = new DocImage();
                    image.DeserializeFromXML(imageElement);
                    ImageHandler.DocumentImages.Add(image);
                    image.RenderImage();
                }
            }
            Globals.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
            // The HasLoad flags are refreshed once all loads are in place.
            UpdateHasLoadProperty();
        }

        /// <summary>
        /// Returns false when the input is not a valid system or when a surface's reinforcement
        /// distances are invalid. Empty load cases and combinations are removed before the surface
        /// check, so they are gone even if the check then fails.
        /// </summary>
        internal bool CheckSystemForValidity()
        {
            if (!DManager.Input.IsValidSystem)
            {
                MessageBox.Show("Es müssen mindestens drei Punkte angelegt werden, die nicht auf einer Linie liegen, um eine Berechnung durchzuführen zu können.", "Unzureichende Eingabe", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            CheckForEmptyLoads();
            if (!AreSurfacesValid())
                return false;
            return true;
        }

        /// <summary>
        /// A surface is invalid if any of its four reinforcement distances exceeds half its
        /// thickness. Example: thickness 0.20 and d_x_u 0.12 is invalid, because 0.12 &gt; 0.10.
        /// All invalid surfaces are listed in a single message.
        /// </summary>
        private bool AreSurfacesValid()
        {
            List<string> invalidSurfaces = new List<string>();
            foreach (SurfaceModel surface in DManager.Input.UserSurfaces)
            {
                BetonDaten concrete = surface.CustomConcreteSettings;
                if (concrete.d_x_u > concrete.Thickness / 2d || concrete.d_x_o > concrete.Thickness / 2d || concrete.d_y_u > concrete.Thickness / 2d || concrete.d_y_o > concrete.Thickness / 2d)
                    invalidSurfaces.Add(surface.SurfaceName);
            }
            if (invalidSurfaces.Count == 0)
                return true;

            string message = "Die Bewehrungsabstände bei mindestens einer Fläche sind größer als die halbe Plattendicke. Die Berechnung kann daher nicht durchgeführt werden.\nFolgende Flächen sind betroffen:\n";
            foreach (string surfaceName in invalidSurfaces)
            {
                message = message + "   " + surfaceName + "\n";
            }
            MessageBox.Show(message, "Unzulässige Bewehrungsabstände", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return false;
        }

        /// <summary>
        /// Lists the empty Lastfälle and combinations in one notice and then removes them. A
        /// removal here runs the usual collection change handlers.
        /// </summary>
        private bool CheckForEmptyLoads()
        {
            string lastfallText = "Lastfälle:\n";
            string kombinationText = "Lastfallkombinationen:\n";
            List<Lastfall> emptyLastfälle = new List<Lastfall>();
            List<LastfallKombination> emptyKombinationen = new List<LastfallKombination>();
            foreach (Lastfall lastfall in Lastfälle)
            {
                if (lastfall.IsEmpty())
                {
                    lastfallText = lastfallText + "   " + lastfall.Name + "\n";
                    emptyLastfälle.Add(lastfall);
                }
            }
            foreach (LastfallKombination kombination in LastfallKombinationen)
            {
                if (kombination.IsEmpty)
                {
                    kombinationText = kombinationText + "   " + kombination.Name + "\n";
                    emptyKombinationen.Add(kombination);
                }
            }
            if (emptyLastfälle.Count > 0 || emptyKombinationen.Count > 0)
            {
                string message = "Es wurden folgende leere Lastfälle oder Lastfallkombinationen gefunden. Diese werden vor der Berechnung automatisch entfernt:\n\n";
                if (emptyLastfälle.Count > 0)
                    message += lastfallText;
                if (emptyKombinationen.Count > 0)
                    message += kombinationText;
                MessageBox.Show(message, "Leere Lastfälle / -kombinationen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            foreach (Lastfall lastfall in emptyLastfälle)
            {
                Lastfälle.Remove(lastfall);
            }
            foreach (LastfallKombination kombination in emptyKombinationen)
            {
                LastfallKombinationen.Remove(kombination);
            }
            return true;
        }

        /// <summary>
        /// Clears the canvas and all data, resets the ID counters of every model type, restores the
        /// default norm and master concrete data, and clears the document images.
        /// </summary>
        internal void Reset()
        {
            CanvasObjects.Clear();
            DataManager.Instance.ResetAll();
            DataManager.Instance.Input.CurrentNorm = NormHandler.Instance.GetNorm(Properties.Settings.Default.DefaultNormType, false);
            NodeModel.ResetID();
            EdgeModel.ResetID();
            HoleModel.ResetID();
            SurfaceModel.ResetID();
            SpringModel.ResetID();
            BeamModel.ResetID();
            Lastfall.ResetID();
            LastfallKombination.ResetID();
            SpringModel.ResetID();
            SurfaceModel.MasterBetonDaten = new BetonDaten();
            ImageHandler.ClearImages();
        }

        /// <summary>
        /// Cancels an edge that has been started: the first picked node is unselected and
        /// forgotten.
        /// </summary>
        internal void EscapePressedInEdgeMode()
        {
            if (firstSelected != null)
            {
                firstSelected.IsSelected = false;
                firstSelected = null;
            }
        }

        /// <summary>
        /// Selected edges are deleted before selected nodes, so each node's delete prompt lists
        /// only edges that are still left.
        /// </summary>
        internal void DeleteSelection()
        {
            foreach (object selectedEdge in SelectionHandler.SelectionHandler.SelectedObjects.Where(x => x is EdgeModel))
            {
                DeleteEdge(selectedEdge as EdgeModel);
            }
            foreach (object selectedNode in SelectionHandler.SelectionHandler.SelectedObjects.Where(x => x is NodeModel))
            {
                DeleteNode(selectedNode as NodeModel);
            }
        }
    }
}
