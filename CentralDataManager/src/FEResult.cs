using DataModel;
using System;
using System.Collections.Generic;
using Util;

namespace CentralDataManager
{
    /// <summary>
    /// Result of one load case: the parsed solver output and the element results built from it.
    /// </summary>
    public class LastfallResult
    {
        public LastfallResult(Lastfall lastfall)
        {
            Lastfall = lastfall;
        }

        public Lastfall Lastfall { get; }
        public OOFEMResult OOFEMResult { get; set; }
        public FEResult FEResult { get; } = new FEResult();

        /// <summary>
        /// Derives the section forces of every plate element from its stress vector (3..5 moments,
        /// 6..7 shear forces), plus the principal moments and the resultant shear force. FEAnalyzer
        /// copies them into the element results afterwards.
        /// </summary>
        public void OOFEMToFEElement()
        {
            foreach (OOFEMElementResult element in OOFEMResult.ElementResults.Values)
            {
                element.mxx = element.Stresses[3];
                element.myy = element.Stresses[4];
                element.mxy = element.Stresses[5];
                element.vx = element.Stresses[6];
                element.vy = element.Stresses[7];
                double radius = Math.Sqrt(Math.Pow(element.mxx - element.myy, 2) + 4 * Math.Pow(element.mxy, 2));
                element.m1 = 0.5 * (element.mxx + element.myy + radius);
                element.m2 = 0.5 * (element.mxx + element.myy - radius);
                element.v1 = Math.Sqrt(Math.Pow(element.vx, 2) + Math.Pow(element.vy, 2));
            }
        }
    }

    /// <summary>
    /// Result of one load case combination; FEAnalyzer designs its elements and beams.
    /// </summary>
    public class LFKResult
    {
        public LFKResult(LastfallKombination lfk)
        {
            Lastfallkombination = lfk;
        }

        public LastfallKombination Lastfallkombination { get; }
        public OOFEMResult OOFEMResult { get; set; }
        public FEResult FEResult { get; } = new FEResult();
    }

    /// <summary>
    /// Element results keyed by solver element number (triangle ID + 1), node results keyed by
    /// node number and beam results keyed by EdgeModel ID.
    /// </summary>
    public class FEResult
    {
        public Dictionary<int, FEElementResult> FEElementResults { get; } = new Dictionary<int, FEElementResult>();
        public Dictionary<int, FENodeResult> FENodeResults { get; } = new Dictionary<int, FENodeResult>();
        public Dictionary<int, FEBeamResult> FEBeamResults { get; } = new Dictionary<int, FEBeamResult>();

        /// <summary>
        /// Per-field extremes over all elements, set by DataOutput.CalculateMinMax.
        /// </summary>
        public FEElementResult MaxFEElementResult { get; internal set; } = new FEElementResult(0);
        public FEElementResult MinFEElementResult { get; internal set; } = new FEElementResult(0);
    }

    /// <summary>
    /// Section forces and design of one plate element. Moments [kNm/m], shear forces and
    /// resistances [kN/m], sigma_z [kN/m²] and Verformung [mm] after FixUnits (before: MN, m).
    /// Reinforcement As_{u|o}_{x|y} [cm²/m] (u = bottom, o = top), a_sw [cm²/m²], -1 = strut
    /// capacity exceeded.
    /// </summary>
    public class FEElementResult
    {
        public FEElementResult(int elementID)
        {
            ElementID = elementID;
        }

        public int ElementID { get; }

        public double mxx, myy, mxy, m1, m2, vx, vy, v1, Vrd_c, Vrd_max, sigma_z, Verformung;
        public double As_u_x_zug, As_u_y_zug, As_o_x_zug, As_o_y_zug, As_u_x_druck, As_u_y_druck, As_o_x_druck, As_o_y_druck, a_sw;

        internal void FixUnits()
        {
            mxx *= 1000; myy *= 1000; mxy *= 1000; m1 *= 1000; m2 *= 1000;
            vx *= 1000; vy *= 1000; v1 *= 1000; Vrd_c *= 1000; Vrd_max *= 1000;
            sigma_z *= 1000;
            Verformung *= 1000;
        }

