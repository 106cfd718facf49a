/*
 * Turns input size settings into scanner area options and, when either dimension is automatic,
 * into auto-size detection options. A fixed size can be enlarged by an oversize percentage, which
 * grows the area evenly on both sides.
 */
using System;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.Scanner;
using Scan.DataTypes.Enums;
using Scan.Settings;

namespace Scan.ExtensionMethods
{
    public static class InputSizeSettingsExtensions
    {
        public static void FillSourceOptions(this InputSizeSettings settings, int maxWidth, ref ScannerOptions options)
        {
            // Auto width takes the full maxWidth; otherwise the setting is converted to int. In
            // both cases the area is aligned to the left edge of maxWidth.
            options.width = (settings.AutoWidth) ? maxWidth : Convert.ToInt32(settings.Width);
            const HorizontalAlignmentType alignment = HorizontalAlignmentType.Left;
            options.xOffset = alignment.CalculateOffsetX(options.width, maxWidth);
            // A length of 0 is passed when auto length is on.
            options.length = (settings.AutoLength) ? 0 : Convert.ToInt32(settings.Length);

            if (settings.Oversize > 0)
            {
                // Oversize is a percentage. For example, 10 gives scale 0.1, so width 1000 gains
                // 100 to become 1100, and xOffset moves left by 50 so the growth is split across
                // both sides.
                var scale = (settings.Oversize / 100);
                if (!settings.AutoWidth)
                {
                    var addWidth = options.width * scale;
                    options.width += (int)Math.Round(addWidth);
                    options.xOffset -= (int)Math.Round(addWidth / 2);
                }
                if (!settings.AutoLength)
                {
                    var addLength = options.length * scale;
                    options.length += (int)Math.Round(addLength);
                    // yOffset is only adjusted here, never assigned, so it keeps any value the
                    // caller placed in options.
                    options.yOffset -= (int)Math.Round(addLength / 2);
                }
            }
        }

        public static void FillAutoSizeDetectOptions(this InputSizeSettings settings, ref FilterAutoSizeDetectOptions options)
        {
            // Options change only when width or length is automatic; otherwise they keep whatever
            // the caller set. SizeDetect5 is chosen, with a crop value of 50 on all four sides and
            // no edge flags.
            if (settings.AutoWidth || settings.AutoLength)
            {
                const int amount = 50;
                options.version = SizeDetectVersion.SizeDetect5;
                options.sizeDetect5Options.cropOptions.left = amount;
                options.sizeDetect5Options.cropOptions.right = amount;
                options.sizeDetect5Options.cropOptions.top = amount;
                options.sizeDetect5Options.cropOptions.bottom = amount;
                options.sizeDetect5Options.detectOptions.edgeFlags = EdgeFlagsType.None;
            }
        }
    }
}
