/*
 * Turns raw finite-element output stored in the shared DataManager into design results for plates
 * and beams. For a single load case, element moments and shears are only copied across. For a load
 * combination, node reactions are copied, each plate element is designed for bending on both faces
 * in both directions and then for shear, and each mapped beam is designed at five points for every
 * one of its elements that has beam results. All inputs and outputs live in DataManager.Instance,
 * so the OOFEM results, triangle data, norm and beam map must be filled before Analyze is called.
 * Within an element, the four bending passes fill the reinforcement fields that the shear design
 * then reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Util;
using DataModel;
using CentralDataManager;

namespace FELibrary
{
    public class FEAnalyzer
    {
        /// <summary>
        /// Shared NLog logger that reports sections whose design is not possible and moment angles
        /// that fall outside the handled cases.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public FEAnalyzer()
        {
        }

        /// <summary>
        /// Copies the nine moment, shear and stress values one to one and leaves the other fields
        /// of feElem as they are.
        /// </summary>
        private void OOFEMToFEElement(OOFEMElementResult oElem, FEElementResult feElem)
        {
            feElem.mxx = oElem.mxx;
            feElem.myy = oElem.myy;
            feElem.mxy = oElem.mxy;
            feElem.m1 = oElem.m1;
            feElem.m2 = oElem.m2;
            feElem.vx = oElem.vx;
            feElem.vy = oElem.vy;
            feElem.v1 = oElem.v1;
            feElem.sigma_z = oElem.sigma_z;
        }

        /// <summary>
        /// Builds plain element results for a single load case, with no design step.
        /// </summary>
        public void Analyze(Lastfall lf)
        {
            // Results are read from and written into the shared Output, so LastfallErgebnisse must
            // already hold an OOFEMResult for lf.
            LastfallResult lastfallResult = DataManager.Instance.Output.LastfallErgebnisse[lf];

            foreach(OOFEMElementResult oElem in lastfallResult.OOFEMResult.ElementResults.Values)
            {
                int id = oElem.ID;

                // Each result is keyed by its OOFEM element ID, so FE element IDs match the source
                // IDs.
                FEElementResult feresult = new FEElementResult(id);
                OOFEMToFEElement(oElem, feresult);
                lastfallResult.FEResult.FEElementResults.Add(id, feresult);
            }
        }

        /// <summary>
        /// Designs a load combination. Node reactions are copied, each plate element gets bending
        /// and shear reinforcement, and beams come last through CalculateBeams, which reads the
        /// same LFKErgebnisse entry.
        /// </summary>
        public void Analyze(LastfallKombination lfk)
        {
            // LFKErgebnisse must already hold OOFEM node, element and beam results for lfk.
            LFKResult lfkResult = DataManager.Instance.Output.LFKErgebnisse[lfk];
            OOFEMResult oofemResults = lfkResult.OOFEMResult;
            
            foreach (OOFEMNodeResult n in oofemResults.NodeResults.Values)
            {
                int id = n.ID;
                // Only the value of the first degree of freedom is kept as FHG1, while the
                // reactions of all six degrees of freedom go into Reactions in order.
                OOFEMNodeDof dof = n.Dof1;

                FENodeResult res = new FENodeResult(id);
                res.FHG1 = dof.Value;
                res.Reactions[0] = n.Dof1.Reaction;
                res.Reactions[1] = n.Dof2.Reaction;
                res.Reactions[2] = n.Dof3.Reaction;
                res.Reactions[3] = n.Dof4.Reaction;
                res.Reactions[4] = n.Dof5.Reaction;
                res.Reactions[5] = n.Dof6.Reaction;
                lfkResult.FEResult.FENodeResults.Add(id,res);
            }

            foreach (KeyValuePair<int,OOFEMElementResult> pair in oofemResults.ElementResults)
            {
                OOFEMElementResult oofemResult = pair.Value;
                int id = pair.Key;
                // Element IDs start at one while CurrentTriangles is indexed from zero, so element
                // 1 takes its concrete data from the triangle at index 0.
                BetonDaten betondaten = DataManager.Instance.Output.TriangleResult.CurrentTriangles[id - 1].Betondaten;

                // Stress components 3 to 7 of the OOFEM result are read as the moments mxx, myy,
                // mxy and the shears vx, vy.
                double mxx = oofemResult.Stresses[3];
                double myy = oofemResult.Stresses[4];
                double mxy = oofemResult.Stresses[5];
                double vx = oofemResult.Stresses[6];
                double vy = oofemResult.Stresses[7];

                FEElementResult feresult = new FEElementResult(id);
                feresult.Verformung = oofemResult.Verformung;
                feresult.sigma_z = oofemResult.sigma_z;
                // All four passes write into the same feresult. A pass may also store compression
                // steel for the opposite face, so all four must finish before the compression
                // areas are added below.
                Biegebemessung(mxx, myy, mxy, betondaten, id, BewehrungsLage.Unten, BewehrungsRichtung.X, feresult);
                Biegebemessung(mxx, myy, mxy, betondaten, id, BewehrungsLage.Unten, BewehrungsRichtung.Y, feresult);
                Biegebemessung(mxx, myy, mxy, betondaten, id, BewehrungsLage.Oben, BewehrungsRichtung.X, feresult);
                Biegebemessung(mxx, myy, mxy, betondaten, id, BewehrungsLage.Oben, BewehrungsRichtung.Y, feresult);
                // Compression areas are added onto the tension areas of the same face and
                // direction, once all four layer/direction pairs are designed.
                feresult.As_o_x_zug += feresult.As_o_x_druck;
                feresult.As_o_y_zug += feresult.As_o_y_druck;
                feresult.As_u_x_zug += feresult.As_u_x_druck;
                feresult.As_u_y_zug += feresult.As_u_y_druck;
                bool verwendeMindestbewehrung = DataManager.Instance.Input.VerwendeMindestbewehrung;
                // When myy exceeds mxx and minimum reinforcement is off, the x and y fields of
                // both faces are exchanged. Biegebemessung gives the larger principal moment to
                // the X pass: for mxx = 2, myy = 6 and mxy = 0 the bottom X pass designs for 6.
                // The swap moves that area back into the y fields.
                if (mxx < myy && !verwendeMindestbewehrung)
                {
                    double temp = feresult.As_u_x_druck;
                    feresult.As_u_x_druck = feresult.As_u_y_druck;
                    feresult.As_u_y_druck = temp;

                    temp = feresult.As_u_x_zug;
                    feresult.As_u_x_zug = feresult.As_u_y_zug;
                    feresult.As_u_y_zug = temp;

                    temp = feresult.As_o_x_druck;
                    feresult.As_o_x_druck = feresult.As_o_y_druck;
                    feresult.As_o_y_druck = temp;

                    temp = feresult.As_o_x_zug;
                    feresult.As_o_x_zug = feresult.As_o_y_zug;
                    feresult.As_o_y_zug = temp;
                }               

                // Shear design runs after the compression areas were added, so it reads the summed
                // tension areas as longitudinal steel.
                Querkraftbemessung(vx, vy, betondaten, id, feresult);

                // The element moments are stored as read from OOFEM, before any face swap, so they
                // keep the x/y orientation of the input.
                feresult.mxx = mxx;
                feresult.myy = myy;
                feresult.mxy = mxy;
                lfkResult.FEResult.FEElementResults.Add(id, feresult);
            }

            // Beams are designed only after every plate element, and their results go into the
            // same FEResult as FEBeamResults.
            CalculateBeams(lfk);                 
        }

        /// <summary>
        /// Builds one FEBeamResult for each beam-to-edge mapping. It holds five design points per
        /// mapped element that has OOFEM beam results: the start end, three Gauss points and the
        /// far end. Elements without results are skipped, so a beam can end up with fewer points or
        /// none.
        /// </summary>
        private void CalculateBeams(LastfallKombination lfk)
        {
            foreach(BeamToElementMap b2e in BeamMapper.BeamMap){
                FEBeamResult feBeamResult = new FEBeamResult();
                feBeamResult.Beam = b2e.Beam;
                feBeamResult.Edge = b2e.Edge;

                foreach(int i in b2e.BeamElementIds){
                    if (DataManager.Instance.Output.LFKErgebnisse[lfk].OOFEMResult.BeamResults.ContainsKey(i))
                    {
                        OOFEMBeamResult oofemResult = DataManager.Instance.Output.LFKErgebnisse[lfk].OOFEMResult.BeamResults[i];

                        FEBeamValue gausspoint = new FEBeamValue();
                        // At the start end the moment is the negated local end force 4 and the
                        // shear is local end force 2 as read. At the Gauss points and the far end
                        // the shear is negated and the moment is taken as read.
                        double my = -1*oofemResult.LocalEndForces[4];
                        double v = oofemResult.LocalEndForces[2];

                        // A negative moment is classed as field, and zero or positive as support.
                        // The same rule repeats at all five points.
                        if (my < 0)
                        {
                            gausspoint.Type = BeamValueType.Field;
                        }
                        else
                        {
                            gausspoint.Type = BeamValueType.Support;
                        }
                        // The flexure area comes first because the shear design uses it for the
                        // longitudinal ratio. The shear is passed as a magnitude, and the signed
                        // moment picks the effective depth.
                        double as_main = BiegebemessungBalken(feBeamResult, my);
                        double asw = QuerkraftbemessungBalken(feBeamResult, as_main, Math.Abs(v), my);
                        
                        gausspoint.My = my;
                        gausspoint.V1 = v;
                        gausspoint.As_main = as_main;
                        gausspoint.Asw = asw;
                        feBeamResult.Results.Add(gausspoint);

                        gausspoint = new FEBeamValue();
                        // At the Gauss points, stress component 4 is taken as the moment and
                        // component 1 as the shear.
                        my = oofemResult.Gp1Stresses[4];
                        v = -1*oofemResult.Gp1Stresses[1];

                        if (my < 0)
                        {
                            gausspoint.Type = BeamValueType.Field;
                        }
                        else
                        {
                            gausspoint.Type = BeamValueType.Support;
                        }
                        as_main = BiegebemessungBalken(feBeamResult, my);
                        asw = QuerkraftbemessungBalken(feBeamResult, as_main, Math.Abs(v), my);

                        gausspoint.My = my;
                        gausspoint.V1 = v;
                        gausspoint.As_main = as_main;
                        gausspoint.Asw = asw;
                        feBeamResult.Results.Add(gausspoint);

                        gausspoint = new FEBeamValue();
                        my = oofemResult.Gp2Stresses[4];
                        v = -1*oofemResult.Gp2Stresses[1];

                        if (my < 0)
                        {
                            gausspoint.Type = BeamValueType.Field;
                        }
                        else
                        {
                            gausspoint.Type = BeamValueType.Support;
                        }
                        as_main = BiegebemessungBalken(feBeamResult, my);
                        asw = QuerkraftbemessungBalken(feBeamResult, as_main, Math.Abs(v), my);

                        gausspoint.My = my;
                        gausspoint.V1 = v;
                        gausspoint.As_main = as_main;
                        gausspoint.Asw = asw;
                        feBeamResult.Results.Add(gausspoint);

                        gausspoint = new FEBeamValue();
                        my = oofemResult.Gp3Stresses[4];
                        v = -1*oofemResult.Gp3Stresses[1];

                        if (my < 0)
                        {
                            gausspoint.Type = BeamValueType.Field;
                        }
                        else
                        {
                            gausspoint.Type = BeamValueType.Support;
                        }
                        as_main = BiegebemessungBalken(feBeamResult, my);
                        asw = QuerkraftbemessungBalken(feBeamResult, as_main, Math.Abs(v), my);

                        gausspoint.My = my;
                        gausspoint.V1 = v;
                        gausspoint.As_main = as_main;
                        gausspoint.Asw = asw;
                        feBeamResult.Results.Add(gausspoint);

                        gausspoint = new FEBeamValue();
                        // At the far end, local end forces 10 and 8 are used, six places after 4
                        // and 2 at the start end.
                        my = oofemResult.LocalEndForces[10];
                        v = -1*oofemResult.LocalEndForces[8];

                        if (my < 0)
                        {
                            gausspoint.Type = BeamValueType.Field;
                        }
                        else
                        {
                            gausspoint.Type = BeamValueType.Support;
                        }
                        as_main = BiegebemessungBalken(feBeamResult, my);
                        asw = QuerkraftbemessungBalken(feBeamResult, as_main, Math.Abs(v), my);

                        gausspoint.My = my;
                        gausspoint.V1 = v;
                        gausspoint.As_main = as_main;
                        gausspoint.Asw = asw;
                        feBeamResult.Results.Add(gausspoint);
                    }
               }

               // Each mapping adds one entry keyed by its edge ID, even when no element
               // contributed a point.
               DataManager.Instance.Output.LFKErgebnisse[lfk].FEResult.FEBeamResults.Add(b2e.Edge.ID, feBeamResult);                
            }
        }

        /// <summary>
        /// Designs a plate element for shear. The resultant shear v1 is checked against the
        /// concrete capacity Vrd_c and the strut limit Vrd_max, and the required area a_sw is
        /// stored with both limits. It reads the tension areas set by the bending passes, so it
        /// must run after them.
        /// </summary>
        private void Querkraftbemessung(double vx, double vy, BetonDaten betondaten, int ID, FEElementResult feresult)
        {
            // Norm factors come from the current norm and fck from the element's concrete class.
            Norm norm = DataManager.Instance.Input.CurrentNorm;
            Betonklasse bc = Betonfestigkeiten.GetConcreteclassByName(betondaten.ConcreteClass);
            double fck = bc.fck;
            double fctm = bc.fctm;

            double thickness = betondaten.ThicknessInM;
            // The layer distances are divided by 100 before they are combined with the thickness
            // in metres.
            double d_u_1 = betondaten.d_x_u / 100;
            double d_u_2 = betondaten.d_y_u / 100;
            double d_o_1 = betondaten.d_x_o / 100;
            double d_o_2 = betondaten.d_y_o / 100;

            double as_x_u = feresult.As_u_x_zug;
            double as_y_u = feresult.As_u_y_zug;
            double as_x_o = feresult.As_o_x_zug;
            double as_y_o = feresult.As_o_y_zug;

            // Example: vx = 30 and vy = 40 give v1 = 50 and alpha_m = atan(4/3) ≈ 0.927 rad.
            double v1 = Math.Sqrt(Math.Pow(vx,2)+Math.Pow(vy,2));

            // Math.Atan keeps alpha_m within −π/2..π/2, and vx = 0 with a nonzero vy gives ±π/2.
            double alpha_m = Math.Atan(vy / vx);

            double beta = 1;
            double fyk = 500;

            // d_z subtracts the mean of the four layer distances from the thickness. z is then the
            // smaller of 0.9·d_z and the larger of the two reduced arms.
            double d_z = thickness - (d_o_1 + d_u_1 + d_o_2 + d_u_2) / 4;
            double as_l = 0;

            double zMax = 0.9 * d_z;
            double zMin1 = d_z - (d_o_1 + d_o_2 + d_u_1 + d_u_2) / 4 - 0.03;
            double zMin2 = d_z - (d_o_1 + d_u_1 + d_o_2 + d_u_2) / 2;                
            double zMin = Math.Max(zMin1, zMin2);
            double z = Math.Min(zMax, zMin);

            double alpha_1 = 0;
            double alpha_2 = 0;
            double alpha_3 = 0;
            double alpha_4 = 0;
            double as_x_u_a = 0;
            double as_x_o_a = 0;
            double as_y_u_a = 0;
            double as_y_o_a = 0;

            // Each tension area is weighted by cos² of the angle between its bar direction and the
            // shear direction. For vx = vy, alpha_m is π/4, so every layer adds half its area, and
            // for vy = 0 only the x layers count. A zero area keeps its angle at 0 and adds
            // nothing.
            if (as_x_u > 0)
            {
                alpha_1 = Math.Abs(alpha_m);
            }
            as_x_u_a = Math.Pow(Math.Cos(alpha_1), 2) * as_x_u;

            if (as_y_u > 0)
            {
                alpha_2 = Math.Abs(Math.PI / 2 - alpha_m);
            }
            as_y_u_a = Math.Pow(Math.Cos(alpha_2), 2) * as_y_u;

            if (as_x_o > 0)
            {
                alpha_3 = Math.Abs(alpha_m);
            }
            as_x_o_a = Math.Pow(Math.Cos(alpha_3), 2) * as_x_o;

            if (as_y_o > 0)
            {
                alpha_4 = Math.Abs(Math.PI / 2 - alpha_m);
            }
            as_y_o_a = Math.Pow(Math.Cos(alpha_4), 2) * as_y_o;

            // as_l is the effective longitudinal steel area in cm²/m.
            as_l = as_x_u_a + as_y_u_a + as_x_o_a + as_y_o_a;

            // k = min(1 + sqrt(0.2/d_z), 2). For example, d_z = 0.2 gives exactly 2, and d_z =
            // 0.45 gives 1 + 0.667 = 1.667.
            double k1 = 1 + Math.Pow((0.2 / d_z), 0.5);
            double k2 = 2; // MACHT NUR FÜR FERTIGTEILE SINN! k2 = 2 -> kein FErtigteilquerschnitt
            double k = Math.Min(k1, k2);

            double vrdc1 = 0;
            // For EC2 the minimum capacity factor is the first expression up to d_z = 0.6, the
            // second above 0.8, and a linear blend in between, so d_z = 0.7 gives the mean of the
            // two. Other norms use a single expression with factor 0.035.
            if (norm.Type == NormType.EC2_allgemein)
            {
                double vrdc1t1 = 0.0525 / norm.Gamma_c * Math.Pow(k, 1.5) * Math.Pow(fck, 0.5);
                double vrdc1t2 = 0.0375 / norm.Gamma_c * Math.Pow(k, 1.5) * Math.Pow(fck, 0.5);
                if (d_z <= 0.6)
                {
                    vrdc1 = vrdc1t1;
                }
                else
                {
                    if (d_z > 0.8)
                    {
                        vrdc1 = vrdc1t2;
                    }
                    else
                    {
                        vrdc1 = vrdc1t1 - (vrdc1t1 - vrdc1t2) / 0.2 * (d_z - 0.6);
                    }
                }
            }
            else
            {
                vrdc1 = 0.035 * (Math.Pow(k, 1.5) * Math.Pow(fck, 0.5));
            }

            // The longitudinal ratio is capped at 0.02. The factor 10000 brings the section term
            // to the same scale as the steel area.
            double roL = 0;
            if ((as_l / (beta * d_z * 10000)) <= 0.02)
            {
                roL = as_l / (beta * d_z * 10000);
            }
            else
            {
                roL = 0.02;
            }

            // Vrd_c is the larger of the ratio-based capacity and the minimum capacity, both
            // scaled by beta·d_z.
            double vrdc2 = norm.C_Rd_c / norm.Gamma_c * k * Math.Pow((100 * roL * fck),(1.0/3.0)) * beta * d_z;
            double vrdc3 = vrdc1 * beta * d_z;
            double vrdc = Math.Max(vrdc2, vrdc3);
            // vrdc4 feeds only the automatic EC2 strut angle below.
            double vrdc4 = 0.24 * Math.Pow(fck, (1.0/3.0)) * beta * z / v1;
            double cot_theta = 0;
            // With automatic theta, EC2 uses cot θ = 1.2/(1 − vrdc4) clamped to 1..3. For example,
            // vrdc4 = 0.2 gives 1.5, and vrdc4 = 0.7 gives 4, which is clamped to 3. A vrdc4 above
            // 1 gives a negative value and falls back to 1. The OE and SIA norms use fixed values
            // of 2.5 and 1.67.
            if (CentralDataManager.DataManager.Instance.Input.CalculateThetaAutomatically)
            {
                if (norm.Type == NormType.EC2_allgemein)
                {
                    if ((1.2 / (1 - vrdc4)) >= 1)
                    {
                        if ((1.2 / (1 - vrdc4)) <= 3)
                        {
                            cot_theta = 1.2 / (1 - vrdc4);
                        }
                        else
                        {
                            cot_theta = 3;
                        }
                    }
                    else
                    {
                        cot_theta = 1;
                    }
                }
                else
                {
                    if (norm.Type == NormType.OE)
                    {
                        cot_theta = 2.5;
                    }
                    else
                    {
                        if (norm.Type == NormType.SIA)
                        {
                            cot_theta = 1.67;
                        }
                    }
                }
            }
            else
            {
                // A user-given angle in degrees is converted to radians, so 45° gives cot θ = 1.
                cot_theta = 1.0 / Math.Tan(CentralDataManager.DataManager.Instance.Input.Theta * Math.PI / 180.0);
            }

            // Vrd_max divides by cot θ + tan θ, which is 2 at 45° and grows for flatter struts.
            double vrdmax = beta * z * norm.GetNue1(fck) * (fck * norm.Alpha_cc / norm.Gamma_c) / (cot_theta + 1.0 / cot_theta);

            // a_sw = −1 marks shear above Vrd_max and 0 means the concrete alone suffices.
            // Otherwise the area is v1 divided by fyk/γs·z·cot θ, times 10000.
            double a_sw = -1;
            if (v1 > vrdmax)
            {
                a_sw = -1.0;
            }
            else
            {
                if (v1 < vrdc)
                {
                    a_sw = 0.0;
                }
                else
                {
                    a_sw = 10000 * v1 / (fyk / norm.Gamma_s * z * cot_theta);
                }
            }

            feresult.vx = vx;
            feresult.vy = vy;
            feresult.v1 = v1;
            feresult.Vrd_c = vrdc;
            feresult.Vrd_max = vrdmax;
            feresult.a_sw = a_sw;
        }

        /// <summary>
        /// Designs one face in one direction for bending. The element moments are reduced to
        /// principal moments and turned into design moments for the two bar directions. Those go to
        /// Momentenberechnung, which writes the areas into feresult. m1 and m2 are overwritten on
        /// each call, so the values of the last call remain.
        /// </summary>
        private void Biegebemessung(double mxx, double myy, double mxy, BetonDaten betondaten, int ID, BewehrungsLage bewehrungslage, BewehrungsRichtung bewehrungsRichtung, FEElementResult feresult)
        {
            Norm norm = DataManager.Instance.Input.CurrentNorm;
            Betonklasse bc = Betonfestigkeiten.GetConcreteclassByName(betondaten.ConcreteClass);
            double fck = bc.fck;
            double fctm = bc.fctm;

            double thickness = betondaten.ThicknessInM;
            double d_u_1 = betondaten.d_x_u / 100;
            double d_u_2 = betondaten.d_y_u / 100;
            double d_o_1 = betondaten.d_x_o / 100;
            double d_o_2 = betondaten.d_y_o / 100;

            double d_leg = 0, d_z_2 = 0;
            // d_leg is the layer distance of the designed face and direction, and d_z_2 that of
            // the opposite face in the same direction. d_z_2 later sets the lever arm of
            // compression steel.
            if (bewehrungslage == BewehrungsLage.Unten)
            {
                if (bewehrungsRichtung == BewehrungsRichtung.X)
                {
                    d_leg = d_u_1;
                    d_z_2 = d_o_1;
                }
                else if (bewehrungsRichtung == BewehrungsRichtung.Y)
                {
                    d_leg = d_u_2;
                    d_z_2 = d_o_2;
                }
            }
            if (bewehrungslage == BewehrungsLage.Oben)
            {             
                if (bewehrungsRichtung == BewehrungsRichtung.X)
                {
                    d_leg = d_o_1;
                    d_z_2 = d_u_1;                    
                }
                else if (bewehrungsRichtung == BewehrungsRichtung.Y)
                {                    
                    d_leg = d_o_2;
                    d_z_2 = d_u_2;
                }                 
            }

            // A yield strength of 500 is fixed here. d_z is 0.9·d and is used only for the minimum
            // area.
            double d = thickness - d_leg;
            double fyk = 500;
            double d_z = 0.9 * d;
            double as_min;
            // EC2 takes the cracking-based minimum, and other norms take the larger of that and
            // 13·d.
            if (norm.Type == NormType.EC2_allgemein)
            {
                as_min = Math.Pow(thickness, 2) * fctm / d_z / 6 / fyk * 10000;
            }
            else
            {
                double as_min1 = Math.Pow(thickness, 2) * fctm / d_z / 6 / fyk * 10000;
                double as_min2 = 13 * d;
                as_min = Math.Max(as_min1, as_min2);
            }

            double pi = Math.PI;

            //dreh

            if (bewehrungslage == BewehrungsLage.Oben)
            {
                // For the top face the moments are negated and swapped, so hogging moments become
                // positive and the x and y roles trade places. This is why Momentenberechnung
                // stores top tension areas crosswise.
                double temp = myy;
                myy = -mxx;
                mxx = -temp;
            }
            // Principal moments from Mohr's circle, with m1 ≥ m2. Example: mxx = 10, myy = 4 and
            // mxy = 4 give a root of sqrt(36 + 64) = 10, so m1 = 12, m2 = 2 and psi = 1/6.
            double m_1_hdw = 0.5 * (mxx + myy + Math.Pow(Math.Pow((mxx - myy), 2) + 4 * Math.Pow(mxy, 2), 0.5));
            double m_2_hdw = 0.5 * (mxx + myy - Math.Pow(Math.Pow((mxx - myy), 2) + 4 * Math.Pow(mxy, 2), 0.5)); ;            
            double psi_hdw = m_2_hdw / m_1_hdw;
            // Continuing the example, alpha = 0.5·atan(8/6) ≈ 0.464 rad, which lies in 0..π/4 and
            // selects Typ1.
            double alpha_m_hdw = 0.5 * Math.Atan(2 * mxy / (mxx - myy));
            double alpha_p_hdw = 0;
            
            // Since 0.5·atan stays within ±π/4, the later branches are reached only in edge cases.
            // mxx = myy with mxy > 0 puts +∞ into atan and gives alpha = π/4. mxx = myy with mxy <
            // 0 gives −π/4 and lands in DrehungOneEighty. mxy = 0 gives ±0 or NaN and lands in
            // DrehungIstNull.
            Drehung drehTyp = Drehung.Typ1;
            if (alpha_m_hdw > 0 && alpha_m_hdw < pi / 4)
            {
                drehTyp = Drehung.Typ1;
                alpha_p_hdw = 0.5 * Math.Atan(2 * mxy / (mxx - myy));
            }
            else if (alpha_m_hdw < 0 && alpha_m_hdw > -pi / 4)
            {
                drehTyp = Drehung.Typ2;
                alpha_p_hdw = 0.5 * Math.Atan(2 * mxy / (mxx - myy));
            }
            else if (alpha_m_hdw >= pi / 4 && alpha_m_hdw <= pi / 2)
            {
                // drehTyp stays Typ1 here, and alpha = π/4 gives alpha_p = π/4.
                alpha_p_hdw = pi / 2 - alpha_m_hdw;
            }
            else if (mxy == 0)
            {
                drehTyp = Drehung.DrehungIstNull;
                alpha_p_hdw = 0;
            }
            else if (mxy != 0 && mxx == myy)
            {
                drehTyp = Drehung.DrehungOneEighty;
                alpha_p_hdw = pi / 4;
            }
            else
            {
                logger.Info(String.Format("FEHLER: alpha_m nicht gesetzt.\n alpha_m_hdw = {0}; mxx = {1}; mxy = {2}", alpha_m_hdw, mxx, mxy));
            }

            double alpha_u1_hdw = (pi / 2);
            // The two candidate directions lie 45° and 135° from the principal direction.
            double alpha_u2_hdw = alpha_p_hdw + (pi / 4);
            double alpha_u3_hdw = alpha_p_hdw + (3 * pi / 4);

            // Design moments are derived for both candidates. With alpha_p = 0 (mxy = 0) the
            // second candidate gives mxx_u3 = m1 and myy_u3 = m1·psi = m2, so the design moments
            // equal the principal moments.
            double mxx_u2 = m_1_hdw * ((Math.Cos(alpha_p_hdw) * Math.Sin(alpha_u2_hdw) - psi_hdw * Math.Sin(alpha_p_hdw) * Math.Cos(alpha_u2_hdw)) / (Math.Sin(alpha_u2_hdw - alpha_p_hdw)));
            double mxx_u3 = m_1_hdw * ((Math.Cos(alpha_p_hdw) * Math.Sin(alpha_u3_hdw) - psi_hdw * Math.Sin(alpha_p_hdw) * Math.Cos(alpha_u3_hdw)) / (Math.Sin(alpha_u3_hdw - alpha_p_hdw)));
            double myy_u2 = m_1_hdw * ((Math.Sin(alpha_p_hdw) * Math.Sin(alpha_u2_hdw) + psi_hdw * Math.Cos(alpha_p_hdw) * Math.Cos(alpha_u2_hdw)) / (Math.Cos(alpha_u2_hdw - alpha_p_hdw)));
            double myy_u3 = m_1_hdw * ((Math.Sin(alpha_p_hdw) * Math.Sin(alpha_u3_hdw) + psi_hdw * Math.Cos(alpha_p_hdw) * Math.Cos(alpha_u3_hdw)) / (Math.Cos(alpha_u3_hdw - alpha_p_hdw)));
            double mxy_u2 = -m_1_hdw * (1 - psi_hdw) * (Math.Sin(2 * alpha_p_hdw) / (Math.Sin(2 * alpha_u2_hdw - 2 * alpha_p_hdw)));
            double mxy_u3 = -m_1_hdw * (1 - psi_hdw) * (Math.Sin(2 * alpha_p_hdw) / (Math.Sin(2 * alpha_u3_hdw - 2 * alpha_p_hdw)));

            double myy_uint;
            double mxx_uint;

            // The candidate is chosen by the sign of its twisting term. A negative mxy_u2 picks
            // u2, and anything else picks u3, including mxy_u2 = 0 when alpha_p is 0.
            if (mxy_u2 < 0)
            {
                mxx_uint = mxx_u2;
                myy_uint = myy_u2;
            }
            else
            {
                mxx_uint = mxx_u3;
                myy_uint = myy_u3;
            }

            // If the chosen y design moment is negative, a new angle adt1 = atan(−psi·cot alpha_p)
            // is computed and both design moments are recalculated with it.
            if (myy_uint < 0)
            {
                double adt1 = Math.Atan(-psi_hdw * (Math.Cos(alpha_p_hdw) / Math.Sin(alpha_p_hdw)));                
                mxx_uint = m_1_hdw * ((Math.Cos(alpha_p_hdw) * Math.Sin(adt1) - psi_hdw * Math.Sin(alpha_p_hdw) * Math.Cos(adt1)) / (Math.Sin(adt1 - alpha_p_hdw)));
                myy_uint = m_1_hdw * ((Math.Sin(alpha_p_hdw) * Math.Sin(adt1) + psi_hdw * Math.Cos(alpha_p_hdw) * Math.Cos(adt1)) / (Math.Cos(adt1 - alpha_p_hdw)));
            }            
            // Which of the two design moments is used depends on the direction, as selected inside
            // Momentenberechnung.
            Momentenberechnung(d, d_leg, d_z_2, fck, fyk, mxx_uint, myy_uint, mxx, myy, as_min, drehTyp, bewehrungslage, bewehrungsRichtung, feresult, ID);
            feresult.m1 = m_1_hdw;
            feresult.m2 = m_2_hdw;            
        }

        /// <summary>
        /// Turns one design moment into a tension area as_sx and, where needed, a compression area
        /// chi, then stores them by face and direction. Bottom tension goes to the matching As_u
        /// field, and top tension goes crosswise, X into As_o_y and Y into As_o_x. Compression goes
        /// to the opposite face in the pass's own direction and is written only when nonzero, so
        /// otherwise earlier values survive.
        /// </summary>
        private void Momentenberechnung(double d, double d_1, double d_2, double fck, double f_yk, double mx, double my, double mxx, double myy, double as_min, Drehung drehTyp, BewehrungsLage bewehrungslage, BewehrungsRichtung bewehrungsRichtung, FEElementResult feresult, int  ID)
        {
            Norm norm = DataManager.Instance.Input.CurrentNorm;
            double omega, as_sx;

            double chi = 0;
            // bg is 0.296·d²·fcd with fcd = fck·αcc/γc. m_excess, the part of m above bg, is used
            // only in the 0.30–0.38 branch.
            double bg = 0.296 * Math.Pow(d,2) * (fck * norm.Alpha_cc / norm.Gamma_c);

            // The X pass takes the first design moment and the Y pass the second.
            double m = bewehrungsRichtung == BewehrungsRichtung.X ? mx : my;
            double m_excess = m - bg;
            double lookupValueM = 0;
            // A moment of zero or less keeps lookupValueM at 0 and gives no tension steel.
            // Example: m = 0.05, d = 0.2 and fcd = 10 give 0.05/(0.04·10) = 0.125.
            if (m > 0)
            {
                lookupValueM = Math.Round(m / (Math.Pow(d, 2) * (fck * norm.Alpha_cc / norm.Gamma_c)), 4);
            }
            if(lookupValueM < 0.01)
            {
                as_sx = 0.0;
            }
            else
            {
                if(lookupValueM >= 0.01 && lookupValueM < 0.30)
                {
                    // muLower and muUpper are the neighbouring table keys. Math.Floor and Math.Ceiling
                    // keep both within 0.01..0.30 for this branch.
                    double muLower = Math.Floor(100 * lookupValueM) / 100;
                    double muUpper = Math.Ceiling(100 * lookupValueM) / 100;

                    // Example: lookupValueM = 0.1234 takes keys 0.12 and 0.13 and gives omega =
                    // ωlow + (ωhigh − ωlow)/0.01·0.0034.
                    double omegaLower = Bemessung.omegaTable[muLower][0];
                    double omegaUpper = Bemessung.omegaTable[muUpper][0];
                    // When mu lands exactly on a key, muLower equals muUpper. Skipping the
                    // interpolation then avoids dividing zero by zero.
                    if (omegaLower != omegaUpper)
                    {
                        omega = omegaLower + ((omegaUpper - omegaLower) / (muUpper - muLower) * (lookupValueM - muLower));
                    }
                    else
                    {
                        omega = omegaLower;
                    }

                    // The area is omega·d·fcd divided by the steel design stress fyk/γs, times
                    // 10000.
                    as_sx = 10000 * omega * d * (fck * norm.Alpha_cc / norm.Gamma_c) / (f_yk / norm.Gamma_s);

                    // A NaN is only logged here, and the value is still stored below.
                    if (Double.IsNaN(as_sx))
                    {
                        logger.Info("Momentenberechnung: Querschnitt zu schwach, Bemessung nicht möglich. omega = {0}; d = {1}; fck = {2}; f_yk = {3}; lookupValueM = {4}", omega, d, fck, f_yk, lookupValueM);
                    }
                }
                else
                {
                    // Between 0.30 and 0.38, omega is held at its limit 0.3643. The excess moment
                    // m_excess is carried by extra tension steel and by compression steel chi at
                    // lever arm d - d_2.
                    if(lookupValueM >= 0.30 && lookupValueM < 0.38)
                    {
                        omega = 0.3643;
                        as_sx = 10000 * omega * d * (fck * norm.Alpha_cc / norm.Gamma_c) / (f_yk / norm.Gamma_s) + (10000 * m_excess / (d - d_2) / (f_yk / norm.Gamma_s));
                        // chi divides the excess moment over the lever arm d − d_2 by a stress
                        // that depends on the ratio (d − d_2)/d.
                        chi = 10000 * m_excess / (d - d_2) / (200000 * ((((d - d_2) / d) * 0.00778000) + -0.00428));

                    }
                    else
                    {

                        logger.Info("Momentenberechnung: Querschnitt zu schwach, Bemessung nicht möglich. lookupValueM = {0}", lookupValueM);
                        // From 0.38 upward as_sx becomes NaN. The minimum check below skips NaN,
                        // so NaN is stored for the element.
                        as_sx = Double.NaN;
                    }
                }
            }

            // With minimum reinforcement on, any computed area below as_min is raised to as_min,
            // zero areas included.
            bool verwendeMindestbewehrung = DataManager.Instance.Input.VerwendeMindestbewehrung;
            if (bewehrungslage == BewehrungsLage.Unten)
            {
                if (bewehrungsRichtung == BewehrungsRichtung.X)
                {
                    if (verwendeMindestbewehrung && !Double.IsNaN(as_sx) && as_sx < as_min)
                    {
                        feresult.As_u_x_zug = as_min;
                    }
                    else
                    {
                        feresult.As_u_x_zug = as_sx;
                    }
                    if (chi != 0)
                    {
                        feresult.As_o_x_druck = chi;
                    }
                }
                else if (bewehrungsRichtung == BewehrungsRichtung.Y)
                {
                    if (verwendeMindestbewehrung && !Double.IsNaN(as_sx) && as_sx < as_min)
                    {
                        feresult.As_u_y_zug = as_min;
                    }
                    else
                    {
                        feresult.As_u_y_zug = as_sx;
                    }
                    if (chi != 0)
                    {
                        feresult.As_o_y_druck = chi;
                    }
                }
            }
            else if (bewehrungslage == BewehrungsLage.Oben)
            {
                if (bewehrungsRichtung == BewehrungsRichtung.X)
                {
                    if (verwendeMindestbewehrung && !Double.IsNaN(as_sx) && as_sx < as_min)
                    {
                        feresult.As_o_y_zug = as_min;
                    }
                    else
                    {
                        feresult.As_o_y_zug = as_sx;
                    }
                    if (chi != 0)
                    {
                        feresult.As_u_x_druck = chi;
                    }
                }

                else if (bewehrungsRichtung == BewehrungsRichtung.Y)
                {
                    if (verwendeMindestbewehrung && !Double.IsNaN(as_sx) && as_sx < as_min)
                    {
                        feresult.As_o_x_zug = as_min;
                    }
                    else
                    {
                        feresult.As_o_x_zug = as_sx;
                    }
                    if (chi != 0)
                    {
                        feresult.As_u_y_druck = chi;
                    }
                }
            }
        }

        /// <summary>
        /// Designs a rectangular beam section b×h for bending under my, using the same omega table
        /// as plates but with the width b in the ratio and area. The sign of my picks which layer
        /// distance sets d, and the return value is the main reinforcement area.
        /// </summary>
        private double BiegebemessungBalken(FEBeamResult beamResult, double my)
        {
            Norm norm = DataManager.Instance.Input.CurrentNorm;
            BeamModel beam = beamResult.Beam;
            Betonklasse bc = beam.BeamConcreteClass;
            double fck = bc.fck;
            double fctm = bc.fctm;

            // Height, width and layer distances are divided by 100, as for the plate data.
            double h = beam.BeamHeight / 100;
            double b = beam.BeamWidth / 100;
            double d_l = beam.BewehrungsabstandUnten / 100;
            double d_r = beam.BewehrungsabstandOben / 100;

            double d, d_x;
            double f_yk = 500;
            double as_min = 0;
            double as_main = 0; 
            double chi = 0, lookupValueM = 0;

            // Positive moments use d = h - d_r, and negative moments use h - d_l and are designed
            // for their magnitude. A zero moment leaves as_main and as_min at 0.
            if(my > 0){
                d = h - d_r;
                d_x = 0.9 * d;

                // as_min uses the same cracking formula as the EC2 plate case, times the width b.
                as_min = Math.Pow(h, 2) * b * fctm / d_x / 6 / f_yk * 10000;

                double m_lim = 0.296 * b * Math.Pow(d, 2) * (fck * norm.Alpha_cc / norm.Gamma_c);  
                double m_excess = my - m_lim;
                    
                // The ratio is my/(b·d²·fcd), rounded to four decimals, and falls into the same
                // three ranges as for plates.
                lookupValueM = Math.Round(my / (b * Math.Pow(d, 2) * (fck * norm.Alpha_cc / norm.Gamma_c)), 4);
                if (lookupValueM < 0.01)
                {
                    as_main = 0.0;
                }
                else if (lookupValueM >= 0.01 && lookupValueM < 0.30)
                {
                    double omega;
                    double muLower = Math.Floor(100 * lookupValueM) / 100;
                    double muUpper = Math.Ceiling(100 * lookupValueM) / 100;

                    double omegaLower = Bemessung.omegaTable[muLower][0];
                    double omegaUpper = Bemessung.omegaTable[muUpper][0];
                    if (omegaLower != omegaUpper)
                    {
                        omega = omegaLower + ((omegaUpper - omegaLower) / (muUpper - muLower) * (lookupValueM - muLower));
                    }
                    else
                    {
                        omega = omegaLower;
                    }

                    as_main = 10000 * omega * d * b * (fck * norm.Alpha_cc / norm.Gamma_c) / (f_yk / norm.Gamma_s);

                    if (Double.IsNaN(as_main))
                    {
                        logger.Info("BiegebemessungBalken: Querschnitt zu schwach, Bemessung nicht möglich. omega = {0}; d = {1}; fck = {2}; f_yk = {3}; lookupValueM = {4}", omega, d, fck, f_yk, lookupValueM);
                    }
                }
                else if (lookupValueM >= 0.30 && lookupValueM < 0.38)
                {
                    double omega = 0.3643;
                    // For a positive moment the compression steel sits at d_l, the layer opposite
                    // the one that sets d.
                    as_main = 10000 * omega * d * b * (fck * norm.Alpha_cc / norm.Gamma_c) / (f_yk / norm.Gamma_s) + 10000 * m_excess / (d - d_l) / (f_yk / norm.Gamma_s);
                    chi = 10000 * m_excess / (d - d_l) / b / (200000 * (((d - d_l) / d) * 0.00778000 + -0.00428));
                }
                else
                {
                    logger.Info("BiegebemessungBalken: Querschnitt zu schwach, Bemessung nicht möglich. d = {0}; fck = {1}; f_yk = {2}; lookupValueM = {3}", d, fck, f_yk, lookupValueM);
                    as_main = Double.NaN;
                }                            
            }else if(my < 0){
                // A negative moment is flipped to positive and uses d = h − d_l, with compression
                // steel at d_r, mirroring the branch above.
                my = -my;
                d = h - d_l;
                d_x = 0.9 * d;                
                as_min = Math.Pow(h, 2) * b * fctm / d_x / 6 / f_yk * 10000;

                double m_lim = 0.296 * b * Math.Pow(d, 2) * (fck * norm.Alpha_cc / norm.Gamma_c);
                double m_excess = my - m_lim;
                    
                lookupValueM = Math.Round(my / (b * Math.Pow(d, 2) * (fck * norm.Alpha_cc / norm.Gamma_c)), 4);
                if (lookupValueM < 0.01)
                {
                    as_main = 0.0;
                }
                else if (lookupValueM >= 0.01 && lookupValueM < 0.30)
                {
                    double omega;
                    double muLower = Math.Floor(100 * lookupValueM) / 100;
                    double muUpper = Math.Ceiling(100 * lookupValueM) / 100;

                    double omegaLower = Bemessung.omegaTable[muLower][0];
                    double omegaUpper = Bemessung.omegaTable[muUpper][0];
                    if (omegaLower != omegaUpper)
                    {
                        omega = omegaLower + ((omegaUpper - omegaLower) / (muUpper - muLower) * (lookupValueM - muLower));
                    }
                    else
                    {
                        omega = omegaLower;
                    }

                    as_main = 10000 * omega * d * b * (fck * norm.Alpha_cc / norm.Gamma_c) / (f_yk / norm.Gamma_s);

                    if (Double.IsNaN(as_main))
                    {
                        logger.Info("BiegebemessungBalken: Querschnitt zu schwach, Bemessung nicht möglich. omega = {0}; d = {1}; fck = {2}; f_yk = {3}; lookupValueM = {4}", omega, d, fck, f_yk, lookupValueM);
                    }
                }
                else if (lookupValueM >= 0.30 && lookupValueM < 0.38)
                {
                    double omega = 0.3643;
                    as_main = 10000 * omega * d * b * (fck * norm.Alpha_cc / norm.Gamma_c) / (f_yk / norm.Gamma_s) + 10000 * m_excess / (d - d_r) / (f_yk / norm.Gamma_s);
                    chi = 10000 * m_excess / (d - d_r) / b / (200000 * (((d - d_r) / d) * 0.00778000 + -0.00428));
                }
                else
                {
                    logger.Info("BiegebemessungBalken: Querschnitt zu schwach, Bemessung nicht möglich. d = {0}; fck = {1}; f_yk = {2}; lookupValueM = {3}", d, fck, f_yk, lookupValueM);
                    as_main = Double.NaN;
                }                
            }          

            // The beam minimum applies only when its option is on. A zero moment returns 0 because
            // as_min stays 0.
            if (as_main != Double.NaN && DataManager.Instance.Input.VerwendeMindestbewehrungBalken && as_main < as_min)
            {
               as_main = as_min;
            }
            return as_main;            
        }

        /// <summary>
        /// Designs a beam section for shear. as_main supplies the longitudinal ratio, and my only
        /// selects d. Returns −1 when v1 exceeds Vrd_max, 0 when Vrd_c suffices, and otherwise the
        /// required area.
        /// </summary>
        private double QuerkraftbemessungBalken(FEBeamResult beamResult, double as_main, double v1, double my)
        {
            BeamModel beam = beamResult.Beam;
            Norm norm = DataManager.Instance.Input.CurrentNorm;

            double b = beam.BeamWidth / 100;
            double h = beam.BeamHeight / 100;
            double d_l = beam.BewehrungsabstandUnten / 100;
            double d_r = beam.BewehrungsabstandOben / 100;
            double f_yk = 500;
            double fck = beam.BeamConcreteClass.fck;
            double d;
            double zMax;
            // A zero moment takes the else branch, d = h − d_l.
            if(my > 0){
                d = h-d_r;
                zMax = 0.9 * d;
            }else{
                d = h-d_l;
                zMax = 0.9 * d;
            }

            // Same k and minimum-capacity rules as the plate shear, but here the EC2 interpolation
            // is always used, whatever the norm.
            double k1 = 1 + Math.Pow((0.2 / d), 0.5);
            double k2 = 2; // MACHT NUR FÜR FERTIGTEILE SINN! k2 = 2 -> kein FErtigteilquerschnitt
            double k = Math.Min(k1, k2);

            double vrdc1t1 = 0.0525 / norm.Gamma_c * Math.Pow(k, 1.5) * Math.Pow(fck, 0.5);
            double vrdc1t2 = 0.0375 / norm.Gamma_c * Math.Pow(k, 1.5) * Math.Pow(fck, 0.5);

            double vrdc1 = 0;
            if (d <= 0.6)
            {
                vrdc1 = vrdc1t1;
            }
            else
            {
                if (d > 0.8)
                {
                    vrdc1 = vrdc1t2;
                }
                else
                {
                    vrdc1 = vrdc1t1 - (vrdc1t1 - vrdc1t2) / 0.2 * (d - 0.6);
                }
            }

            double roL = 0;
            // The ratio uses b·d and is capped at 0.02.
            if (as_main / (b * d * 10000) <= 0.02)
            {
                roL = as_main / (b * d * 10000);
            }
            else
            {
                roL = 0.02;
            }

            double vrdc2 = norm.C_Rd_c / norm.Gamma_c * k * Math.Pow((100 * roL * fck),(1.0/3.0)) * b * d;
            double vrdc3 = vrdc1 * b * d;
            
            double vrdc = Math.Max(vrdc2, vrdc3);
            // vrdc4 only feeds the automatic EC2 strut angle, clamped to 1..3 as in the plate
            // shear.
            double vrdc4 = 0.24 * Math.Pow(fck, (1.0/3.0)) * b * zMax / v1;
            double cot_theta = 0;
            if (DataManager.Instance.Input.CalculateThetaAutomatically)
            {
                if (norm.Type == NormType.EC2_allgemein)
                {
                    if ((1.2 / (1 - vrdc4)) >= 1)
                    {
                        if ((1.2 / (1 - vrdc4)) <= 3)
                        {
                            cot_theta = 1.2 / (1 - vrdc4);
                        }
                        else
                        {
                            cot_theta = 3;
                        }
                    }
                    else
                    {
                        cot_theta = 1;
                    }
                }
                else
                {
                    if (norm.Type == NormType.OE)
                    {
                        cot_theta = 2.5;
                    }
                    else
                    {
                        if (norm.Type == NormType.SIA)
                        {
                            cot_theta = 1.67;
                        }
                    }
                }
            }
            else
            {
                cot_theta = 1.0 / Math.Tan(CentralDataManager.DataManager.Instance.Input.Theta * Math.PI / 180.0);
            }

            // Same form as the plate Vrd_max, with b·zMax as the section term.
            double vrdmax = b * zMax * norm.GetNue1(fck) * (fck * norm.Alpha_cc / norm.Gamma_c) / (cot_theta + 1.0 / cot_theta);

            double a_sw = -1;
            if (v1 > vrdmax)
            {
                a_sw = -1.0;
            }
            else
            {
                if (v1 < vrdc)
                {
                    a_sw = 0.0;
                }
                else
                {                    
                    a_sw = 10000 * v1 / (f_yk / norm.Gamma_s * zMax * cot_theta);
                }
            }

            // The minimum link area comes from AswMinTable for the beam's concrete class, divided
            // by 1000 and scaled by b and 10000.
            double as_min = b * (norm.AswMinTable[beam.BeamConcreteClass] / 1000) * 10000;
            // Raising to the minimum leaves the −1 marker untouched, so an over-stressed section
            // stays flagged.
            if (a_sw != Double.NaN && a_sw != -1.0 && DataManager.Instance.Input.VerwendeMindestbewehrungBalken && a_sw < as_min)
            {
                a_sw = as_min;
            }
            return a_sw;
        }
    }
}
