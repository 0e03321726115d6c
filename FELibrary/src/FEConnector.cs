/*
 * Writes a solver input text to a file, runs the external OOFEM program on it and turns the
 * program's text output into an OOFEMResult for a load case or a load case combination.
 * LaunchFEProgram builds a file-safe name from the object's Name, puts the output path in place of
 * the %OUTPUTFILE% placeholder, writes the input file and passes both paths to ExecuteFEProgram.
 * That method starts the solver with both streams redirected and collects them into two static
 * buffers through the event handlers. It waits for the solver to exit and returns the output
 * file's text, or an empty string after showing an error box. The raw text is stored on the load
 * object, then parsed, and the deformation is computed on the parsed result.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using CentralDataManager;

namespace FELibrary
{
    class FEConnector
    {
        public static OOFEMResult LaunchFEProgram(String inputText, object lastfallOrLfk)
        {
            // Any other type yields an empty OOFEMResult, and no file is written or solver
            // started.
            if (!(lastfallOrLfk is DataModel.Lastfall) && !(lastfallOrLfk is DataModel.LastfallKombination))
            {
                logger.Error("Wrong parmeter type in method LaunchFEProgram. lastfallOrLfk is of type " + lastfallOrLfk.GetType().Name);
                return new OOFEMResult();
            }

            string name;
            if(lastfallOrLfk is DataModel.Lastfall)
            {
                name = (lastfallOrLfk as DataModel.Lastfall).Name;
            }
            else
            {
                name = (lastfallOrLfk as DataModel.LastfallKombination).Name;
            }

            // The name becomes part of both file names, so every character that Path rejects in a
            // file name is replaced by '-' first.
            foreach (var invalidChar in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(invalidChar, '-');
            }

            name = name.Replace(' ', '_');
            // Umlauts and ß are spelled out before the ASCII step below, which would otherwise
            // reduce each of them to '-'; for example "Größe 1" ends up as "Groesse_1".
            name = name.Replace("ä", "ae");
            name = name.Replace("ö", "oe");
            name = name.Replace("ü", "ue");
            name = name.Replace("ß", "ss");
            // Converts the name to ASCII with an encoder fallback that writes '-' for each
            // character it cannot map, so any remaining non-ASCII character, such as 'é', becomes
            // '-'.
            name = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.GetEncoding(System.Text.Encoding.ASCII.EncodingName, new System.Text.EncoderReplacementFallback("-"), new System.Text.DecoderExceptionFallback()), System.Text.Encoding.UTF8.GetBytes(name)));

            String folder = Util.Helpers.PolluxFileHelper.PolluxBasePath;
            String inputfile = string.Format("oofeminput_{0}.txt", name);
            String outputfile = string.Format("oofemoutput_{0}.txt", name);

            var inputPath = Path.Combine(folder, inputfile);
            var outputPath = Path.Combine(folder, outputfile);

            // CreateInput begins its text with this placeholder, so this replacement tells the
            // solver where to write its results.
            inputText = inputText.Replace("%OUTPUTFILE%", outputPath);
            logger.Info("Creating OOFEM input file: " + inputPath);
            File.WriteAllText(inputPath, inputText);

            // Only an existing input file leads to a solver run; otherwise an empty result is
            // returned.
            if (File.Exists(inputPath))
            {
                logger.Info("Starting OOFEM. Input: " + inputPath + " Output: " + outputPath);
                // On failure this is an empty string, which is still stored on the load object and
                // parsed below.
                String fileContent = ExecuteFEProgram(inputPath, outputPath); //Das Ergebnis als Textdatei zurückbekommen

                if (lastfallOrLfk is DataModel.Lastfall)
                {
                    (lastfallOrLfk as DataModel.Lastfall).RawResultData = fileContent;
                }
                else
                {
                    (lastfallOrLfk as DataModel.LastfallKombination).RawResultData = fileContent;
                }

                FEParser parser = new FEParser();
                logger.Info("Parsing OOFEM result");
                OOFEMResult ooResult = parser.Parse(fileContent);
                logger.Info("Calculating Verformung");
                // Deformation is computed only on this path; the empty results returned on the
                // error paths skip it.
                ooResult.CalculateVerformung();
                logger.Info("OOFEM finished, returning result");
                return ooResult;
            }
            else
            {
                logger.Error("Input file does not exist. Returning empty result");
                return new OOFEMResult();
            }
        }

        /// <summary>
        /// Shared between the two event handlers and ExecuteFEProgram, and cleared before each
        /// start, so they hold only the latest run's output.
        /// </summary>
        private static string oofemStandardOutput = "";
        private static string oofemErrorOutput = "";
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private static string ExecuteFEProgram(String inputFile, string outputFileName) 
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = "oofem_2.4\\oofem.exe";
            // The input path is quoted so that a folder name with spaces stays a single argument.
            info.Arguments = $"-f \"{inputFile}\"";
            info.CreateNoWindow = true;
            // Stream redirection requires UseShellExecute to be false.
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            info.RedirectStandardOutput = true;

            using Process oofemProcess = new Process();
            oofemProcess.EnableRaisingEvents = true;
            oofemProcess.StartInfo = info;
            oofemProcess.OutputDataReceived += OofemProcess_OutputDataReceived;
            oofemProcess.ErrorDataReceived += OofemProcess_ErrorDataReceived;
            // Reset before Start so that text from an earlier run is not logged with this one.
            oofemStandardOutput = "";
            oofemErrorOutput = "";
            oofemProcess.Start();
            // Both streams are read asynchronously, so a full pipe cannot block the solver.
            oofemProcess.BeginOutputReadLine();
            oofemProcess.BeginErrorReadLine();
            try
            {
                // The parameterless WaitForExit also waits for the asynchronous stream handlers to
                // finish, so both buffers are complete afterwards; an exception here is only
                // logged, and the exit code is still read below.
                oofemProcess.WaitForExit();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while executing OOFEM");
            }

            // Only exit code 0 leads to reading the result file.
            if (oofemProcess.ExitCode == 0) // No error
            {
                logger.Info("OOFEM finished with exit code 0");
                logger.Info("OOFEM Output:\n" + oofemStandardOutput);

                // Path.Combine returns the second argument unchanged when it is rooted, so an
                // absolute output path is used as is, and a relative one is resolved against the
                // executing assembly's folder.
                string resultPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), outputFileName);
                if (File.Exists(resultPath))
                {
                    logger.Info("Reading OOFEM result file");
                    return File.ReadAllText(resultPath);
                }
                else
                {
                    // A zero exit code with no output file is shown to the user in a dialog and
                    // logged.
                    MessageBox.Show("Leider ist bei der Berechnung ein Fehler aufgetreten, da das Rechenergebnis nicht abgerufen werden konnte. Bitte kontaktieren Sie den Softwarehersteller", "Fehler bei der Berechnung", MessageBoxButton.OK, MessageBoxImage.Hand);
                    logger.Info("Could not find OOFEM output file");
                }
            }
            else
            {
                logger.Error($"OOFEM finished with exit code {oofemProcess.ExitCode}.\nError output: {oofemErrorOutput}");
                MessageBox.Show("Leider ist bei der Berechnung ein Fehler aufgetreten", "Fehler");
            }
            // Every failure path ends here with an empty string.
            return String.Empty;
        }

        private static void OofemProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Each line arrives without its line break, so one is added here; the last event of a
            // stream carries null Data, which adds only a line break.
            oofemErrorOutput += e.Data + "\n";
        }

        private static void OofemProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            oofemStandardOutput += e.Data + "\n";
        }
    }
}
