using GS.GUI.Viewer.OverlayPanelConfigurations;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.Helpers;
using System.IO;
using System.Xml.Serialization;

namespace Scan.Settings
{
    /// <summary>
    /// Printer choice and print options. Everything except CLCBalance is written to the printer
    /// settings file. CLCBalance is kept in its own file, whose path CLCHelper picks for these
    /// settings.
    /// </summary>
    public class PrinterSettings
    {
        private int copies;

        public string Name { get; set; } = "";
        public MediaSelectionMethod MediaSelection { get; set; }
        public string PaperSource { get; set; } = "";
        public string MediaType { get; set; } = "";
        public int Copies
        {
            // Clamped on read and on write, so copies loaded from the file are also kept in range.
            get => SettingsHelper.ClampCopies(copies);
            set => copies = SettingsHelper.ClampCopies(value);
        }
        public string Quality { get; set; } = "";
        public bool CompensateForMargins { get; set; }
        public bool CLC { get; set; } = false;
        [XmlIgnore]
        public CLCBalanceSettings CLCBalance { get; set; } = CLCBalanceSettings.Default;

        /// <summary>
        /// CompensateForMargins is not set here and stays false.
        /// </summary>
        public static PrinterSettings Default => new() 
        { 
            Name = "",
            MediaSelection = MediaSelectionMethod.Media,
            PaperSource = "",
            MediaType = "",
            Copies = SettingsHelper.CopiesDefault,
            Quality = "",
            CLC = false,
            CLCBalance = CLCBalanceSettings.Default
        };

        /// <summary>
        /// CLCBalance is assigned as is, not cloned.
        /// </summary>
        public PrinterSettings Clone() => new()
        {
            Name = Name,
            MediaSelection = MediaSelection,
            PaperSource = PaperSource,
            MediaType = MediaType,
            Copies = Copies,
            Quality = Quality,
            CompensateForMargins = CompensateForMargins,
            CLC = CLC,
            CLCBalance = CLCBalance
        };

        public void Serialize() => SerializationHelper.Serialize(this, PathHelper.PrinterSettingsFile());

        /// <summary>
        /// Tries to deserialize printer settings from the printer settings file. If it fails, default printer settings will be returned.
        /// The CLCBalance property is not read from this file.
        /// </summary>
        public static PrinterSettings Deserialize()
        {
            string path = PathHelper.PrinterSettingsFile();

            if (!File.Exists(path))
            {
                return Default;
            }

            return SerializationHelper.Deserialize<PrinterSettings>(path) ?? Default;
        }

        /// <summary>
        /// Writes only the CLC balance and leaves the printer settings file untouched.
        /// </summary>
        public void SerializeCLCSettings()
        {
            CLCBalance.Serialize(CLCHelper.GetXmlFilePath(this));
        }

        /// <summary>
        /// Imports data from the currently selected CLC balance xml file. If no such file is selected, CLCBalance will be set to default.
        /// </summary>
        public void DeserializeCLCSettings()
        {
            if (CLCHelper.HasCalibration(this))
            {
                CLCBalance = CLCBalanceSettings.Deserialize(CLCHelper.GetXmlFilePath(this))!;
            }
            else
            {
                CLCBalance = CLCBalanceSettings.Default;
            }
        }
    }
}
