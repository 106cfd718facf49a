/*
 * Groups all settings sections of the program in one object and tracks whether the current history
 * settings differ from the copy taken at the last export. Callers change Current, call
 * UpdateExported after an export to take a fresh copy, and call HasUnexportedSettings to compare
 * the two.
 */
using Scan.DataTypes.Common;
using Scan.Helpers;
using Scan.PropertyInterface;
using Scan.PropertyInterface.ResultTypes;
using Scan.State;
using System;
using static CtxLog.Log;
using static Scan.PropertyInterface.PropertyBase;
using static Scan.PropertyInterface.ResultTypes.PrinterPropertyUtility;
using AvailableModeCompositeKey = System.Tuple<Scan.PropertyInterface.ResultTypes.Mode, string, string>;
using Level = CtxLog.Log.Level;

namespace Scan.Settings
{
    public class AllSettings
    {
        public SystemSettings System { get; set; } = new SystemSettings();
        public SmtpSettings SMTP { get; set; } = new SmtpSettings();
        public PrinterSettings Printer { get; set; } = new PrinterSettings();
        public TemporarySettings Temporary { get; set; } = new TemporarySettings();
        public RdSettings RD { get; set; } = new RdSettings();
        public HistorySettings Preset { get; set; } = new HistorySettings();
        public HistorySettings Current { get; set; } = new HistorySettings();

        /// <summary>
        /// Within this class it is set only by UpdateExported and by Default, and it is the
        /// reference state that HasUnexportedSettings compares Current against.
        /// </summary>
        public HistorySettings ExportedCurrent { get; private set; } = new HistorySettings();

        public void UpdateExported() => ExportedCurrent = Current.Clone();

        /// <summary>
        /// True when the post-scan parts of Current and ExportedCurrent differ; the two flags are
        /// passed through, so the result can depend on 16-bit input and can leave the output file
        /// out.
        /// </summary>
        public bool HasUnexportedSettings(bool has16BitInput, bool ignoreOutputFile = false)
        {
            return !Current.PostScanSettingsEquals(ExportedCurrent, has16BitInput, ignoreOutputFile);
        }

        /// <summary>
        /// SMTP and RD are not listed here and keep the new instances from their property
        /// initializers.
        /// </summary>
        public static AllSettings Default
        {
            get
            {
                return new AllSettings
                {
                    System = SystemSettings.Default,
                    Printer = PrinterSettings.Default,
                    Temporary = TemporarySettings.Default,
                    Preset = HistorySettings.Default,
                    Current = HistorySettings.Default,
                    ExportedCurrent = HistorySettings.Default
                };
            }
        }
    }
}
