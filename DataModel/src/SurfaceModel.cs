using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace DataModel
{
    /// <summary>
    /// A slab region bounded by edges, with its own concrete data. The master surface stands for
    /// the whole plate outside all other surfaces and uses MasterBetonDaten.
    /// </summary>
    public class SurfaceModel : Model, IPolluxSaveElement
    {
        /// <summary>
        /// Outcome of the outline check of SurfaceEdges.
        /// </summary>
        public enum SurfaceCheckResult { OK, ElementSplitted, SurfaceOpened, ElementOrphaned, UnknownError }

        /// <summary>
        /// IDs must be unique: assigning a used ID throws; nextID is raised past the new ID.
        /// </summary>
        public int ID
        {
            get { return mID; }
            set
            {
                if (mID != value)
                {
                    if (activeSurfaces.ContainsKey(value))
                    {
                        throw new Exception("Surface with ID already exists");
                    }
                    RemoveSurface(mID);
                    mID = value;
                    activeSurfaces[mID] = this;
                    if (nextID <= mID)
                    {
                        nextID = mID + 1;
                    }
                }
            }
        }
        public string SurfaceName
        {
            get { return mSurfaceName; }
            set
            {
                if (mSurfaceName != value)
                {
                    mSurfaceName = value;
                    OnPropertyChanged("SurfaceName", value);
                    OnPropertyChanged("SurfaceLabel");
                }
            }
        }
        public bool IsMasterSurface
        {
            get { return mIsMasterSurface; }
            set
            {
                if (mIsMasterSurface != value)
                {
                    mIsMasterSurface = value;
                    OnPropertyChanged("IsMasterSurface", value);
                }
            }
        }
        /// <summary>
        /// Concrete data of the master surface, shared project-wide; reset with a new project.
        /// </summary>
        public static BetonDaten MasterBetonDaten { get; set; } = new BetonDaten();

        /// <summary>
        /// The master surface reads and writes MasterBetonDaten, every other surface its own data.
        /// </summary>
        public BetonDaten CustomConcreteSettings
        {
            get { return IsMasterSurface ? MasterBetonDaten : mCustomConcreteSettings; }
            set
            {
                if (IsMasterSurface)
                {
                    MasterBetonDaten = value;
                }
                else
                {
                    mCustomConcreteSettings = value;
                }
                OnPropertyChanged("CustomConcreteSettings", value);
            }
        }
        /// <summary>
        /// Every change of the outline raises SurfaceLabel, which the surface window listens for.
        /// </summary>
        public ObservableCollection<EdgeModel> SurfaceEdges { get; } = new ObservableCollection<EdgeModel>();

        /// <summary>
        /// Name and edge IDs, e.g. "Fläche 2 (1, 2, 3)".
        /// </summary>
        public string SurfaceLabel
        {
            get { return string.Format("{0} ({1})", SurfaceName, string.Join(", ", SurfaceEdges.Select(e => e.ID))); }
        }
        /// <summary>
        /// Sum of the surface loads of the current load case, collected during the analysis.
        /// </summary>
        public Last SurfaceLoad
        {
            get
            {
                if (mSurfaceLoad == null)
                {
                    mSurfaceLoad = new Last();
                }
                return mSurfaceLoad;
            }
        }

        /// <summary>
        /// OK when SurfaceEdges form one closed loop: every node is met by exactly two of them and
        /// all of them are connected.
        /// </summary>
        public SurfaceCheckResult IsClosed
        {
            get
            {
                if (SurfaceEdges.Any(e => e.StartNode == null || e.EndNode == null || e.StartNode == e.EndNode))
                {
                    return SurfaceCheckResult.UnknownError;
                }
                Dictionary<NodeModel, int> edgesAtNode = new Dictionary<NodeModel, int>();
                foreach (NodeModel node in SurfaceEdges.SelectMany(e => new[] { e.StartNode, e.EndNode }))
                {
                    edgesAtNode[node] = edgesAtNode.ContainsKey(node) ? edgesAtNode[node] + 1 : 1;
                }
                if (edgesAtNode.Values.Any(count => count > 2))
                {
                    return SurfaceCheckResult.ElementSplitted;
                }
                if (SurfaceEdges.Count > 1 && SurfaceEdges.Any(e => edgesAtNode[e.StartNode] == 1 && edgesAtNode[e.EndNode] == 1))
                {
                    return SurfaceCheckResult.ElementOrphaned;
                }
                if (SurfaceEdges.Count == 0 || edgesAtNode.Values.Any(count => count == 1))
                {
                    return SurfaceCheckResult.SurfaceOpened;
                }
                // Walk the loop from the first edge; edges left over form a second, separate loop.
                HashSet<EdgeModel> reached = new HashSet<EdgeModel>();
                Stack<EdgeModel> open = new Stack<EdgeModel>();
                open.Push(SurfaceEdges[0]);
                while (open.Count > 0)
                {
                    EdgeModel edge = open.Pop();
                    if (reached.Add(edge))
                    {
                        foreach (EdgeModel next in SurfaceEdges.Where(e => e.SharesStartOrEndpointWithEdge(edge)))
                        {
                            open.Push(next);
                        }
                    }
                }
                return reached.Count == SurfaceEdges.Count ? SurfaceCheckResult.OK : SurfaceCheckResult.ElementOrphaned;
            }
        }

        public override string ToString()
        {
            return SurfaceName;
        }

        private int mID;
        private string mSurfaceName;
        private bool mIsMasterSurface;
        private BetonDaten mCustomConcreteSettings = new BetonDaten();
        private Last mSurfaceLoad;

        private static int nextID = 1;
        private static Dictionary<int, SurfaceModel> activeSurfaces = new Dictionary<int, SurfaceModel>();

        /// <summary>
        /// Takes the next free ID and registers itself.
        /// </summary>
        public SurfaceModel()
        {
            mID = nextID++;
            activeSurfaces.Add(mID, this);
            mSurfaceName = "Fläche " + mID;
            SurfaceEdges.CollectionChanged += (sender, e) => OnPropertyChanged("SurfaceLabel");
        }

        public static void ResetID()
        {
            nextID = 1;
            activeSurfaces.Clear();
        }
        public static SurfaceModel GetSurfaceWithID(int ID)
        {
            SurfaceModel surface;
            return activeSurfaces.TryGetValue(ID, out surface) ? surface : null;
        }
        public static void RemoveSurface(int ID)
        {
            activeSurfaces.Remove(ID);
        }
        /// <summary>
        /// All registered surfaces; whichever the dictionary enumerates first comes first.
        /// </summary>
        internal static IEnumerable<SurfaceModel> ActiveSurfaces
        {
            get { return activeSurfaces.Values; }
        }
        internal static SurfaceModel GetFirstSurface()
        {
            return activeSurfaces.Values.FirstOrDefault();
        }

        /// <summary>
        /// Edges are stored by ID, so edges must be loaded before surfaces.
        /// </summary>
        public XElement SerializeToXML()
        {
            return new XElement("Surface",
                          new XElement("ID", ID),
                          new XElement("Name", mSurfaceName),
                          new XElement("IsMasterSurface", mIsMasterSurface.ToString()),
                          new XElement("Edges", SurfaceEdges.Select(e => new XElement("EdgeID", e.ID))),
                          CustomConcreteSettings.SerializeToXML());
        }
        /// <summary>
        /// IsMasterSurface is read before the concrete data, so a master surface fills
        /// MasterBetonDaten. Edge IDs with no matching edge are skipped.
        /// </summary>
        public void DeserializeFromXML(XElement root)
        {
            ID = int.Parse(root.Element("ID").Value);
            SurfaceName = root.Element("Name").Value;
            IsMasterSurface = bool.Parse(root.Element("IsMasterSurface").Value);
            foreach (XElement edgeElement in root.Element("Edges").Elements("EdgeID"))
            {
                EdgeModel edge = EdgeModel.GetEdgeWithID(int.Parse(edgeElement.Value));
                if (edge != null)
                {
                    SurfaceEdges.Add(edge);
                }
            }
            CustomConcreteSettings.DeserializeFromXML(root.Element("BetonDaten"));
        }
    }
}