        /// <summary>
        /// Value shown for the display unit: for reinforcement the larger of the two directions,
        /// for Schubkraft_y the y component.
        /// </summary>
        public double GetValue(LFKResultDisplayUnit unit)
        {
            switch (unit)
            {
                case LFKResultDisplayUnit.FeldBew:
                case LFKResultDisplayUnit.FeldBem:
                case LFKResultDisplayUnit.StützBew:
                case LFKResultDisplayUnit.StützBem:
                    return Math.Max(GetValue(unit, 'x'), GetValue(unit, 'y'));
                case LFKResultDisplayUnit.Schubkraft_y:
                    return GetValue(unit, 'y');
                default:
                    return GetValue(unit, 'x');
            }
        }

        /// <summary>
        /// Component 'x' or 'y' of the display unit. Reinforcement: Feld = bottom, Stütz = top, Bew =
        /// tension, Bem = compression reinforcement; Schubkraft: shear forces vx, vy. The other
        /// units have no direction; a unit with no element value gives 0.
        /// </summary>
        public double GetValue(LFKResultDisplayUnit unit, char axis)
        {
            bool x = axis != 'y';
            switch (unit)
            {
                case LFKResultDisplayUnit.FeldBew: return x ? As_u_x_zug : As_u_y_zug;
                case LFKResultDisplayUnit.StützBew: return x ? As_o_x_zug : As_o_y_zug;
                case LFKResultDisplayUnit.FeldBem: return x ? As_u_x_druck : As_u_y_druck;
                case LFKResultDisplayUnit.StützBem: return x ? As_o_x_druck : As_o_y_druck;
                case LFKResultDisplayUnit.Schubkraft_x:
                case LFKResultDisplayUnit.Schubkraft_y: return x ? vx : vy;
                case LFKResultDisplayUnit.Durchstanzen: return a_sw;
                case LFKResultDisplayUnit.FeldM_xx: return mxx;
                case LFKResultDisplayUnit.FeldM_xxQuer: return m1;
                case LFKResultDisplayUnit.FeldM_yy: return myy;
                case LFKResultDisplayUnit.FeldM_yyQuer: return m2;
                case LFKResultDisplayUnit.StützM_xx: return mxy;
                case LFKResultDisplayUnit.FeldV: return v1;
                case LFKResultDisplayUnit.StützV: return Vrd_c;
                case LFKResultDisplayUnit.StützV_MitRest: return Vrd_max;
                case LFKResultDisplayUnit.FeldV_Bem: return sigma_z;
                case LFKResultDisplayUnit.Setzung: return Verformung;
                default: return 0;
            }
        }
    }

    public class FENodeResult
    {
        public FENodeResult(int nodeID)
        {
            NodeID = nodeID;
        }

        public int NodeID { get; }
        public double FHG1;
        public double[] Reactions = new double[6];
    }

    /// <summary>
    /// Design of one beam edge: five values per beam element (start, three Gauss points, end).
    /// </summary>
    public class FEBeamResult
    {
        public BeamModel Beam { get; set; }
        public EdgeModel Edge { get; set; }
        public List<FEBeamValue> Results { get; } = new List<FEBeamValue>();
    }

    /// <summary>
    /// My [MNm] and V1 [MN] in solver units, As_main [cm²] and Asw [cm²/m].
    /// </summary>
    public class FEBeamValue
    {
        public BeamValueType Type { get; set; }
        public double My, V1, As_main, Asw;
    }

    /// <summary>
    /// Chart series of one beam, filled by CDUtil.GetBeamResultForBeam.
    /// </summary>
    public class ParsedBeamResult
    {
        public List<double> AsmainBeamChartValues { get; } = new List<double>();
        public List<double> AswBeamChartValues { get; } = new List<double>();
        public List<double> V1BeamChartValues { get; } = new List<double>();
        public List<double> MyBeamChartValues { get; } = new List<double>();
        public List<string> XAxisLabels { get; } = new List<string>();
    }

    /// <summary>
    /// Solver element numbers of the Beam3d elements that model one beam edge.
    /// </summary>
    public class BeamToElementMap
    {
        public BeamModel Beam { get; set; }
        public EdgeModel Edge { get; set; }
        public List<int> BeamElementIds { get; } = new List<int>();
    }

    /// <summary>
    /// Beam maps of the latest solver input, rebuilt by FEInputCreator for every deck.
    /// </summary>
    public static class BeamMapper
    {
        public static List<BeamToElementMap> BeamMap { get; } = new List<BeamToElementMap>();
    }
}
