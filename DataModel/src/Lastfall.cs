/*
 * Models a load case: an ID registered in a static table, a name, a type, two flags, and three
 * observable collections holding point, line and area loads. Each collection is created on first
 * access and hooks its items' change events. Adding or removing a load, and any edit to a
 * contained load, therefore raise PropertyChanged on the load case itself. SerializeToXML and
 * DeserializeFromXML round-trip all of this, and the deserializer maps type names it cannot parse
 * onto current enum values. The self-weight flag only takes effect for permanent-load cases, so
 * the type must be set before it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Util;

namespace DataModel
{
    public class Lastfall : Model, IPolluxSaveElement
    {
        /// <summary>
        /// Records the type-mapping fallbacks in DeserializeFromXML.
        /// </summary>
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Next ID for the constructor. The ID setter moves it past any larger ID; for example,
        /// setting 5 while it is 2 makes it 6.
        /// </summary>
        private static int nextID = 1;

        /// <summary>
        /// Registry of every load case by ID, backing GetLastfallWithID and the duplicate check in
        /// the ID setter.
        /// </summary>
        private static Dictionary<int, Lastfall> activeLastfaelle = new Dictionary<int, Lastfall>();
        public string RawResultData = string.Empty;
        /// <summary>
        /// Restarts numbering at 1 and empties the registry; existing load cases are left as they
        /// are.
        /// </summary>
        public static void ResetID()
        {
            nextID = 1;
            activeLastfaelle.Clear();
        }
        /// <summary>
        /// Returns null when no load case has the ID.
        /// </summary>
        public static Lastfall GetLastfallWithID(int id)
        {
            if (activeLastfaelle.ContainsKey(id))
            {
                return activeLastfaelle[id];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Re-keys the load case. It throws if another case already has the new ID; otherwise it
        /// removes the old key, adds the new one and bumps nextID past it. Setting the current
        /// value does nothing.
        /// </summary>
        public int ID
        {
            get { return mID; }
            set
            {
                if (mID != value)
                {
                    if (activeLastfaelle.ContainsKey(value))
                    {
                        throw new Exception("Lastfall mit ID existiert bereits.");
                    }
                    else
                    {
                        if (activeLastfaelle.ContainsKey(mID))
                        {
                            activeLastfaelle.Remove(mID);
                        }
                        mID = value;
                        activeLastfaelle.Add(mID, this);
                        if(nextID <= mID)
                        {
                            nextID = mID + 1;
                        }
                    }
                }
            }
        }
        public string Name
        {
            get { return mName; }
            set
            {
                if (mName != value)
                {
                    mName = value;
                    OnPropertyChanged("Name", value);
                }
            }
        }
        /// <summary>
        /// A master load case counts as non-empty in IsEmpty even when it holds no loads.
        /// </summary>
        public bool IstMasterlastfall
        {
            get { return mIstMasterlastfall; }
            set
            {
                if (mIstMasterlastfall != value)
                {
                    mIstMasterlastfall = value;
                    OnPropertyChanged("IstMasterlastfall", value);
                }
            }
        }
        public LastfallArten LastfallArt
        {
            get { return mLastfallArt; }
            set
            {
                if (mLastfallArt != value)
                {
                    mLastfallArt = value;
                    OnPropertyChanged("LastfallArt", value);
                }
            }
        }
        /// <summary>
        /// Created on first access with its change handler attached, so every later add or remove
        /// goes through OnPointLoadsCollectionChanged.
        /// </summary>
        public ObservableCollection<Punktlast> PointLoads
        {
            get
            {
                if (mPointLoads == null)
                {
                    mPointLoads = new ObservableCollection<Punktlast>();
                    mPointLoads.CollectionChanged += OnPointLoadsCollectionChanged;
                }
                return mPointLoads;
            }
        }

        /// <summary>
        /// Moves change subscriptions from removed point loads to added ones, so loads that left
        /// the list no longer report here, then reports PointLoads as changed. A Clear raises a
        /// Reset notification with no OldItems, so it unhooks nothing.
        /// </summary>
        protected virtual void OnPointLoadsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // Remove changed handler from old items.
                foreach (Punktlast pointLoad in e.OldItems)
                {
                    pointLoad.PropertyChanged -= pointLoad_PropertyChanged;
                }
            }

            if (e.NewItems != null)
            {
                // Register changed handler for new items.
                foreach (Punktlast nodeLoad in e.NewItems)
                {
                    nodeLoad.PropertyChanged += pointLoad_PropertyChanged;
                }
            }

            OnPropertyChanged("PointLoads");
        }

        /// <summary>
        /// Re-raises the load's own property name, such as Dw, so listeners learn which value
        /// changed but not which load.
        /// </summary>
        private void pointLoad_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //forward the information that the collection had changed
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Same lazy creation and hook-up as PointLoads, for line loads.
        /// </summary>
        public ObservableCollection<Linienlast> EdgeLoads
        {
            get
            {
                if (mEdgeLoads == null)
                {
                    mEdgeLoads = new ObservableCollection<Linienlast>();
                    mEdgeLoads.CollectionChanged += OnEdgeLoadsCollectionChanged;
                }
                return mEdgeLoads;
            }
        }
        /// <summary>
        /// Same subscription bookkeeping as the point-load handler, for line loads; raises
        /// EdgeLoads.
        /// </summary>
        protected virtual void OnEdgeLoadsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // Remove changed handler from old items.
                foreach (Linienlast edgeload in e.OldItems)
                {
                    edgeload.PropertyChanged -= edgeLoad_PropertyChanged;
                }
            }

            if (e.NewItems != null)
            {
                // Register changed handler for new items.
                foreach (Linienlast edgeload in e.NewItems)
                {
                    edgeload.PropertyChanged += edgeLoad_PropertyChanged;
                }
            }
            OnPropertyChanged("EdgeLoads");
        }

        private void edgeLoad_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //forward the information that the collection had changed
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Same pattern for area loads; the handler raises BodyLoads.
        /// </summary>
        public ObservableCollection<Flächenlast> BodyLoads
        {
            get
            {
                if (mBodyLoads == null)
                {
                    mBodyLoads = new ObservableCollection<Flächenlast>();
                    mBodyLoads.CollectionChanged += OnDistributedLoadsCollectionChanged;
                }
                return mBodyLoads;
            }
        }
        protected virtual void OnDistributedLoadsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // Remove changed handler from old items.
                foreach (Flächenlast bodyload in e.OldItems)
                {
                    bodyload.PropertyChanged -= bodyLoad_PropertyChanged;
                }
            }

            if (e.NewItems != null)
            {
                // Register changed handler for new items.
                foreach (Flächenlast bodyload in e.NewItems)
                {
                    bodyload.PropertyChanged += bodyLoad_PropertyChanged;
                }
            }
            OnPropertyChanged("BodyLoads");
        }

        private void bodyLoad_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //forward the information that the collection had changed
            OnPropertyChanged(e.PropertyName);
        }


        /// <summary>
        /// Only meaningful for the permanent-load type Ständige_Last. For any other type the getter
        /// returns false and the setter does nothing, while the stored value is kept, so switching
        /// the type back to Ständige_Last brings the earlier value back.
        /// </summary>
        public bool HatEigenlast
        {
            get
            {
                if(LastfallArt != LastfallArten.Ständige_Last)
                {
                    return false;
                }
                return mHatEigenlast;
            }
            set
            {
                if (LastfallArt != LastfallArten.Ständige_Last)
                {
                    return;
                }
                if (mHatEigenlast != value)
                {
                    mHatEigenlast = value;
                    OnPropertyChanged("HatEigenlast", value);
                }
            }
        }

        private int mID;
        private string mName;
        private bool mIstMasterlastfall;
        private LastfallArten mLastfallArt;
        private ObservableCollection<Punktlast> mPointLoads;
        private ObservableCollection<Linienlast> mEdgeLoads;
        private ObservableCollection<Flächenlast> mBodyLoads;
        private bool mHatEigenlast;

        /// <summary>
        /// Draws the next ID and registers at once; DeserializeFromXML may then re-key the case to
        /// its saved ID.
        /// </summary>
        public Lastfall()
        {
            mID = nextID++;
            activeLastfaelle.Add(this.ID, this);
        }

        /// <summary>
        /// Writes the raw mHatEigenlast field rather than the property, so a stored flag is saved
        /// even when the type hides it. Loads are written through their own serializers, in the
        /// order point, line, area.
        /// </summary>
        public XElement SerializeToXML()
        {
            return new XElement("Lastfall",
                          new XElement("ID", mID),
                          new XElement("Name", mName),
                          new XElement("Typ", LastfallArt.ToString()),
                          new XElement("HatEigenlast", mHatEigenlast.ToString()),
                          new XElement("IstMasterlastfall", mIstMasterlastfall.ToString()),
                          new XElement("Punktlasten", PointLoads.Select(pl => pl.SerializeToXML())),
                          new XElement("Linienlasten", EdgeLoads.Select(el => el.SerializeToXML())),           
                          new XElement("Flächenlasten", BodyLoads.Select(fl => fl.SerializeToXML())));
        }
        /// <summary>
        /// Each element is optional and skipped when absent. The type is read before HatEigenlast
        /// because that setter ignores values unless the type is Ständige_Last. Loads are appended
        /// to the existing collections, so calling this on a case that already holds loads adds to
        /// them.
        /// </summary>
        public void DeserializeFromXML(XElement root)
        {
            if (root.Element("ID") != null)
            {
                // Throws if another registered load case already uses this ID.
                ID = int.Parse(root.Element("ID").Value);
            }
            if (root.Element("Name") != null)
            {
                Name = root.Element("Name").Value;
            }
            if (root.Element("Typ") != null)
            {
                try
                {
                    // Enum.Parse throws for names that are not current members, and the catch
                    // below then maps older names.
                    LastfallArt = (LastfallArten)Enum.Parse(typeof(LastfallArten), root.Element("Typ").Value);
                }
                catch (Exception ex){
                    logger.Debug(ex, "Unknow LastfallArt in Savefile: " + root.Element("Typ").Value + ". Trying to map to new types.");
                    // Older names map to a current type; any other name becomes Sonstige, so
                    // loading continues instead of failing.
                    if(root.Element("Typ").Value == "Ständige_Last")
                    {
                        LastfallArt = LastfallArten.Ständige_Last;
                        logger.Debug("LastfallArt mapped to Eigengewicht");
                    }
                    else if(root.Element("Typ").Value == "Schnee_Eislast")
                    {
                        LastfallArt = LastfallArten.Schneelast;
                        logger.Debug("LastfallArt mapped to Schneelast");
                    }
                    else if (root.Element("Typ").Value == "Temperaturlast")
                    {
                        LastfallArt = LastfallArten.Temperatureinwirkung;
                        logger.Debug("LastfallArt mapped to Temperatureinwirkung");
                    }
                    else
                    {
                        LastfallArt = LastfallArten.Sonstige;
                        logger.Debug("No valid mapping found. LastfallArt mapped to Sonstige");
                    }
                }
            }
            if (root.Element("HatEigenlast") != null)
            {
                HatEigenlast = bool.Parse(root.Element("HatEigenlast").Value);
            }
            if (root.Element("IstMasterlastfall") != null)
            {
                IstMasterlastfall = bool.Parse(root.Element("IstMasterlastfall").Value);
            }
            if (root.Element("Punktlasten") != null)
            {
                foreach (XElement PointLoadElement in root.Element("Punktlasten").Elements())
                {
                    Punktlast pl = new Punktlast();
                    pl.DeserializeFromXML(PointLoadElement);
                    PointLoads.Add(pl);
                }
            }
            if (root.Element("Linienlasten") != null)
            {
                // Elements(...).Elements() collects the children of every Linienlasten element,
                // not only the first one.
                foreach (XElement EdgeLoadElement in root.Elements("Linienlasten").Elements())
                {
                    Linienlast el = new Linienlast();
                    el.DeserializeFromXML(EdgeLoadElement);
                    EdgeLoads.Add(el);
                }
            }
            if (root.Element("Flächenlasten") != null)
            {
                foreach (XElement DistribLoadElement in root.Elements("Flächenlasten").Elements())
                {
                    Flächenlast dl = new Flächenlast();
                    dl.DeserializeFromXML(DistribLoadElement);
                    BodyLoads.Add(dl);
                }
            }

        }

        /// <summary>
        /// True only when there are no point, line or area loads and the case is not a master case.
        /// </summary>
        public bool IsEmpty()
        {
            if(PointLoads.Count == 0 && EdgeLoads.Count == 0 && BodyLoads.Count == 0 && !IstMasterlastfall)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Shows the name, which is null until one is set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
