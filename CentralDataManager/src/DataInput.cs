/*
 * Holds the input for one project: its names, floor-slab and bedding settings, mesh edge length,
 * reinforcement and theta options, the selected norm, and observable collections of nodes, edges,
 * surfaces, beams, holes, springs, load cases and combinations. Most scalar setters raise a change
 * notification only when the value really changes. Theta and IsAussergewoehnlicheBelastung notify
 * on every assignment. Theta is bound to the current norm: it is clamped on each set and clamped
 * again whenever the norm is replaced. IsValidSystem checks the node list for enough distinct
 * positions. ClearAll empties every collection and restores the scalar defaults, but it leaves the
 * norm as it is.
 */
using DataModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Util.PropertyChanged;

namespace CentralDataManager
{
    /// <summary>
    /// User input for one project: geometry, supports, loads and design settings. Every collection
    /// is created on first access and is never null.
    /// </summary>
    public class DataInput : ModelBase
    {
        /// <summary>
        /// Starts as null. ClearAll sets this and the position name to an empty string, so readers
        /// must handle both null and empty.
        /// </summary>
        private string mProjectName;
        private string mPositionsbezeichnung;
        private bool mIstBodenplatte;
        /// <summary>
        /// These static initial values are the defaults restored by ClearAll.
        /// </summary>
        private static double initialBettungsmodul = 50;
        /// <summary>
        /// Instance fields take their start values from the static defaults, so a new instance
        /// matches one that has just been cleared.
        /// </summary>
        private double mBettungsmodul = initialBettungsmodul;
        private static double initialTriangleMaxEdgeLength = 0.8;
        private double mTriangleMaxEdgeLength = initialTriangleMaxEdgeLength;
        private bool mVerwendeMindestbewehrung;
        private bool mVerwendeMindestbewehrungBalken;
        private bool mCalculateThetaAutomatically = true;
        private static double initialTheta = 35;
        /// <summary>
        /// A field initialiser does not run the Theta setter, so this starting value is not clamped
        /// to the norm until Theta is assigned or the norm changes.
        /// </summary>
        private double mTheta = initialTheta;
        private bool mIsAussergewoehnlicheBelastung;
        /// <summary>
        /// Unlike the project name, the file name starts as an empty string rather than null.
        /// </summary>
        private string currentFileName = string.Empty;
        public string CurrentFileName
        {
            get { return currentFileName; }
            set
            {
                // String comparison is by value, so assigning an equal string raises no
                // notification.
                if (currentFileName != value)
                {
                    currentFileName = value;
                    OnPropertyChanged("CurrentFileName", value);
                }
            }
        }

        public string ProjectName
        {
            get { return mProjectName; }
            set
            {
                if (mProjectName != value)
                {
                    mProjectName = value;
                    OnPropertyChanged("ProjectName", value);
                }
            }
        }

        public string Positionsbezeichnung
        {
            get { return mPositionsbezeichnung; }
            set
            {
                if (mPositionsbezeichnung != value)
                {
                    mPositionsbezeichnung = value;
                    OnPropertyChanged("Positionsbezeichnung", value);
                }
            }
        }

        public bool IstBodenplatte
        {
            get { return mIstBodenplatte; }
            set
            {
                if (mIstBodenplatte != value)
                {
                    mIstBodenplatte = value;
                    OnPropertyChanged("IstBodenplatte", value);
                }
            }
        }

        public double Bettungsmodul
        {
            get { return mBettungsmodul; }
            set
            {
                // Exact double comparison, so a value that differs only by rounding still counts
                // as a change and notifies.
                if (mBettungsmodul != value)
                {
                    mBettungsmodul = value;
                    OnPropertyChanged("Bettungsmodul", value);
                }
            }
        }

        public double TriangleMaxEdgeLength
        {
            get { return mTriangleMaxEdgeLength; }
            set
            {
                if (mTriangleMaxEdgeLength != value)
                {
                    mTriangleMaxEdgeLength = value;
                    OnPropertyChanged("TriangleMaxEdgeLength", value);
                }
            }
        }

        public bool VerwendeMindestbewehrung
        {
            get { return mVerwendeMindestbewehrung; }
            set
            {
                if (mVerwendeMindestbewehrung != value)
                {
                    mVerwendeMindestbewehrung = value;
                    OnPropertyChanged("VerwendeMindestbewehrung", value);
                }
            }
        }

        public bool VerwendeMindestbewehrungBalken
        {
            get { return mVerwendeMindestbewehrungBalken; }
            set
            {
                if (mVerwendeMindestbewehrungBalken != value)
                {
                    mVerwendeMindestbewehrungBalken = value;
                    OnPropertyChanged("VerwendeMindestbewehrungBalken", value);
                }
            }
        }

