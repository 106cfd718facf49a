/*
 * Detects and converts user preset XML files that still carry the old multi-exposure setting.
 * HasObsoleteUserPresets checks each file in the presets' user folder and stops at the first hit.
 * UpdateObsoleteUserPresets loads each file both as raw XML, to read the old setting, and as
 * TaskSettings, then saves it back.
 */
using TELSALIA.Logic.OS;
using Scan.ExtensionMethods;
using Scan.Settings;
using Scan.State;
using System.IO;
using System.Windows;
using System.Xml.Linq;

namespace Scan.Helpers
{
    public static class ObsoletePresetsHandler
    {
        public static bool HasObsoleteUserPresets(Presets presets)
        {
            string[] userFiles = Directory.GetFiles(presets.UserPath, "*.xml");
            foreach (string file in userFiles)
            {
                var doc = XDocument.Load(file);
                if (doc.GetObsoleteMultiExposureSetting() == true)
                {
                    return true;
                }
            }

            return false;
        }

        public static void UpdateObsoleteUserPresets(Presets presets)
        {
            string[] userFiles = Directory.GetFiles(presets.UserPath, "*.xml");
            foreach (string file in userFiles)
            {
                var doc = XDocument.Load(file);
                var settings = TaskSettings.Deserialize(file);
                UpdateMultiExposureSettings(doc, settings);
                // Every file is saved again, changed or not, under its name without the .xml
                // extension.
                settings.Serialize(Path.GetFileNameWithoutExtension(file));
            }
        }

        private static void UpdateMultiExposureSettings(XDocument doc, TaskSettings settings)
        {
            if (doc.GetObsoleteMultiExposureSetting() == true)
            {
                // An obsolete multi-exposure preset becomes a 16-bit scan with 16 exposures per
                // line.
                settings.Scan.ScanAs16Bit = true;
                settings.Scan.ExposuresPerLine = 16;
            }
        }
    }
}
