// Stand-in for Squirrel.Windows (UpdateManager, its shortcut and update calls, SquirrelAwareApp): no update server can be had, so nothing is found or changed.
using System;
using System.Threading.Tasks;

namespace Squirrel
{
    /// <summary>
    /// Update manager for a release location (URL or path); it holds nothing to release.
    /// </summary>
    public class UpdateManager : IDisposable
    {
        public UpdateManager(string urlOrPath)
        {
        }

        public void Dispose()
        {
        }
    }

    public static class UpdateManagerExtensions
    {
        /// <summary>
        /// Shortcuts are made by the installer, which this build has not; nothing is created.
        /// </summary>
        public static void CreateShortcutForThisExe(this UpdateManager manager)
        {
        }

        /// <summary>
        /// No shortcut was created, so none is removed.
        /// </summary>
        public static void RemoveShortcutForThisExe(this UpdateManager manager)
        {
        }

        /// <summary>
        /// The release server cannot be reached from this build: no update is found and the
        /// installed program stays as it is.
        /// </summary>
        public static Task UpdateApp(this UpdateManager manager)
        {
            return Task.FromResult(0);
        }
    }

    public static class SquirrelAwareApp
    {
        /// <summary>
        /// The callbacks answer installer events (install, update, obsolete, uninstall, first run
        /// after install). This build is never started by an installer, so none of them runs.
        /// </summary>
        public static void HandleEvents(Action<Version> onInitialInstall, Action<Version> onAppUpdate,
            Action<Version> onAppObsoleted, Action<Version> onAppUninstall, Action onFirstRun)
        {
        }
    }
}
