using System;
using System.Reflection;
using Microsoft.Win32;

namespace Util.Helpers {
	/// <summary>
	/// Association of the project files with the program (current user). Outside Windows there is none to make.
	/// </summary>
	public static class RegistryHelper {
		private const string ProgId = "Pollux.Projektdatei";
		private const string ClassesKey = @"Software\Classes\";

		private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

		private static string OpenCommand => $"\"{Assembly.GetEntryAssembly().Location}\" \"%1\"";

		/// <summary>
		/// True if files with the extension open with this program (always true outside Windows).
		/// </summary>
		public static bool IsFileTypeAssociated(string extension) {
			if (!IsWindows)
				return true;
			using (RegistryKey extensionKey = Registry.CurrentUser.OpenSubKey(ClassesKey + extension))
			using (RegistryKey commandKey = Registry.CurrentUser.OpenSubKey(ClassesKey + ProgId + @"\shell\open\command")) {
				return extensionKey?.GetValue(null) as string == ProgId && commandKey?.GetValue(null) as string == OpenCommand;
			}
		}

		/// <summary>
		/// Lets project files open with this program.
		/// </summary>
		public static void EnsureAssociationsSet() {
			if (!IsWindows)
				return;
			using (RegistryKey extensionKey = Registry.CurrentUser.CreateSubKey(ClassesKey + PolluxFileHelper.PolluxFileExtension))
				extensionKey.SetValue(null, ProgId);
			using (RegistryKey commandKey = Registry.CurrentUser.CreateSubKey(ClassesKey + ProgId + @"\shell\open\command"))
				commandKey.SetValue(null, OpenCommand);
		}
	}
}
