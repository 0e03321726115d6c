using System.Reflection;

namespace Pollux.Util
{
    /// <summary>
    /// Versionsangaben des Programms
    /// </summary>
    public static class AssemblyHelper
    {
        /// <summary>
        /// All four parts of the program's assembly version, e.g. "2.5.0.0".
        /// </summary>
        public static string GetFullVersionNumber()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
