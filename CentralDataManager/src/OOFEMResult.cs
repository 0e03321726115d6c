using System.Collections.Generic;
using System.Linq;

namespace CentralDataManager
{
    /// <summary>
    /// Parsed solver output of one run (units MN, m), filled by FEParser. Nodes are keyed by node
    /// number, plate elements by element number (triangle ID + 1), beams by element number.
    /// </summary>
    public class OOFEMResult
    {
        public Dictionary<int, OOFEMNodeResult> NodeResults { get; } = new Dictionary<int, OOFEMNodeResult>();
        public Dictionary<int, OOFEMElementResult> ElementResults { get; } = new Dictionary<int, OOFEMElementResult>();
        public Dictionary<int, OOFEMBeamResult> BeamResults { get; } = new Dictionary<int, OOFEMBeamResult>();

        /// <summary>
        /// Sets each plate element's deflection to the mean vertical displacement (DOF 3) of its
        /// three corner nodes (node number = vertex ID + 1) of the current mesh.
        /// </summary>
        public void CalculateVerformung()
        {
            Dictionary<int, TriangleElement> triangles = DataManager.Instance.Output.TriangleResult.CurrentTriangles;
            foreach (OOFEMElementResult element in ElementResults.Values)
            {
                TriangleNet.Topology.Triangle triangle = triangles[element.ID - 1].BaseTriangle;
                element.Verformung = new[] { triangle.P0, triangle.P1, triangle.P2 }.Average(p => NodeResults[p + 1].Dof3.Value);
            }
        }
    }

    public class OOFEMNodeResult
    {
        public OOFEMNodeResult(int id)
        {
            ID = id;
        }

        public int ID { get; }
        public OOFEMNodeDof Dof1 = new OOFEMNodeDof();
        public OOFEMNodeDof Dof2 = new OOFEMNodeDof();
        public OOFEMNodeDof Dof3 = new OOFEMNodeDof();
        public OOFEMNodeDof Dof4 = new OOFEMNodeDof();
        public OOFEMNodeDof Dof5 = new OOFEMNodeDof();
        public OOFEMNodeDof Dof6 = new OOFEMNodeDof();
    }

    /// <summary>
    /// Displacement (NaN if unreadable) and support reaction (0 without support) of one DOF.
    /// </summary>
    public class OOFEMNodeDof
    {
        public double Value { get; set; }
        public double Reaction { get; set; }
    }

    /// <summary>
    /// Raw strain and stress vectors of one plate element and the section forces derived from them
    /// (see LastfallResult.OOFEMToFEElement); sigma_z is the soil pressure of a foundation slab.
    /// </summary>
    public class OOFEMElementResult
    {
        public OOFEMElementResult(int id)
        {
            ID = id;
        }

        public int ID { get; }
        public double[] Strains = new double[8];
        public double[] Stresses = new double[8];
        public double mxx, myy, mxy, m1, m2, vx, vy, v1, sigma_z, Verformung;
    }

    /// <summary>
    /// Raw output of one Beam3d element: end displacements and forces, and the strains and section
    /// forces [N, Qz, Qy, Mx, My, Mz] at its three Gauss points.
    /// </summary>
    public class OOFEMBeamResult
    {
        public OOFEMBeamResult(int id)
        {
            ID = id;
        }

        public int ID { get; }
        public double[] LocalDisplacements = new double[12];
        public double[] LocalEndForces = new double[12];
        public double[] Gp1Strains = new double[6], Gp2Strains = new double[6], Gp3Strains = new double[6];
        public double[] Gp1Stresses = new double[6], Gp2Stresses = new double[6], Gp3Stresses = new double[6];
    }
}
