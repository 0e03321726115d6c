/*
 * Runs the automatic update check, only for full licences, and holds the first-run setup and a
 * check for the C++ runtime. DoUpdate checks the licence type and the internet connection, warns
 * the user when offline, and then starts CheckForUpdates without awaiting it, so DoUpdate returns
 * while the update runs in the background. CheckVsRedistributable looks for either of two
 * installer registry keys; if both are missing, it offers a download and ends the process.
 * OwnerWindow, when set, owns the message boxes shown here.
 */
using System;
using System.Windows;
using NLog;
using PxLicense;
using Squirrel;
using Util;
using Util.Helpers;
using LicenseType = Util.PolluxLicenseType;

namespace Pollux
{
    /// <summary>
    /// Class SquirrelUpdater handling the application's auto update
    /// </summary>
    internal class SquirrelUpdater
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public static MainWindow OwnerWindow;

        public static bool IsUpdating = false;

        /// <summary>
        /// Any licence other than Full returns without a message. Because CheckForUpdates is async
        /// void, its errors are caught and logged inside it and never reach this caller.
        /// </summary>
        public void DoUpdate()
        {
            //Only checking for updates in the full version
            if (LicenseHandler.LicenseType != global::Util.PolluxLicenseType.Full)
                return;

            //Cancelling the update process if there is no internet connection
            if (!NetHelper.CheckForInternetConnection())
            {
                MessageBox.Show(OwnerWindow, "Es konnte keine Verbindung zum Internet hergestellt werden. Bitte überprüfen Sie ihre Netzwerk- und Firewalleinstellungen. Ohne Internetverbindung können keine automatischen Updates durchgeführt werden.",
                        "Keine Internetverbindung", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            //Check for new updates
            CheckForUpdates();
        }

        /// <summary>
        /// Checks for updates and applies them
        /// </summary>
        private async void CheckForUpdates()
        {
            logger.Info("Checking for updates1");
            // The manager is disposed once UpdateApp completes, since the using block encloses the
            // awaited call. A failed check or download is logged; the program runs on.
            try
            {
                using (var mgr = new UpdateManager(NetHelper.PolluxUpdateUrl))
                {
                    await mgr.UpdateApp();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Update failed");
            }
            GC.WaitForFullGCComplete();
        }

        /// <summary>
        /// Performs steps after the app has been updated
        /// </summary>
        private void OnUpdate()
        {
            logger.Info("OnUpdate 1");
        }

        /// <summary>
        /// Sets up associations
        /// </summary>
        private void FirstRun()
        {
            logger.Info("FirstRun");
            RegistryHelper.EnsureAssociationsSet();

            CheckVsRedistributable();
        }

        /// <summary>
        /// Starts true and becomes false only when both registry lookups return null. If reading
        /// the registry throws, it stays true and no warning is shown.
        /// </summary>
        public static bool IsVisualCRedistributableInstalled = true;

        private void CheckVsRedistributable()
        {
            logger.Info("Checking if Visual C++ redistributable is installed...");
            try
            {
                // Either key counts as installed; the runtime is treated as missing only when
                // neither subkey can be opened.
                if ((Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                        @"SOFTWARE\Classes\Installer\Dependencies\,,x86,14.0,bundle") == null) &&
                    (Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                         @"SOFTWARE\Classes\Installer\Dependencies\{d992c12e-cab2-426f-bde3-fb8c53950b0d}") == null))
                {
                    IsVisualCRedistributableInstalled = false;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Error while checking for C++ Redistributable");
            }

            if (IsVisualCRedistributableInstalled)
            {
                logger.Info("Visual C++ redistributable found");
                return; //Is installed
            }

            logger.Info("Visual C++ redistributable keys not found in registry");

            NotifyMissingCRedistributable();
        }

        private void NotifyMissingCRedistributable()
        {
            if (MessageBox.Show(OwnerWindow, "Zum Ausführen von Pollux ist das Microsoft Visual C++ Redistributable for Visual Studio 2017 (32-bit) erforderlich. Dieses konnte auf Ihrem PC nicht gefunden werden.\n\nDie fehlende Komponente kann jetzt heruntergeladen werden. Hierfür fallen keine weitern Kosten an. Bitte installieren Sie die Komponente, bevor Sie Pollux neu starten.\n\nMöchten Sie die Komponente jetzt herunterladen?",
                    "Fehlende Komponente", MessageBoxButton.YesNo, MessageBoxImage.Warning) ==
                MessageBoxResult.Yes)
            {
                System.Diagnostics.Process.Start("https://aka.ms/vs/15/release/VC_redist.x86.exe");
            }

            // The shared App flag is set before exiting, so code that reads it treats this exit as
            // deliberate. The process exits with code 0 whether or not the user chose to download.
            App.IsShutdownIntentional = true;
            Environment.Exit(0);
        }
    }
}
