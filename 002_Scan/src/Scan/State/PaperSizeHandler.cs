/*
 * Supplies the paper sizes offered to the user, drawn from three predefined series and one
 * user-editable custom series. Each series is read from its XML file on first use through a Lazy,
 * and the custom file is created empty when it is missing. Get filters the predefined series by
 * the show flags in the system settings, while Add and Remove change only the custom series in
 * memory and write it straight back to its file.
 */
using Scan.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Scan.DataTypes.Enums;
using Scan.DataTypes;
using Scan.Helpers;

namespace Scan.State
{
    public class PaperSizeHandler
    {
        private readonly SystemSettings settings;
        private readonly Lazy<PaperSeries> Iso;
        private readonly Lazy<PaperSeries> Ansi;
        private readonly Lazy<PaperSeries> Arch;
        private readonly Lazy<PaperSeries> Custom;

        public PaperSizeHandler(SystemSettings settings)
        {
            this.settings = settings;
            // A Lazy built from a factory is thread-safe by default, so each series file is loaded
            // once per handler.
            Iso = new(InitIso);
            Ansi = new(InitAnsi);
            Arch = new(InitArch);
            Custom = new(InitCustom);
        }

        private static string Predefined { get; } = PathHelper.PaperSizePath(PathType.Predefined);
        private static string User { get; } = PathHelper.PaperSizePath(PathType.User);

        private static string ArchFile { get; } = Path.Combine(Predefined, "Arch.xml");
        private static string AnsiFile { get; } = Path.Combine(Predefined, "ANSI.xml");
        private static string CustomFile { get; } = Path.Combine(User, "Custom.xml");
        private static string IsoAFile { get; } = Path.Combine(Predefined, "ISO A.xml");

        private PaperSeries InitIso() => PaperSeries.Deserialize(IsoAFile);

        private PaperSeries InitAnsi() => PaperSeries.Deserialize(AnsiFile);

        private PaperSeries InitArch() => PaperSeries.Deserialize(ArchFile);

        /// <summary>
        /// On first access with no custom file, an empty series is written to disk, so later reads
        /// and saves find the file.
        /// </summary>
        private PaperSeries InitCustom()
        {
            if (File.Exists(CustomFile))
            {
                return PaperSeries.Deserialize(CustomFile);
            }
            PaperSeries empty = PaperSeries.Empty;
            empty.Serialize(CustomFile);
            return empty;
        }
 
        public List<PaperSize> Get()
        {
            List<PaperSize> list = [];

            if (settings == null)
            {
                CtxLog.Log.WriteLine(CtxLog.Log.Level.Warning, "settings == null");
                return list;
            }

            // Custom sizes are always included and the predefined series follow their flags.
            // Example: with only ShowIso set, the result holds the custom sizes plus the ISO A
            // sizes, sorted by name; duplicate names across series are not removed.
            list.AddRange(Custom.Value.Sizes);

            if (settings.ShowIso)
            {
                list.AddRange(Iso.Value.Sizes);
            }
            if (settings.ShowAnsi)
            {
                list.AddRange(Ansi.Value.Sizes);
            }
            if (settings.ShowArch)
            {
                list.AddRange(Arch.Value.Sizes);
            }

            return list.OrderBy(x => x.Name).ToList();
        }

        public List<PaperSize> GetAllPredefined()
        {
            List<PaperSize> list = [];

            list.AddRange(Iso.Value.Sizes);
            list.AddRange(Ansi.Value.Sizes);
            list.AddRange(Arch.Value.Sizes);

            return list.OrderBy(x => x.Name).ToList();
        }

        public List<PaperSize> GetCustom() => Custom.Value.Sizes.OrderBy(x => x.Name).ToList();

        public void Add(PaperSize size)
        {

            //Remeove duplicates.
            Custom.Value.Sizes.RemoveAll(x => x.Name == size.Name);
            // The RemoveAll above keeps at most one custom size per name, so adding an existing
            // name replaces it; the whole series is then saved.
            Custom.Value.Sizes.Add(size);
            Custom.Value.Serialize(CustomFile);
        }

        public void Remove(List<string> names)
        {
            if (names == null || names.Count == 0)
            {
                return;
            }
            // Every listed name is removed before a single save, and names that are not present
            // are ignored.
            foreach (var name in names)
            {
                Custom.Value.Sizes.RemoveAll(x => x.Name == name);
            }
            Custom.Value.Serialize(CustomFile);
        }
    }
}
