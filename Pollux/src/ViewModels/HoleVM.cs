/*
 * Gives a hole's position in canvas pixels and makes bindings re-read every value when the hole
 * changes or when the view's ScaleFactor changes.
 */
using System.ComponentModel;
using DataModel;
using Util;
using Util.PropertyChanged;

namespace Pollux
{
    /// <summary>
    /// Zeichenobjekt einer Öffnung (VHole), in canvas pixels like NodeVM.
    /// </summary>
    public class HoleVM : ModelBase
    {
        public HoleVM(HoleModel hole)
        {
            ParentModel = hole;
            ParentModel.PropertyChanged += Refresh;
            ViewManager.Instance.PropertyChanged += Refresh;
        }

        public HoleModel ParentModel { get; }

        public double X
        {
            get { return ParentModel.X * ViewManager.Instance.ScaleFactor; }
        }

        public double Y
        {
            get { return ParentModel.Y * ViewManager.Instance.ScaleFactor; }
        }

        private void Refresh(object sender, PropertyChangedEventArgs e)
        {
            // Both subscriptions share this handler, so other ViewManager properties are skipped,
            // because X and Y depend only on the model and the scale.
            if (sender == ParentModel || e.PropertyName == "ScaleFactor")
                OnPropertyChanged("");
        }
    }
}