        public bool CalculateThetaAutomatically
        {
            get { return mCalculateThetaAutomatically; }
            set
            {
                if (mCalculateThetaAutomatically != value)
                {
                    mCalculateThetaAutomatically = value;
                    OnPropertyChanged("CalculateThetaAutomatically", value);
                }
            }
        }

        /// <summary>
        /// The value is clamped to the current norm's range before it is stored. The notification
        /// carries the requested value, which can differ from the stored one.
        /// </summary>
        public double Theta
        {
            get { return mTheta; }
            set
            {
                double allowedTheta = value;
                // For example, with norm limits of 20 and 40, a request of 50 stores 40, while
                // listeners are told 50.
                if (allowedTheta < CurrentNorm.Min_Theta)
                    allowedTheta = CurrentNorm.Min_Theta;
                else if (allowedTheta > CurrentNorm.Max_Theta)
                    allowedTheta = CurrentNorm.Max_Theta;
                mTheta = allowedTheta;
                // The notification fires even when the stored value is unchanged. A listener that
                // reads the property back gets the clamped value.
                OnPropertyChanged("Theta", value);
            }
        }

        public bool IsAussergewoehnlicheBelastung
        {
            get { return mIsAussergewoehnlicheBelastung; }
            // There is no equality check, so every assignment pushes the value into the current
            // norm and raises a notification.
            set
            {
                mIsAussergewoehnlicheBelastung = value;
                // The flag is written into whichever norm is current at the time of the
                // assignment. Replacing CurrentNorm later does not carry the flag over to the new
                // norm.
                CurrentNorm.IsAussergewoehnlicheBelastung = mIsAussergewoehnlicheBelastung;
                OnPropertyChanged("IsAussergewoehnlicheBelastung", value);
            }
        }

        /// <summary>
        /// The field initialiser runs before the constructor, so Theta and
        /// IsAussergewoehnlicheBelastung always have a norm to use.
        /// </summary>
        private Util.Norm mCurrentNorm = Util.NormHandler.Instance.GetNorm(Util.NormType.Eurocode21, false);
        public Util.Norm CurrentNorm
        {
            get { return mCurrentNorm; }
            set
            {
                if (mCurrentNorm != value)
                {
                    // This must be stored before Theta is reassigned, or the clamp would still use
                    // the old norm's limits.
                    mCurrentNorm = value;
                    // Theta is reassigned so that it is clamped again to the new norm's limits.
                    Theta = mTheta;
                    // Listeners therefore receive the Theta notification before the CurrentNorm
                    // notification.
                    OnPropertyChanged("CurrentNorm", value);
                }
            }
        }

        private ObservableCollection<NodeModel> mUserNodes;

        /// <summary>
        /// There is no setter, so the collection instance is never replaced and bindings to it stay
        /// valid for the object's lifetime. The other collections follow the same pattern.
        /// </summary>
        public ObservableCollection<NodeModel> UserNodes
        {
            get
            {
                if (mUserNodes == null)
                {
                    mUserNodes = new ObservableCollection<NodeModel>();
                }
                return mUserNodes;
            }
        }

        private ObservableCollection<EdgeModel> mUserEdges;

        public ObservableCollection<EdgeModel> UserEdges
        {
            get
            {
                if (mUserEdges == null)
                {
                    mUserEdges = new ObservableCollection<EdgeModel>();
                }
                return mUserEdges;
            }
        }

        private ObservableCollection<SurfaceModel> mUserSurfaces;

        public ObservableCollection<SurfaceModel> UserSurfaces
        {
            get
            {
                if (mUserSurfaces == null)
                {
                    mUserSurfaces = new ObservableCollection<SurfaceModel>();
                }
                return mUserSurfaces;
            }
        }

        private ObservableCollection<BeamModel> mBeams;

        public ObservableCollection<BeamModel> Beams
        {
            get
            {
                if (mBeams == null)
                {
                    mBeams = new ObservableCollection<BeamModel>();
                }
                return mBeams;
            }
        }

        private ObservableCollection<HoleModel> mHoles;

        public ObservableCollection<HoleModel> Holes
        {
            get
            {
                if (mHoles == null)
                {
                    mHoles = new ObservableCollection<HoleModel>();
                }
                return mHoles;
            }
        }

        private ObservableCollection<SpringModel> mNodeSprings;

