using System.ComponentModel;
using DataModel;
using Util;
using Util.PropertyChanged;

namespace Pollux
{
    /// <summary>
    /// Zeichenobjekt einer Linie (VEdge). Coordinates are in canvas pixels, like NodeVM; the edge
    /// follows its nodes because EdgeModel raises StartNode/EndNode when they change.
    /// </summary>
    public class EdgeVM : ModelBase
    {
        public EdgeVM(EdgeModel edge)
        {
            ParentModel = edge;
            ParentModel.PropertyChanged += Refresh;
            ParentModel.CurrentLager.PropertyChanged += Refresh;
            ViewManager.Instance.PropertyChanged += ViewManager_PropertyChanged;
        }

        public EdgeModel ParentModel { get; }

        public int ID
        {
            get { return ParentModel.ID; }
        }

        public Lager CurrentLager
        {
            get { return ParentModel.CurrentLager; }
        }

        /// <summary>
        /// Written through to the model, whose "WasClicked" MainViewModel uses to build surfaces.
        /// </summary>
        public bool WasClicked
        {
            get { return ParentModel.WasClicked; }
            set { ParentModel.WasClicked = value; }
        }

        public double X1
        {
            get { return ParentModel.StartNode.X * ViewManager.Instance.ScaleFactor; }
        }

        public double Y1
        {
            get { return ParentModel.StartNode.Y * ViewManager.Instance.ScaleFactor; }
        }

        public double X2
        {
            get { return ParentModel.EndNode.X * ViewManager.Instance.ScaleFactor; }
        }

        public double Y2
        {
            get { return ParentModel.EndNode.Y * ViewManager.Instance.ScaleFactor; }
        }

        /// <summary>
        /// Mitte der Linie: the label and the symbols are placed here.
        /// </summary>
        public double MidX
        {
            get { return (X1 + X2) / 2d; }
        }

        public double MidY
        {
            get { return (Y1 + Y2) / 2d; }
        }

        public bool IsLabelVisible
        {
            get { return ViewManager.Instance.IsEdgeLabelVisible; }
        }

        public bool IsBeam
        {
            get { return ParentModel.BeamOrSpring is BeamModel; }
        }

        public bool IsBearingVisible
        {
            get { return CurrentLager.HasBearing && ViewManager.Instance.BearingVisualization != BearingVisualizationType.None; }
        }

        public bool IsSpringVisible
        {
            get { return ParentModel.HasBeamOrSpring && !IsBeam && ViewManager.Instance.BearingVisualization != BearingVisualizationType.None; }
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
            if (e.PropertyName == "ScaleFactor" || e.PropertyName == "IsEdgeLabelVisible" || e.PropertyName == "BearingVisualization" || e.PropertyName == "LoadVisualization")
                OnPropertyChanged("");
        }
    }
}
