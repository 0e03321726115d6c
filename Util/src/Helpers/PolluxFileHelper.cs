using System;
using System.IO;

namespace Util.Helpers {
	/// <summary>
	/// File locations in the user's application-data folder.
	/// </summary>
	public static class PolluxFileHelper {
		/// <summary>The folder %AppData%\Pollux (solver files, backup, log); created when missing.</summary>
		public static string PolluxBasePath {
			get {
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Pollux");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>Extension of the project files, with the dot.</summary>
		public static string PolluxFileExtension { get; } = ".pxs";

		/// <summary>The project saved before each calculation and restored after a crash.</summary>
		public static string PolluxBackupFileName => Path.Combine(PolluxBasePath, "Backup" + PolluxFileExtension);

		/// <summary>The log file (not *.txt: the solver clean-up deletes those in PolluxBasePath).</summary>
		public static string PolluxLogfilePath => Path.Combine(PolluxBasePath, "Pollux.log");
	}
}
