/*
 * Wraps a NodeModel for drawing, taking its position and symbol visibility from the model and from
 * the shared ViewManager. The constructor subscribes to three sources: the model, the node's
 * current Lager and ViewManager. A change in the model or Lager always triggers a blanket refresh.
 * Only the four listed ViewManager properties do the same. The getters compute their values on
 * each read, so a blanket notification is enough to redraw the node.
 */
using System.ComponentModel;
using DataModel;
using Util;
using Util.PropertyChanged;

namespace Pollux
{
    /// <summary>
    /// Zeichenobjekt eines Punktes (VNode). Positions are in canvas pixels (model coordinates
    /// times ViewManager.ScaleFactor); UserControlBase adds the visual translation.
    /// </summary>
    public class NodeVM : ModelBase
    {
        public NodeVM(NodeModel node)
        {
            ParentModel = node;
            ParentModel.PropertyChanged += Refresh;
            // Subscribes to the Lager object present at construction, so changes to its bearing
            // data refresh the symbol.
            ParentModel.CurrentLager.PropertyChanged += Refresh;
            ViewManager.Instance.PropertyChanged += ViewManager_PropertyChanged;
        }

        public NodeModel ParentModel { get; }

        public int ID
        {
            get { return ParentModel.ID; }
        }

        public Lager CurrentLager
        {
            get { return ParentModel.CurrentLager; }
        }

        /// <summary>
        /// The model holds the state; MainViewModel listens to the model's IsSelected.
        /// </summary>
        public bool IsSelected
        {
            get { return ParentModel.IsSelected; }
            set { ParentModel.IsSelected = value; }
        }

        public double X
        {
            // Example: a model X of 2.5 with ScaleFactor 50 gives 125 canvas pixels.
            get { return ParentModel.X * ViewManager.Instance.ScaleFactor; }
        }

        public double Y
        {
            get { return ParentModel.Y * ViewManager.Instance.ScaleFactor; }
        }

        public bool IsLabelVisible
        {
            get { return ViewManager.Instance.IsNodeLabelVisible; }
        }

        public bool IsBearingVisible
        {
            // Setting BearingVisualization to None hides bearing and spring symbols together.
            get { return CurrentLager.HasBearing && ViewManager.Instance.BearingVisualization != BearingVisualizationType.None; }
        }

        public bool IsSpringVisible
        {
            get { return ParentModel.HasSpring && ViewManager.Instance.BearingVisualization != BearingVisualizationType.None; }
        }

        public bool IsLoadVisible
        {
            get { return ParentModel.HasLoad && ViewManager.Instance.LoadVisualization != LoadVisualizationType.None; }
        }

        /// <summary>
        /// An empty name makes every binding on this object read its value again.
        /// </summary>
        private void Refresh(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("");
        }

        private void ViewManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other ViewManager properties are ignored, so CursorPosition updates during mouse
            // moves do not make every node re-read its bindings.
            if (e.PropertyName == "ScaleFactor" || e.PropertyName == "IsNodeLabelVisible" || e.PropertyName == "BearingVisualization" || e.PropertyName == "LoadVisualization")
                OnPropertyChanged("");
        }
    }
}