        public ObservableCollection<SpringModel> NodeSprings
        {
            get
            {
                if (mNodeSprings == null)
                {
                    mNodeSprings = new ObservableCollection<SpringModel>();
                }
                return mNodeSprings;
            }
        }

        private ObservableCollection<SpringModel> mEdgeSprings;

        public ObservableCollection<SpringModel> EdgeSprings
        {
            get
            {
                if (mEdgeSprings == null)
                {
                    mEdgeSprings = new ObservableCollection<SpringModel>();
                }
                return mEdgeSprings;
            }
        }

        private ObservableCollection<Lastfall> mLastfälle;

        public ObservableCollection<Lastfall> Lastfälle
        {
            get
            {
                if (mLastfälle == null)
                {
                    mLastfälle = new ObservableCollection<Lastfall>();
                }
                return mLastfälle;
            }
        }

        private ObservableCollection<LastfallKombination> mLastfallKombinationen;

        public ObservableCollection<LastfallKombination> LastfallKombinationen
        {
            get
            {
                if (mLastfallKombinationen == null)
                {
                    mLastfallKombinationen = new ObservableCollection<LastfallKombination>();
                }
                return mLastfallKombinationen;
            }
        }

        /// <summary>
        /// A system needs at least three distinct node positions. Duplicate coordinates count only
        /// once. The scan stops as soon as three are found.
        /// </summary>
        public bool IsValidSystem
        {
            get
            {
                // Fewer than three nodes can never give three distinct positions, so the scan is
                // skipped.
                if (UserNodes.Count < 3)
                    return false;
                List<Point> validPoints = new List<Point>();
                foreach (var node in UserNodes)
                {
                    bool isPointValid = true;
                    // validPoints holds at most two entries whenever this loop runs, because the
                    // outer loop stops at three, so each node is compared with at most two points.
                    foreach (Point validPoint in validPoints)
                    {
                        // Exact floating-point comparison, so nodes that are nearly coincident
                        // count as distinct.
                        if (validPoint.X == node.X && validPoint.Y == node.Y)
                            isPointValid = false;
                    }
                    if (isPointValid)
                    {
                        // Only the coordinates are copied into a Point, so the list keeps no link
                        // to the node itself.
                        validPoints.Add(new Point(node.X, node.Y));
                    }
                    // For example, nodes at (0,0), (0,0), (1,0) and (0,1): the second node is a
                    // duplicate and is skipped, and the third distinct point is found at the
                    // fourth node, which ends the loop.
                    if (validPoints.Count >= 3)
                        break;
                }
                return (validPoints.Count >= 3);
            }
        }

        /// <summary>
        /// Items are removed one at a time rather than with Clear, so observers receive a Remove
        /// event for each item instead of a Reset. Combinations are cleared before load cases, so
        /// no combination is left pointing at a removed load case.
        /// </summary>
        internal void ClearAll()
        {
            while (Holes.Count > 0)
            {
                Holes.RemoveAt(0);
            }

            while (UserNodes.Count > 0)
            {
                UserNodes.RemoveAt(0);
            }

            while (UserEdges.Count > 0)
            {
                UserEdges.RemoveAt(0);
            }

            while (UserSurfaces.Count > 0)
            {
                UserSurfaces.RemoveAt(0);
            }

            while (LastfallKombinationen.Count > 0)
            {
                LastfallKombinationen.RemoveAt(0);
            }

            while (Lastfälle.Count > 0)
            {
                Lastfälle.RemoveAt(0);
            }

            while (NodeSprings.Count > 0)
            {
                NodeSprings.RemoveAt(0);
            }

            while (EdgeSprings.Count > 0)
            {
                EdgeSprings.RemoveAt(0);
            }

            while (Beams.Count > 0)
            {
                Beams.RemoveAt(0);
            }
            // The remaining setters notify only on change, so restoring defaults raises events
            // just for the properties that differed.
            CurrentFileName = string.Empty;
            Positionsbezeichnung = "";
            ProjectName = "";
            IstBodenplatte = false;
            Bettungsmodul = initialBettungsmodul;

            VerwendeMindestbewehrung = false;
            VerwendeMindestbewehrungBalken = false;
            // Automatic theta is restored, and then theta is set back to its default and clamped
            // by the current norm.
            CalculateThetaAutomatically = true;
            // This always notifies, and the stored value may be clamped away from the default by
            // the current norm's limits.
            Theta = initialTheta;

            // CurrentNorm and IsAussergewoehnlicheBelastung are not reset here, so both survive a
            // clear.
            TriangleMaxEdgeLength = initialTriangleMaxEdgeLength;
        }
    }
}
