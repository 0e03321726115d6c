/*
 * Declares the program's per-user settings on top of ApplicationSettingsBase. Each property reads
 * and writes the base indexer under a key equal to its own name and casts the stored object to the
 * declared type. Until a user value is stored, the DefaultSettingValue string is converted to that
 * type, e.g. "0.8" becomes 0.8 for TriangleMeshSize. All code is meant to share the single Default
 * instance, so values set in one place are seen everywhere and are what Save() writes.
 */
using System.Configuration;

namespace Pollux.Properties
{
    /// <summary>
    /// Benutzereinstellungen, stored per user. Setting a value raises PropertyChanged;
    /// Save() writes the values.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the new instance so that access from several threads is serialized;
        /// callers should use this wrapper rather than creating their own Settings, or they would
        /// hold a separate set of values.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// False after a crash: the next start offers to restore the backup.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool DidExitWithoutError
        {
            // The indexer key must equal the property name, because ApplicationSettingsBase
            // registers each setting under its property name; a mismatched key finds no setting.
            get { return (bool)this["DidExitWithoutError"]; }
            set { this["DidExitWithoutError"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool IsNodeLabelVisible
        {
            get { return (bool)this["IsNodeLabelVisible"]; }
            set { this["IsNodeLabelVisible"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool IsEdgeLabelVisible
        {
            get { return (bool)this["IsEdgeLabelVisible"]; }
            set { this["IsEdgeLabelVisible"] = value; }
        }

        /// <summary>
        /// The default is the enum member name, converted by name when the setting is first read,
        /// so renaming that member in BearingVisualizationType breaks the default.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Symbol")]
        public global::Util.BearingVisualizationType BearingIconVisualization
        {
            get { return (global::Util.BearingVisualizationType)this["BearingIconVisualization"]; }
            set { this["BearingIconVisualization"] = value; }
        }

        /// <summary>
        /// As with the bearing setting, "Icon" must stay a member name of LoadVisualizationType.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Icon")]
        public global::Util.LoadVisualizationType LoadIconVisualization
        {
            get { return (global::Util.LoadVisualizationType)this["LoadIconVisualization"]; }
            set { this["LoadIconVisualization"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoSaveBeforeCalculation
        {
            get { return (bool)this["AutoSaveBeforeCalculation"]; }
            set { this["AutoSaveBeforeCalculation"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowSaveReminderBeforeCalculation
        {
            get { return (bool)this["ShowSaveReminderBeforeCalculation"]; }
            set { this["ShowSaveReminderBeforeCalculation"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoCleanupBeforeCalculation
        {
            get { return (bool)this["AutoCleanupBeforeCalculation"]; }
            set { this["AutoCleanupBeforeCalculation"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowCleanupReminderBeforeCalculation
        {
            get { return (bool)this["ShowCleanupReminderBeforeCalculation"]; }
            set { this["ShowCleanupReminderBeforeCalculation"] = value; }
        }

        /// <summary>
        /// Maximale Kantenlänge des Dreiecksnetzes in m
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0.8")]
        public double TriangleMeshSize
        {
            // The cast needs the stored object to be a double; the default string "0.8" is
            // converted to the property type before this getter sees it.
            get { return (double)this["TriangleMeshSize"]; }
            set { this["TriangleMeshSize"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool IsBackgroundGridVisible
        {
            get { return (bool)this["IsBackgroundGridVisible"]; }
            set { this["IsBackgroundGridVisible"] = value; }
        }

        /// <summary>
        /// Rasterweite des Hintergrundgitters in m
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1")]
        public double BackgroundGridSize
        {
            get { return (double)this["BackgroundGridSize"]; }
            set { this["BackgroundGridSize"] = value; }
        }

        /// <summary>
        /// Maximale Segmentlänge beim Teilen der Linien in m
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0.5")]
        public double LinesplitMaxSegmentLength
        {
            get { return (double)this["LinesplitMaxSegmentLength"]; }
            set { this["LinesplitMaxSegmentLength"] = value; }
        }

        /// <summary>
        /// Rasterweite der Vektortexte in der Ergebnisansicht in m
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1")]
        public double VectortextGridSize
        {
            get { return (double)this["VectortextGridSize"]; }
            set { this["VectortextGridSize"] = value; }
        }

        /// <summary>
        /// "EUROCODE" is matched against the member names of NormType, so the spelling and case
        /// here have to match that enum.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("EUROCODE")]
        public global::Util.NormType DefaultNormType
        {
            get { return (global::Util.NormType)this["DefaultNormType"]; }
            set { this["DefaultNormType"] = value; }
        }
    }
}
