/*
 * Picks a printer profile for a printer name, using profiles that are loaded once, on first use,
 * from the predefined printer presets folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TELSALIA.Logic.IO.XML;
using Scan.Helpers;

namespace Scan.State
{
    public class PrinterPresets
    {
        private readonly Lazy<List<XmlProfilePrinter>> Presets;

        private string Predefined { get; } = PathHelper.PrinterPresetsPath();

        public PrinterPresets()
        {
            Presets = new Lazy<List<XmlProfilePrinter>>(InitPresets);
        }

        /// <summary>
        /// Example: for the printer "Plotter X100 Series", profile files Plotter.xml and Plotter
        /// X100.xml both match without regard to case, and the longer one, Plotter X100, wins; if
        /// nothing matches, the result is null.
        /// </summary>
        public XmlProfilePrinter? GetBestMatch(string printer)
        {
            // Find all matches and return the one with longest name.
            return Presets.Value.Select(x => new { Name = Path.GetFileNameWithoutExtension(x.FileName), Value = x })
                .Where(x => printer.Contains(x.Name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(x => x.Name.Length)
                .LastOrDefault()?.Value;
        }

        private List<XmlProfilePrinter> InitPresets()
        {
            List<XmlProfilePrinter> list = [];
            foreach (var file in Directory.GetFiles(Predefined))
            {
                XmlProfilePrinter preset = new();
                // Files whose Load returns false are skipped.
                if (preset.Load(file))
                {
                    list.Add(preset);
                }

            }
            return list;
        }
    }
}
