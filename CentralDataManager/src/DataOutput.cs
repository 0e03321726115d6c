using DataModel;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CentralDataManager
{
    /// <summary>
    /// Results of the latest calculation: the mesh and one result per load case and per
    /// combination. Element results are in display units once FixUnits has run.
    /// </summary>
    public class DataOutput
    {
        public TriangleResult TriangleResult { get; set; }

        public Dictionary<Lastfall, LastfallResult> LastfallErgebnisse { get; } = new Dictionary<Lastfall, LastfallResult>();

        public Dictionary<LastfallKombination, LFKResult> LFKErgebnisse { get; } = new Dictionary<LastfallKombination, LFKResult>();

        /// <summary>
        /// Node number of a spring's support node to the number of the plate node it is attached to.
        /// </summary>
        public Dictionary<int, int> ConnectedNodeSpringIDs { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Empties every result, so the next calculation can add its results again.
        /// </summary>
        public void ClearAll()
        {
            LastfallErgebnisse.Clear();
            LFKErgebnisse.Clear();
            ConnectedNodeSpringIDs.Clear();
            TriangleResult = null;
        }

        /// <summary>
        /// Converts the element results of all load cases and combinations from the solver's units
        /// to the display units. Must run once per calculation. Load cases first take over the
        /// element deflection, which FEAnalyzer copies for combinations only.
        /// </summary>
        public void FixUnits()
        {
            foreach (LastfallResult lastfallResult in LastfallErgebnisse.Values)
            {
                foreach (FEElementResult element in lastfallResult.FEResult.FEElementResults.Values)
                {
                    if (lastfallResult.OOFEMResult.ElementResults.TryGetValue(element.ElementID, out OOFEMElementResult oofemElement))
                        element.Verformung = oofemElement.Verformung;
                    element.FixUnits();
                }
            }
            foreach (LFKResult lfkResult in LFKErgebnisse.Values)
            {
                foreach (FEElementResult element in lfkResult.FEResult.FEElementResults.Values)
                {
                    element.FixUnits();
                }
            }
        }

        /// <summary>
        /// Fills MaxFEElementResult and MinFEElementResult of every result with the largest and
        /// smallest value of each field over all elements. NaN values are skipped; a field without
        /// any value (e.g. an empty result) stays 0.
        /// </summary>
        public void CalculateMinMax()
        {
            IEnumerable<FEResult> results = LastfallErgebnisse.Values.Select(r => r.FEResult).Concat(LFKErgebnisse.Values.Select(r => r.FEResult));
            foreach (FEResult result in results)
            {
                result.MaxFEElementResult = new FEElementResult(0);
                result.MinFEElementResult = new FEElementResult(0);
                foreach (FieldInfo field in typeof(FEElementResult).GetFields())
                {
                    List<double> values = result.FEElementResults.Values.Select(e => (double)field.GetValue(e)).Where(v => !double.IsNaN(v)).ToList();
                    if (values.Count == 0)
                        continue;
                    field.SetValue(result.MaxFEElementResult, values.Max());
                    field.SetValue(result.MinFEElementResult, values.Min());
                }
            }
        }
    }
}
