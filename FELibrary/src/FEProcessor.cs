/*
 * Runs a complete calculation through the DataManager singleton. It first deletes old text files
 * from the base folder and runs the triangulator, then computes every load case and then every
 * load combination, and finally calls FixUnits and CalculateMinMax on the shared output. For each
 * case it resets the loads, lets an FEStratifier apply bearings, springs, beams and that case's
 * loads, builds OOFEM input and launches OOFEM. The outcome is stored as a result object in the
 * output, and an FEAnalyzer then runs for that case. Progress is reported through
 * ProgressDialog.Current.
 */
using CentralDataManager;
using System;
using System.IO;
using Parago.Windows;
using Util.Helpers;
using System.Windows;
using NLog;

namespace FELibrary
{
    public class FEProcessor
    {
        /// <summary>
        /// Used only to log failed deletions in CleanupAppDataFolder.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Both parameters are passed straight to Triangulate. The method returns false only when
        /// triangulation fails, after showing the user a message box; otherwise it returns true
        /// once every case and combination has run.
        /// </summary>
        public bool ExecuteFEProcess(double linesplitMaxLength, double maxEdgeLength) 
        {
            // Text files left in the base folder by an earlier run are removed before anything
            // else happens.
            CleanupAppDataFolder();

            DataManager dm = DataManager.Instance;
            ProgressDialog.Current.Report("Triangulation der Platte...");
            if (!Triangulator.Instance.Triangulate(linesplitMaxLength, maxEdgeLength))
            {
                System.Windows.MessageBox.Show("Leider gab es einen Fehler bei der Netzgenerierung. Bitte versuchen Sie es mit anderen Parametern erneut oder ändern Sie die Eingabegeometrie.", "Fehler bei Netzgenerierung", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return false;
            }

            // All load cases are computed before any load combination.
            foreach (DataModel.Lastfall lastfall in dm.Input.Lastfälle)
            {
                CalculateLastfall(lastfall);
            }
            foreach (DataModel.LastfallKombination lfk in dm.Input.LastfallKombinationen)
            {
                CalculateLFK(lfk);
            }
            // Unit fixing and min/max computation run once, after every load case and combination
            // result has been added to the output.
            dm.Output.FixUnits();
            dm.Output.CalculateMinMax();
            return true;
        }

        /// <summary>
        /// If the base folder does not exist there is nothing to delete. A file that cannot be
        /// deleted is logged and skipped, and the remaining files are still processed.
        /// </summary>
        private static void CleanupAppDataFolder()
        {
            string polluxBasePath = PolluxFileHelper.PolluxBasePath;
            if(!Directory.Exists(polluxBasePath))
                return;
            
            string[] files = Directory.GetFiles(polluxBasePath, "*.txt");
            foreach (string file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception exc)
                {
                    logger.Error(exc, "Error while trying to delete temporary OOFEM file");
                }
            }
        }

        private void CalculateLastfall(DataModel.Lastfall lastfall)
        {
            ProgressDialog.Current.Report("Berechnung von Lastfall " + lastfall.Name);
            // Loads are reset first so this case starts from cleared loads instead of those left
            // by the previous case.
            ResetLoads();

            FEStratifier stratifier = new FEStratifier();

            // Bearings, springs and beams are applied before the case's loads, each time on a
            // fresh stratifier.
            stratifier.StratifyBearings();
            stratifier.ApplySprings();
            stratifier.ApplyBeams();
            stratifier.StratifyLoads(lastfall);

            string input = FEInputCreator.CreateInput();

            RunOofem(lastfall, input);
        }

        private void RunOofem(DataModel.Lastfall lastfall, string input) 
        {
            //call OOFEM
            OOFEMResult oofemResult = FEConnector.LaunchFEProgram(input, lastfall);

            //create specialized result from common oofemresult
            LastfallResult lastfallResult = new LastfallResult(lastfall);
            // The parsed OOFEM result is attached and converted by OOFEMToFEElement before the
            // result is registered in the shared output.
            lastfallResult.OOFEMResult = oofemResult;
            lastfallResult.OOFEMToFEElement();
            DataManager.Instance.Output.LastfallErgebnisse.Add(lastfall, lastfallResult);

            //analyze the results of the OOFEM calculation
            FEAnalyzer analyzer = new FEAnalyzer();
            // The result is registered in the output before Analyze is called, and Analyze
            // receives only the load case.
            analyzer.Analyze(lastfall);
        }

        private void CalculateLFK(DataModel.LastfallKombination lfk)
        {
            ProgressDialog.Current.Report("Berechnung von Lastfallkombination " + lfk.Name);
            // Preparation matches a load case: loads are reset, then bearings, springs, beams and
            // the combination's loads are applied.
            ResetLoads();

            FEStratifier stratifier = new FEStratifier();

            stratifier.StratifyBearings();
            stratifier.ApplySprings();
            stratifier.ApplyBeams();
            stratifier.StratifyLoads(lfk);

            string input = FEInputCreator.CreateInput();

            OOFEMResult oofemResult = FEConnector.LaunchFEProgram(input, lfk);

            LFKResult lfkResult = new LFKResult(lfk);
            // Unlike a load case, the result is registered before the OOFEM result is assigned to
            // it, and OOFEMToFEElement is not called.
            DataManager.Instance.Output.LFKErgebnisse.Add(lfk, lfkResult);

            lfkResult.OOFEMResult = oofemResult;

            FEAnalyzer analyzer = new FEAnalyzer();
            analyzer.Analyze(lfk);
        }

        private void ResetLoads()
        {
            DataInput input = DataManager.Instance.Input;
            foreach (DataModel.NodeModel node in input.UserNodes)
            {
                node.PunktLast.Reset();
            }
            foreach (DataModel.EdgeModel edge in input.UserEdges)
            {
                edge.LinienLast.Reset();
            }
            foreach (DataModel.SurfaceModel surface in input.UserSurfaces)
            {
                surface.SurfaceLoad.Reset();
            }
            // Load values on triangles and mesh vertices are zeroed as well; this part is skipped
            // when no triangulation result or triangle set exists yet.
            if (DataManager.Instance.Output.TriangleResult != null && DataManager.Instance.Output.TriangleResult.CurrentTriangles != null)
            {
                foreach (TriangleElement te in DataManager.Instance.Output.TriangleResult.CurrentTriangles.Values)
                {
                    te.LastDw = 0.0;
                }
                foreach (TriangleNet.Geometry.Vertex vertex in DataManager.Instance.Output.TriangleResult.CurrentMesh.Vertices)
                {
                    vertex.LastDw = 0.0;
                    vertex.LastRu = 0.0;
                    vertex.LastRv = 0.0;
                }
            }
        }
    }
}
