/*
 * Machine-wide application preferences: installation GUID, AllowPip choice and last Pip system
 * upload time, units, the ShowIso, ShowAnsi and ShowArch flags, startup dialogs, accepted display
 * settings and neutral table position. Deserialize loads them from the system settings file or
 * falls back to Default, then writes them back and logs them.
 */
using GalretiaLog;
using Scan;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.Helpers;
using System;
using System.IO;

namespace Scan.Settings
{
    public class SystemSettings
    {
        /// <summary>
        /// Each new instance, including each Default, gets a fresh GUID; only a value read from the
        /// file keeps an earlier one.
        /// </summary>
        public string GUID { get; set; } = Guid.NewGuid().ToString();
        public AllowPipType AllowPip { get; set; }
        public DateTime PipLastSystemUpload { get; set; } = DateTime.MinValue;
        public UnitType Units { get; set; } = UnitType.inch;
        public bool ShowIso { get; set; }
        public bool ShowAnsi { get; set; }
        public bool ShowArch { get; set; }
        public StartupDialogType StartupDialogs { get; set; } = StartupDialogType.All;
	    public DisplaySettings AcceptedDisplaySettings { get; set; } = DisplaySettings.Recommended;
        public NeutralTablePosition NeutralTablePosition { get; set; }

        public static SystemSettings Default => new()
        {
            GUID = Guid.NewGuid().ToString(),
            AllowPip = AllowPipType.Later,
            PipLastSystemUpload = DateTime.MinValue,
            Units = UnitType.inch,
            ShowIso = false,
            ShowAnsi = false,
            ShowArch = false,
            StartupDialogs = StartupDialogType.All,
            AcceptedDisplaySettings = DisplaySettings.Recommended,
            NeutralTablePosition = NeutralTablePosition.Left
        };

        public SystemSettings Clone() => new()
        {
            GUID = GUID,
            AllowPip = AllowPip,
            PipLastSystemUpload = PipLastSystemUpload,
            Units = Units,
            ShowIso = ShowIso,
            ShowAnsi = ShowAnsi,
            ShowArch = ShowArch,
            StartupDialogs = StartupDialogs,
            AcceptedDisplaySettings = AcceptedDisplaySettings,
            NeutralTablePosition = NeutralTablePosition
        };

        public void Serialize() => SerializationHelper.Serialize(this, PathHelper.SystemSettingsFile());

        public static SystemSettings Deserialize()
        {
            SystemSettings settings;

            string path = PathHelper.SystemSettingsFile();

            if (!File.Exists(path))
            {
                settings = Default;
            }
            else
            {
                settings = SerializationHelper.Deserialize<SystemSettings>(path) ?? Default;
            }

            // Writing back right after loading persists the GUID generated for a first-run
            // Default, so later runs read the same one; it also rewrites an existing file in the
            // serializer's current form.
            settings.Serialize();

            // Logs the settings as serialized text at Debug level.
            Log.WriteLine(Log.Level.Debug, SerializationHelper.Serialize(settings));
            return settings;
        }
    }
}
