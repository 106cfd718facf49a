/*
 * Exposes a print task's printer settings as typed properties, each bound to a driver key, and
 * caches the current printer name plus the printer and driver lists. RefreshPrinterList asks the
 * spooler to refresh, drops the cached enumerations and snapshots, then reloads the current
 * printer and the lists. UpdateIfNecessary reloads only the snapshots that are null.
 * UpdateBidirInfo refreshes readiness and every enumeration and reports whether anything changed.
 * Lists that are read index by index are re-read, up to five times, until their lengths agree. The
 * remaining helpers build combined paper source labels, set job name and copies, and turn driver
 * margins into crop values or an included margin.
 */
using TELSALIA.Logic.TaskWrapper;
using TELSALIA.Logic.TaskWrapper.Filter;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.PropertyInterface.PropertyTypes;
using Scan.PropertyInterface.ResultTypes;
using Scan.Settings;
using Scan.State;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Scan.PropertyInterface
{
    public class PrinterInterface
    {
        /// <summary>
        /// Shared with every property below; used directly here only to send the spooler refresh
        /// command.
        /// </summary>
        private readonly ManagedTask task;

        public PrinterInterface(ManagedTask task, Events events)
        {
            this.task = task;
            // The printer property receives the ignoredPrinters array declared further down.
            Printer = new EnumerationProperty<string>(task, events, "IMG_IO_P_PrinterName", ignoredPrinters);
            DriverName = new EnumerationProperty<string>(task, events, "IMG_IO_P_DriverNames");
            Quality = new EnumerationProperty<string>(task, events, "IMG_IO_P_QUALITY");
            StaticPaperSource = new EnumerationProperty<string>(task, events, "IMG_IO_P_PAPER_SOURCE");
            MediaType = new EnumerationProperty<string>(task, events, "IMG_IO_P_MEDIA_NAME");
            BidirPaperSourceName = new EnumerationProperty<string>(task, events, "IMG_IO_P_MEDIA_SOURCE");
            BidirPaperSourceMedia = new EnumerationProperty<string>(task, events, "IMG_IO_P_ROLL_MEDIA");
            BidirPaperSourceWidth = new EnumerationProperty<double>(task, events, "IMG_IO_P_ROLL_WIDTH");
            IsColorPrinter = new ValueProperty<bool>(task, events, "IMG_IO_P_ColorDevice");
            IsBidirCommunicationUp = new ValueProperty<bool>(task, events, "IMG_IO_P_BIDISupport");
            Copies = new ValueProperty<int>(task, events, "IMG_IO_P_COPIES");
            IncludedMargin = new ValueProperty<int>(task, events, "IMG_IO_P_INCLUDED_MARGIN");
            MarginLeft = new ValueProperty<double>(task, events, "IMG_IO_P_MarginLeft");
            MarginTop = new ValueProperty<double>(task, events, "IMG_IO_P_MarginTop");
            MarginRight = new ValueProperty<double>(task, events, "IMG_IO_P_MarginRight");
            MarginBottom = new ValueProperty<double>(task, events, "IMG_IO_P_MarginBottom");
            JobName = new ValueProperty<string>(task, events, "IMG_IO_P_JobName");//Not enumeration!
            SelectedMediaWidth = new ValueProperty<double>(task, events, "IMG_IO_P_SELECTED_MEDIA_WIDTH");
        }

        public EnumerationProperty<string> Printer { get; }
        /// <summary>
        /// Private, so its list is exposed only through DriverNames, after being sorted in step
        /// with Printers.
        /// </summary>
        private EnumerationProperty<string> DriverName { get; }
        public EnumerationProperty<string> Quality { get; }
        public EnumerationProperty<string> StaticPaperSource { get; }
        public EnumerationProperty<string> MediaType { get; }
        public EnumerationProperty<string> BidirPaperSourceName { get; }
        public EnumerationProperty<string> BidirPaperSourceMedia { get; }
        public EnumerationProperty<double> BidirPaperSourceWidth { get; }
        public ValueProperty<bool> IsColorPrinter { get; }
        public ValueProperty<bool> IsBidirCommunicationUp { get; }
        public ValueProperty<int> Copies { get; }
        public ValueProperty<int> IncludedMargin { get; }
        public ValueProperty<double> MarginLeft { get; }
        public ValueProperty<double> MarginTop { get; }
        public ValueProperty<double> MarginRight { get; }
        public ValueProperty<double> MarginBottom { get; }
        public ValueProperty<string> JobName { get; }
        public ValueProperty<double> SelectedMediaWidth { get; }

        /// <summary>
        /// A null snapshot means it has not been read yet or was cleared by ClearEnumerations;
        /// UpdateIfNecessary treats null as the signal to reload.
        /// </summary>
        public ValueResult<string>? PrinterName { get; private set; }
        public EnumerationResult<string>? Printers { get; private set; }
        public EnumerationResult<string>? DriverNames { get; private set; }

        /// <summary>
        /// Recomputed only by UpdateIsPrinterReady.
        /// </summary>
        public bool IsPrinterReady { get; private set; }
        /// <summary>
        /// Caps the re-reads in both retry loops when parallel lists come back with unequal
        /// lengths.
        /// </summary>
        private const int MaxUpdateAttempts = 5;

        public async Task RefreshPrinterList()
        {
            // The spooler is refreshed first so that the reads that follow can see added or
            // removed printers.
            await task.SendPrinterCommand(TELSALIA.Logic.TaskWrapper.Printer.PrinterCommandType.RefreshSpooler).ConfigureAwait(true);
            // Clearing before reloading keeps values cached for the previous printer set from
            // surviving the refresh.
            ClearEnumerations();
            await UpdateCurrentPrinter().ConfigureAwait(true);
            await UpdatePrinterEnumerations().ConfigureAwait(true);
        }
        /// <summary>
        /// Clears the eight enumeration properties and nulls the three snapshots, so a later
        /// UpdateIfNecessary reloads both groups.
        /// </summary>
        private void ClearEnumerations()
        {
            Printer.ClearEnumeration();
            DriverName.ClearEnumeration();
            Quality.ClearEnumeration();
            StaticPaperSource.ClearEnumeration();
            MediaType.ClearEnumeration();
            BidirPaperSourceName.ClearEnumeration();
            BidirPaperSourceMedia.ClearEnumeration();
            BidirPaperSourceWidth.ClearEnumeration();
            PrinterName = null;
            Printers = null;
            DriverNames = null;
        }

        public async Task UpdateIfNecessary()
        {
            // UpdateBidirInfo repopulates Printers and DriverNames through
            // UpdatePrinterEnumerations, but it does not set PrinterName, hence the separate check
            // below.
            if (Printers == null)
            {
                await UpdateBidirInfo().ConfigureAwait(true);
            }
            if (PrinterName == null)
            {
                await UpdateCurrentPrinter().ConfigureAwait(true);
            }
        }

        public async Task UpdateCurrentPrinter()
        {
            PrinterName = await Printer.Get().ConfigureAwait(true);
        }

        /// <summary>
        /// Updates the list of available printers and their properties.
        /// </summary>
        public async Task<bool> UpdateBidirInfo()
        {
            // The steps are awaited one after another, and every step runs even when an earlier
            // one reports a change, because the flags are combined only in the return.
            bool isPrinterReadyUpdated = await UpdateIsPrinterReady().ConfigureAwait(true);
            bool printerUpdated = await UpdatePrinterEnumerations().ConfigureAwait(true);
            bool bidirPaperSourceUpdated = await UpdateBidirPaperSourceEnumerations().ConfigureAwait(true);
            bool mediaTypeUpdated = await MediaType.UpdateEnumeration().ConfigureAwait(true);
            bool staticPaperSourceUpdated = await StaticPaperSource.UpdateEnumeration().ConfigureAwait(true);
            bool qualityUpdated = await Quality.UpdateEnumeration().ConfigureAwait(true);

            return printerUpdated || bidirPaperSourceUpdated || mediaTypeUpdated || staticPaperSourceUpdated || qualityUpdated || isPrinterReadyUpdated;
        }

        private async Task<bool> UpdateIsPrinterReady()
        {
            bool wasPrinterReady = IsPrinterReady;

            bool bidirSupported = await IsBidirCommunicationUp.IsSupported().ConfigureAwait(true);
            bool bidirUp = await IsBidirCommunicationUp.Get().ConfigureAwait(true);
            // A driver that does not support the bidir property is treated as ready; otherwise the
            // printer is ready only when it reports communication up. Supported and down gives
            // false.
            IsPrinterReady = !bidirSupported || bidirUp;

            // True only on a transition, from ready to not ready or the reverse.
            return wasPrinterReady != IsPrinterReady;
        }

        /// <summary>
        /// Gets localized and hardcoded printer model names and corresonding driver names.
        /// </summary>
        public async Task<bool> UpdatePrinterEnumerations()
        {
            bool updated = false;
            // Each pass refreshes both lists and re-reads them, stopping once the hardcoded counts
            // match. If all five passes mismatch, the last lists read stay in Printers and
            // DriverNames unsorted.
            for (int i = 0; i < MaxUpdateAttempts; i++)
            {
                bool printerUpdated = await Printer.UpdateEnumeration().ConfigureAwait(true);
                bool driverUpdated = await DriverName.UpdateEnumeration().ConfigureAwait(true);

                // Accumulated over passes, so a change reported on any attempt is returned.
                updated |= printerUpdated || driverUpdated;

                Printers = await Printer.GetEnumeration().ConfigureAwait(true);
                DriverNames = await DriverName.GetEnumeration().ConfigureAwait(true);

                if (Printers.Hardcoded.Count == DriverNames.Hardcoded.Count)
                {
                    break;
                }
            }

            if (Printers == null || DriverNames == null)
            {
                return false;
            }

            if (Printers.Hardcoded.Count == DriverNames.Hardcoded.Count)
            {
                // The four lists are paired by index and the tuples sorted by localized printer
                // name, so each driver stays at the same index as its printer. Localized printers
                // Zeta, Alpha with drivers dz, da become Alpha, Zeta with da, dz.
                var orders = Printers.Hardcoded.Zip(Printers.Localized, DriverNames.Hardcoded, DriverNames.Localized, (printerHard, printerLocal, driverHard, driverLocal) => new { PrinterHard = printerHard, PrinterLocal = printerLocal, DriverHard = driverHard, DriverLocal = driverLocal }).OrderBy(x => x.PrinterLocal).ToList();
                Printers = new EnumerationResult<string>(
                    new List<string>(orders.Select(x => x.PrinterHard)),
                    new List<string>(orders.Select(x => x.PrinterLocal))
                );
                DriverNames = new EnumerationResult<string>(
                    new List<string>(orders.Select(x => x.DriverHard)),
                    new List<string>(orders.Select(x => x.DriverLocal))
                );
            }

            // Reports whether any attempt saw an update, not whether the counts ended up matching.
            return updated;
        }

        /// <summary>
        /// Updates the enumerations of the bidir paper source names, medias and widths.
        /// </summary>
        public async Task<bool> UpdateBidirPaperSourceEnumerations()
        {
            bool updated = false;
            // The same retry pattern for the three lists that GetCombinedBidirSource reads in
            // parallel; the lists read here are not stored, only the update flag is kept.
            for (int i = 0; i < MaxUpdateAttempts; i++)
            {
                bool bidirPaperSourceNameUpdated = await BidirPaperSourceName.UpdateEnumeration().ConfigureAwait(true);
                bool bidirPaperSourceMediaUpdated = await BidirPaperSourceMedia.UpdateEnumeration().ConfigureAwait(true);
                bool bidirPaperSourceWidthUpdated = await BidirPaperSourceWidth.UpdateEnumeration().ConfigureAwait(true);

                updated |= bidirPaperSourceNameUpdated || bidirPaperSourceMediaUpdated || bidirPaperSourceWidthUpdated;

                var names = await BidirPaperSourceName.GetEnumeration().ConfigureAwait(true);
                var medias = await BidirPaperSourceMedia.GetEnumeration().ConfigureAwait(true);
                var widths = await BidirPaperSourceWidth.GetEnumeration().ConfigureAwait(true);

                if (names.Hardcoded.Count == medias.Hardcoded.Count && names.Hardcoded.Count == widths.Hardcoded.Count)
                {
                    break;
                }
            }
            return updated;
        }

        /// <summary>
        /// Keeps the hardcoded source names as keys and replaces the localized side with display
        /// labels built from name, media and width.
        /// </summary>
        public async Task<EnumerationResult<string>> GetCombinedBidirSource(UnitType units)
        {
            var names = await BidirPaperSourceName.GetEnumeration().ConfigureAwait(true);
            var medias = await BidirPaperSourceMedia.GetEnumeration().ConfigureAwait(true);
            var widths = await BidirPaperSourceWidth.GetEnumeration().ConfigureAwait(true);

            var combinedLocals = new List<string>();
            // Index 0 holds the media selection method entry rather than a real source, so it gets
            // that method's text instead of a combined label. An empty name list yields an empty
            // result.
            if (names.Hardcoded.Count > 0)
                combinedLocals.Add(MediaSelectionMethod.Media.Text());
            for (int i = 1/*0 index is media method*/; i < names.Hardcoded.Count; i++)
            {
                // Indexes medias and widths by the same position as names, which holds only when
                // their counts match, as UpdateBidirPaperSourceEnumerations tries to ensure.
                var combinedLocal = CombineBidirSource(names.Localized[i], medias.Localized[i], widths.Hardcoded[i], units);
                combinedLocals.Add(combinedLocal);
            }

            return new EnumerationResult<string>(names.Hardcoded, combinedLocals);
        }

        /// <summary>
        /// Returns the bare name when media is missing or width is below 1 inch; otherwise name,
        /// media and width in the requested unit. Name Roll 1, media Bond, width 36, inch units
        /// gives Roll 1: Bond (36.00 followed by the inch unit text).
        /// </summary>
        private static string CombineBidirSource(string? name, string? media, double width, UnitType units)
        {
            if (string.IsNullOrEmpty(media) || width < 1)
            {
                return name ?? "";
            }

            string widthUnitStr;
            // Width arrives in inches: millimetres and centimetres are converted, inches are
            // formatted as they are.
            switch (units)
            {
                case UnitType.mm:
                    // Convert the value from inch to mm
                    width = UnitsHelper.ChangeUnits((float)width, UnitType.inch, UnitType.mm);
                    widthUnitStr = $"{width:F2} {Properties.Resources.UnitType_mm}";
                    break;
                case UnitType.cm:
                    // Convert the value from inch to cm
                    width = UnitsHelper.ChangeUnits((float)width, UnitType.inch, UnitType.cm);
                    widthUnitStr = $"{width:F2} {Properties.Resources.UnitType_cm}";
                    break;
                case UnitType.inch:
                    widthUnitStr = $"{width:F2} {Properties.Resources.UnitType_inch}";
                    break;
                default:
                    CtxLog.Log.WriteLine(CtxLog.Log.Level.Error, $"Unknown unit: {units}");
                    // An unknown unit is logged as an error and then formatted as inches, without
                    // conversion.
                    goto case UnitType.inch;
            }
            return $"{name}: {media} ({widthUnitStr})";
        }

        /// <summary>
        /// Passed to the Printer property in the constructor.
        /// </summary>
        private static readonly string[] ignoredPrinters = new string[]
        {
            "<Hot Folder>",
        };

        public async Task SetJobName(string filename)
        {
            // A file named scan1.tif gives scan1.tif - followed by the installed product name.
            var jobName = filename + " - " + InstallSettings.Product;
            await JobName.Set(jobName).ConfigureAwait(true);
        }

        public async Task SetCopies(int copies)
        {
            await Copies.Set(copies).ConfigureAwait(true);
        }

        // Sets included margin and sets up margins that neccessary for cutting the image
        public async Task<FilterCropOptions> SetupPrinterMargins(PrinterSettings settings, int dpi)
        {
            FilterCropOptions cutMarginsOptions = new FilterCropOptions(); // Will be 0 by default

            double marginLeft = 0;
            double marginRight = 0;
            double marginTop = 0;
            double marginBottom = 0;

            // With compensation off all four margins stay 0, so the included margin is set to 0 or
            // the crop values stay 0.
            if (settings.CompensateForMargins)
            {
                marginLeft = await MarginLeft.Get().ConfigureAwait(true);
                marginRight = await MarginRight.Get().ConfigureAwait(true);
                marginTop = await MarginTop.Get().ConfigureAwait(true);
                marginBottom = await MarginBottom.Get().ConfigureAwait(true);
            }

            if (await IncludedMargin.IsSupported().ConfigureAwait(true))
            {
                // Use margins as given by the driver
                int includedMargin = Convert.ToInt32(UnitsHelper.ChangeUnits((float)marginLeft, UnitType.inch, UnitType.mm));
                // Only the left margin is used here, converted from inches to millimetres and
                // rounded: 0.2 inch becomes 5.08 mm, then 5. The crop options stay zero in this
                // branch.
                await IncludedMargin.Set(includedMargin).ConfigureAwait(true);
            }
            else
            {
                // Margins in inches times dpi give pixels: 0.25 inch at 300 dpi becomes 75. Crop
                // values are non-zero only when the driver lacks included-margin support.
                cutMarginsOptions.left = Convert.ToInt32(marginLeft * dpi);
                cutMarginsOptions.right = Convert.ToInt32(marginRight * dpi);
                cutMarginsOptions.top = Convert.ToInt32(marginTop * dpi);
                cutMarginsOptions.bottom = Convert.ToInt32(marginBottom * dpi);
            }
            return cutMarginsOptions;
        }
    }
}
