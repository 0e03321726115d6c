/*
 * Turns the plain-text output of an OOFEM run into an OOFEMResult holding per-node, per-element
 * and per-beam results. Parse skips a fixed number of header lines, then splits each trimmed line
 * on whitespace and acts on its first word. A small state machine decides which object the
 * following data lines fill: the current section plus the node, element or beam that was opened
 * last. Values therefore attach to whichever header line came most recently. Parse also reads
 * shared state from the DataManager singleton: the user triangle count, the IstBodenplatte flag
 * and the ConnectedNodeSpringIDs remapping.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CentralDataManager;
using System.Globalization;

namespace FELibrary
{
    /// <summary>
    /// FEParser ist zuständig für das Parsen des textuellen OOFEM-Outputs der OOFEM-Berechnung
    /// und speichert diese ins zentrale DataManager-Ergebnis-Objekt rein.
    /// </summary>
    class FEParser
    {
        /// <summary>
        /// Line index in the textual oofem output where all the interesting info starts
        /// (e.g. start of the Node sections, ...)
        /// </summary>
        private int oofemCodeStartLineIndex = 25;

        /// <summary>
        /// Section the parser is currently in; dof, GP and stresses lines are only read when the
        /// section matches the one their branch expects.
        /// </summary>
        private enum OOFEMFilePart { NODES, ELEMENTS, BEAMS, REACTIONS };

        /// <summary>
        /// Parst den Code und gibt die Ergebnisse im OOFEMResult-Objekt wieder, das die Ergebnisse pro Knoten/Element beinhaltet.
        /// </summary>
        /// <param name="oofemCode">OOFEM-Berechnungsausgabe</param>
        public OOFEMResult Parse(string oofemCode)
        {
            // Node, element and beam results are stored in the result as soon as their header line
            // is seen, and are then filled through the current* references below.
            OOFEMResult result = new OOFEMResult();

            // Splits on Environment.NewLine, so the text must use the platform's line ending to be
            // broken into separate lines.
            string[] lines = Regex.Split(oofemCode, Environment.NewLine);

            // Parsing starts in the node section; dof lines are only read while this is NODES.
            OOFEMFilePart oofemFilePart = OOFEMFilePart.NODES;

            // Most recently opened node, element and beam; data lines write into these, and dof
            // lines and element strain lines are dropped while the matching reference is null.
            OOFEMNodeResult currentNode = null;
            OOFEMElementResult currentElement = null;
            OOFEMBeamResult currentBeam = null;

            // Selects which beam GP arrays the next stresses line fills; it is set only by GP 1.1,
            // 1.2 and 1.3 lines and is not reset at a new beam header, so it starts at 1 and
            // otherwise keeps the last value seen.
            int GPIndex = 1;

            // Element header numbers above this count are treated as extra elements whose values
            // go into an earlier element's result; TriangleResult and CurrentTriangles must be set
            // before Parse is called.
            int nrUserElements = DataManager.Instance.Output.TriangleResult.CurrentTriangles.Count;
            // Second number from the most recent element header, used by later GP and stresses
            // lines to tell user elements from extra ones.
            int currElementNum = 0;

            // Maps the second number of every element header to its element number, so an extra
            // element n can be routed to the result of the element whose second number is n minus
            // nrUserElements.
            Dictionary<int, int> elementDictionaryOfConnectedLinesplitElements = new Dictionary<int, int>();

            // Becomes true at the first element header; after that, Node lines no longer open node
            // results and are only read as reaction lines, and R lines can switch to the reaction
            // section.
            Boolean firstWasPassed = false;

            for (int i = oofemCodeStartLineIndex; i < lines.Length; i++)
            {
                // Trimming first keeps leading indentation from producing an empty first token; a
                // blank line yields one empty token and matches no branch.
                string[] splittedLine = Regex.Split(lines[i].Trim(), @"\s+");

                if (splittedLine[0].Equals("Node") && !firstWasPassed)
                {
                    // The node number becomes the key under which dof values and, later, reactions
                    // are stored for this node.
                    int nodeNumber = int.Parse(splittedLine[1]);

                    oofemFilePart = OOFEMFilePart.NODES;

                    currentElement = null;
                    currentNode = new OOFEMNodeResult(nodeNumber);
                    result.NodeResults.Add(nodeNumber, currentNode);
                }
                else if (splittedLine[0].Equals("element"))
                {
                    // Token 1 is the element number used as the result key; token 3 is a second
                    // number whose final character is cut off before parsing.
                    int elementNumber = int.Parse(splittedLine[1]);
                    currElementNum = int.Parse(splittedLine[3].Remove(splittedLine[3].Length - 1));
                    // Dictionary.Add throws on a repeated key, so each second number may appear in
                    // only one element header.
                    elementDictionaryOfConnectedLinesplitElements.Add(currElementNum, elementNumber);

                    oofemFilePart = OOFEMFilePart.ELEMENTS;
                    currentNode = null;
                    firstWasPassed = true;

                    // Example: with nrUserElements 100, a header whose second number is 103 gives
                    // userNum 3; the element number recorded for second number 3 is looked up, and
                    // its existing result becomes current, so no new result is created. The header
                    // with second number 3 must come earlier, or the dictionary lookup throws
                    // KeyNotFoundException.
                    if (currElementNum > nrUserElements)
                    {
                        int userNum = currElementNum - nrUserElements;
                        int userEleNum = elementDictionaryOfConnectedLinesplitElements[userNum];
                        currentElement = result.ElementResults[userEleNum];
                    }

                    else
                    {
                        // Headers whose second number is within the user count each get a fresh
                        // result keyed by element number.
                        currentElement = new OOFEMElementResult(elementNumber);
                        result.ElementResults.Add(elementNumber, currentElement);
                    }

                }
                else if (splittedLine[0].Equals("beam"))
                {
                    // A beam header carries its number in token 2; it switches to the beam section
                    // but leaves currentElement and firstWasPassed unchanged.
                    int beamNumber = int.Parse(splittedLine[2]);
                    oofemFilePart = OOFEMFilePart.BEAMS;
                    currentBeam = new OOFEMBeamResult(beamNumber);
                    result.BeamResults.Add(beamNumber, currentBeam);

                }
                else if (splittedLine[0].Equals("local") && splittedLine[1].Equals("displacements") && oofemFilePart == OOFEMFilePart.BEAMS)
                {
                    // Twelve local displacement values are taken from tokens 2 through 13.
                    if (currentBeam != null)
                    {
                        currentBeam.LocalDisplacements[0] = double.Parse(splittedLine[2], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalDisplacements[1] = double.Parse(splittedLine[3], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalDisplacements[2] = double.Parse(splittedLine[4], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalDisplacements[3] = double.Parse(splittedLine[5], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalDisplacements[4] = double.Parse(splittedLine[6], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalDisplacements[5] = double.Parse(splittedLine[7], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalDisplacements[6] = double.Parse(splittedLine[8], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalDisplacements[7] = double.Parse(splittedLine[9], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalDisplacements[8] = double.Parse(splittedLine[10], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalDisplacements[9] = double.Parse(splittedLine[11], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalDisplacements[10] = double.Parse(splittedLine[12], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalDisplacements[11] = double.Parse(splittedLine[13], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }

                }
                else if (splittedLine[0].Equals("local") && splittedLine[1].Equals("end") && splittedLine[2].Equals("forces") && oofemFilePart == OOFEMFilePart.BEAMS)
                {
                    if (currentBeam != null)
                    {
                        // End forces start one token later than displacements, at tokens 3 through
                        // 14, because the label "local end forces" takes three tokens.
                        currentBeam.LocalEndForces[0] = double.Parse(splittedLine[3], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalEndForces[1] = double.Parse(splittedLine[4], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalEndForces[2] = double.Parse(splittedLine[5], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalEndForces[3] = double.Parse(splittedLine[6], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalEndForces[4] = double.Parse(splittedLine[7], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalEndForces[5] = double.Parse(splittedLine[8], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalEndForces[6] = double.Parse(splittedLine[9], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalEndForces[7] = double.Parse(splittedLine[10], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalEndForces[8] = double.Parse(splittedLine[11], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalEndForces[9] = double.Parse(splittedLine[12], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalEndForces[10] = double.Parse(splittedLine[13], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.LocalEndForces[11] = double.Parse(splittedLine[14], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }

                }
                else if (splittedLine[0].Equals("GP") && oofemFilePart == OOFEMFilePart.BEAMS)
                {
                    // The GP label in token 1 picks which strain array receives tokens 4 to 9 and
                    // sets GPIndex for the next stresses line; other labels are ignored and leave
                    // GPIndex unchanged. currentBeam is used directly, so a beam header must
                    // precede any GP line in the beam section.
                    if (splittedLine[1].Equals("1.1"))
                    {
                        GPIndex = 1;
                        currentBeam.Gp1Strains[0] = double.Parse(splittedLine[4], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp1Strains[1] = double.Parse(splittedLine[5], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp1Strains[2] = double.Parse(splittedLine[6], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp1Strains[3] = double.Parse(splittedLine[7], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp1Strains[4] = double.Parse(splittedLine[8], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp1Strains[5] = double.Parse(splittedLine[9], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    else if (splittedLine[1].Equals("1.2"))
                    {
                        GPIndex = 2;
                        currentBeam.Gp2Strains[0] = double.Parse(splittedLine[4], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp2Strains[1] = double.Parse(splittedLine[5], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp2Strains[2] = double.Parse(splittedLine[6], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp2Strains[3] = double.Parse(splittedLine[7], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp2Strains[4] = double.Parse(splittedLine[8], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp2Strains[5] = double.Parse(splittedLine[9], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    else if (splittedLine[1].Equals("1.3"))
                    {
                        GPIndex = 3;
                        currentBeam.Gp3Strains[0] = double.Parse(splittedLine[4], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp3Strains[1] = double.Parse(splittedLine[5], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp3Strains[2] = double.Parse(splittedLine[6], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp3Strains[3] = double.Parse(splittedLine[7], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp3Strains[4] = double.Parse(splittedLine[8], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp3Strains[5] = double.Parse(splittedLine[9], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }

                }
                else if (splittedLine[0].Equals("stresses") && oofemFilePart == OOFEMFilePart.BEAMS)
                {
                    // Six stress values from tokens 1 to 6 go into the arrays of the GP label read
                    // last.
                    if (GPIndex == 1)
                    {
                        currentBeam.Gp1Stresses[0] = double.Parse(splittedLine[1], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp1Stresses[1] = double.Parse(splittedLine[2], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp1Stresses[2] = double.Parse(splittedLine[3], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp1Stresses[3] = double.Parse(splittedLine[4], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp1Stresses[4] = double.Parse(splittedLine[5], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp1Stresses[5] = double.Parse(splittedLine[6], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    else if (GPIndex == 2)
                    {
                        currentBeam.Gp2Stresses[0] = double.Parse(splittedLine[1], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp2Stresses[1] = double.Parse(splittedLine[2], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp2Stresses[2] = double.Parse(splittedLine[3], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp2Stresses[3] = double.Parse(splittedLine[4], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp2Stresses[4] = double.Parse(splittedLine[5], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp2Stresses[5] = double.Parse(splittedLine[6], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    else if (GPIndex == 3)
                    {
                        currentBeam.Gp3Stresses[0] = double.Parse(splittedLine[1], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp3Stresses[1] = double.Parse(splittedLine[2], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp3Stresses[2] = double.Parse(splittedLine[3], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp3Stresses[3] = double.Parse(splittedLine[4], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp3Stresses[4] = double.Parse(splittedLine[5], NumberStyles.Float, CultureInfo.InvariantCulture);
                        currentBeam.Gp3Stresses[5] = double.Parse(splittedLine[6], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }

                }
                else if (splittedLine[0].Equals("R") & firstWasPassed == true)
                {
                    // An R line only counts after the first element header; it switches to the
                    // reaction section, so later GP, stresses and dof lines are ignored until
                    // another element or beam header appears.
                    oofemFilePart = OOFEMFilePart.REACTIONS;

                }
                else if (splittedLine[0].Equals("dof") && oofemFilePart == OOFEMFilePart.NODES)
                {
                    // The dof number is token 1 and its value is token 3; any failure while
                    // parsing the value, including a missing token, stores NaN instead of stopping
                    // the parse.
                    int DofNummer = int.Parse(splittedLine[1]);
                    Double dofValue;
                    try
                    {
                        dofValue = double.Parse(splittedLine[3], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        dofValue = double.NaN;
                    }

                    if (currentNode != null)
                    {
                        // Only dof numbers 1 to 6 are stored; other numbers are dropped.
                        if (DofNummer == 1)
                        {
                            currentNode.Dof1.Value = dofValue;
                        }
                        else if (DofNummer == 2)
                        {
                            currentNode.Dof2.Value = dofValue;
                        }
                        else if (DofNummer == 3)
                        {
                            currentNode.Dof3.Value = dofValue;
                        }
                        else if (DofNummer == 4)
                        {
                            currentNode.Dof4.Value = dofValue;
                        }
                        else if (DofNummer == 5)
                        {
                            currentNode.Dof5.Value = dofValue;
                        }
                        else if (DofNummer == 6)
                        {
                            currentNode.Dof6.Value = dofValue;
                        }
                    }
                }
                else if (splittedLine[0].Equals("GP") && oofemFilePart == OOFEMFilePart.ELEMENTS)
                {
                    // In the element section, GP lines are skipped for extra elements when
                    // IstBodenplatte is set. Otherwise eight strain components come from tokens 4
                    // to 11. Each GP line overwrites the whole array, so when an element has
                    // several GP lines, the last one remains.
                    if (!DataManager.Instance.Input.IstBodenplatte || (currElementNum <= nrUserElements))
                    {
                        double XX = double.Parse(splittedLine[4], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double YY = double.Parse(splittedLine[5], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double ZZ = double.Parse(splittedLine[6], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double XY = double.Parse(splittedLine[7], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double XZ = double.Parse(splittedLine[8], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double YZ = double.Parse(splittedLine[9], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double YX = double.Parse(splittedLine[10], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double ZX = double.Parse(splittedLine[11], NumberStyles.Float, CultureInfo.InvariantCulture);

                        if (currentElement != null)
                        {
                            currentElement.Strains[0] = XX;
                            currentElement.Strains[1] = YY;
                            currentElement.Strains[2] = ZZ;
                            currentElement.Strains[3] = XY;
                            currentElement.Strains[4] = XZ;
                            currentElement.Strains[5] = YZ;
                            currentElement.Strains[6] = YX;
                            currentElement.Strains[7] = ZX;
                        }
                    }

                }
                else if (splittedLine[0].Equals("stresses") && oofemFilePart == OOFEMFilePart.ELEMENTS)
                {
                    // For extra elements with IstBodenplatte set, only token 3 is kept, stored as
                    // sigma_z on the user element result the extra element was routed to.
                    if (DataManager.Instance.Input.IstBodenplatte && (currElementNum > nrUserElements))
                    {
                        currentElement.sigma_z = double.Parse(splittedLine[3], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // In every other case, eight components from tokens 1 to 8 overwrite
                        // Stresses. For an extra element without IstBodenplatte, this replaces the
                        // stresses of the user element it was routed to.
                        double XX = double.Parse(splittedLine[1], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double YY = double.Parse(splittedLine[2], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double ZZ = double.Parse(splittedLine[3], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double XY = double.Parse(splittedLine[4], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double XZ = double.Parse(splittedLine[5], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double YZ = double.Parse(splittedLine[6], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double YX = double.Parse(splittedLine[7], NumberStyles.Float, CultureInfo.InvariantCulture);
                        double ZX = double.Parse(splittedLine[8], NumberStyles.Float, CultureInfo.InvariantCulture);

                        if (currentElement != null)
                        {
                            currentElement.Stresses[0] = XX;
                            currentElement.Stresses[1] = YY;
                            currentElement.Stresses[2] = ZZ;
                            currentElement.Stresses[3] = XY;
                            currentElement.Stresses[4] = XZ;
                            currentElement.Stresses[5] = YZ;
                            currentElement.Stresses[6] = YX;
                            currentElement.Stresses[7] = ZX;
                        }
                    }
                }
                else if (splittedLine[0].Equals("Node") && oofemFilePart == OOFEMFilePart.REACTIONS)
                {
                    // In a reaction line, token 1 is the node id, token 3 the dof number and token
                    // 5 the reaction value.
                    int nodeId = int.Parse(splittedLine[1]);

                    // Ids found in ConnectedNodeSpringIDs are replaced by their mapped id; for
                    // example, with an entry 57 to 12, a reaction reported for node 57 is stored
                    // on node 12.
                    if(DataManager.Instance.Output.ConnectedNodeSpringIDs.ContainsKey(nodeId))
                    {
                        nodeId = DataManager.Instance.Output.ConnectedNodeSpringIDs[nodeId];
                    }

                    int dofID = int.Parse(splittedLine[3]);
                    double reaction = double.Parse(splittedLine[5], NumberStyles.Float, CultureInfo.InvariantCulture);
                    // The node, after any remapping, must have been opened in the node section so
                    // that its result exists here.
                    OOFEMNodeResult oofemNodeResult = result.NodeResults[nodeId];
                    if (oofemNodeResult != null)
                    {
                        if (dofID == 1)
                        {
                            oofemNodeResult.Dof1.Reaction = reaction;
                        }
                        else if (dofID == 2)
                        {
                            oofemNodeResult.Dof2.Reaction = reaction;
                        }
                        else if (dofID == 3)
                        {
                            oofemNodeResult.Dof3.Reaction = reaction;
                        }
                        else if (dofID == 4)
                        {
                            oofemNodeResult.Dof4.Reaction = reaction;
                        }
                        else if (dofID == 5)
                        {
                            oofemNodeResult.Dof5.Reaction = reaction;
                        }
                        else if (dofID == 6)
                        {
                            oofemNodeResult.Dof6.Reaction = reaction;
                        }
                    }
                    else
                    {
                        throw new Exception("REACTIONS: Node mit ID nicht gefunden: " + nodeId);
                    }
                }
            }
            // Entries that no data line reached keep whatever values their constructors gave them.
            return result;
        }
    }
}
