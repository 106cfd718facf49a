/*
 * Runtime state holding the color palette, opened and current file information, e-mail settings
 * and the current scan's metadata. Clone copies the palette into a new list and clones the file
 * and e-mail objects, while CurrentScanMetaData is assigned without a Clone call.
 */
using Scan.DataTypes;
using Scan.Helpers;
using System.Collections.Generic;
using System.Linq;
using Color = System.Drawing.Color;

namespace Scan.Settings
{
    public class TemporarySettings
    {
        public List<Color> Palette { get; set; } = SettingsHelper.PaletteDefault;
        public FileInformation OpenedFile { get; set; } = new FileInformation();
        public FileInformation CurrentFile { get; set; } = new FileInformation();
        public EmailSettings Email { get; set; } = new EmailSettings();
        public TELSALIA.Logic.TaskWrapper.File.tMetadata CurrentScanMetaData { get; set; } = TELSALIA.Logic.TaskWrapper.File.tMetadata.Default;

        /// <summary>
        /// OpenedFile is not set here, so it comes from the property initializer as a new
        /// FileInformation.
        /// </summary>
        public static TemporarySettings Default => new()
        {
            Palette = SettingsHelper.PaletteDefault,
            CurrentFile = new FileInformation(),
            Email = new EmailSettings(),
            CurrentScanMetaData = TELSALIA.Logic.TaskWrapper.File.tMetadata.Default
        };

        public TemporarySettings Clone() => new()
        {
            Palette = Palette.ToList(),
            OpenedFile = OpenedFile.Clone(),
            CurrentFile = CurrentFile.Clone(),
            Email = Email.Clone(),
            CurrentScanMetaData = CurrentScanMetaData
        };
    }
}
