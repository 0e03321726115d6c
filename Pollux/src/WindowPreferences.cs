using System.Configuration;
using System.Windows;

namespace Pollux
{
    /// <summary>
    /// Position und Größe des Hauptfensters, stored in the user's settings. The values are loaded
    /// on first access; Save() stores them.
    /// </summary>
    internal sealed class WindowPreferences : ApplicationSettingsBase
    {
        /// <summary>
        /// Nothing has been stored before the first Save, and the sizes are then 0.
        /// </summary>
        public bool IsValid
        {
            get { return WindowHeight > 0d && WindowWidth > 0d; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double WindowHeight
        {
            get { return (double)this["WindowHeight"]; }
            set { this["WindowHeight"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double WindowWidth
        {
            get { return (double)this["WindowWidth"]; }
            set { this["WindowWidth"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double WindowTop
        {
            get { return (double)this["WindowTop"]; }
            set { this["WindowTop"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double WindowLeft
        {
            get { return (double)this["WindowLeft"]; }
            set { this["WindowLeft"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("Normal")]
        public WindowState WindowState
        {
            get { return (WindowState)this["WindowState"]; }
            set { this["WindowState"] = value; }
        }
    }
}
