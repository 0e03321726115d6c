// Stand-in for the licence check (PxLicense): its server side cannot be had here, so it always refuses.
using Util;

namespace PxLicense
{
    public enum LicenseState { Valid, NoLicense }

    /// <summary>
    /// No licence can be installed or validated in this build: there is no key, setting or date
    /// that passes. The program therefore reports an invalid licence at start and exits.
    /// </summary>
    public class LicenseHandler
    {
        /// <summary>
        /// Without a licence the type is neither Full (update check) nor Subscription (re-check).
        /// </summary>
        public static PolluxLicenseType LicenseType
        {
            get { return PolluxLicenseType.Unlicensed; }
        }

        public LicenseState CheckLicense()
        {
            return LicenseState.NoLicense;
        }

        /// <summary>
        /// Called only for a state other than Valid, which here is always NoLicense.
        /// </summary>
        public string GetErrorMessageForLicenseState(LicenseState state)
        {
            return "Es wurde keine gültige Lizenz gefunden. Das Programm wird beendet.";
        }
    }
}
