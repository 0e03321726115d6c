using System;
using System.Collections.Generic;
using DataModel;

namespace FELibrary
{
    /// <summary>
    /// Builds the Beam3d cross-section and material records of the beam edges.
    /// </summary>
    static class BeamBuilder
    {
        /// <summary>
        /// One entry per user edge that carries a beam, in the order of UserEdges. Units of the
        /// records: m and MN/m².
        /// </summary>
        public static List<BeamInput> GetBeams()
        {
            List<BeamInput> beams = new List<BeamInput>();
            foreach (EdgeModel edge in CentralDataManager.DataManager.Instance.Input.UserEdges)
            {
                if (edge.BeamOrSpring is BeamModel beam)
                {
                    // A in cm², Iy in cm⁴. The rectangle with the same A and Iy (exact for a plain
                    // beam, the only shape known for free input) gives Iz and the torsion constant.
                    double area = beam.A / 1e4;
                    double iy = beam.Iy / 1e8;
                    double h = Math.Sqrt(12 * iy / area);
                    double b = area / h;
                    double iz = h * Math.Pow(b, 3) / 12;
                    double lang = Math.Max(b, h), kurz = Math.Min(b, h);
                    double ik = (1 - 0.63 * kurz / lang) / 3 * lang * Math.Pow(kurz, 3);
                    beams.Add(new BeamInput
                    {
                        Edge = edge,
                        Beam = beam,
                        CrossSectString = $"SimpleCS %id% area {area} Iy {iy} Iz {iz} Ik {ik} beamShearCoeff {5.0 / 6.0}",
                        MaterialString = $"IsoLE %id% d 0 E {beam.BeamConcreteClass.Ecm} n 0.2 tAlpha 0"
                    });
                }
            }
            return beams;
        }
    }
}
