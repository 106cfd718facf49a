/*
 * Turns a size-detection result into the crop rectangle in the scan's resolution. Only the axes
 * with automatic width or length are replaced by the detected extent, which is then widened by the
 * oversize percentage; any other axis keeps the full image size.
 */
using System;
using System.Drawing;
using Size = System.Drawing.Size;
using TELSALIA.Logic.TaskWrapper.Filter;
using Scan.Settings;

namespace Scan.ExtensionMethods
{
    public static class FilterSizeDetectResultExtensions
    {
        public static RectangleF GetDetectedRectangle(this FilterSizeDetectResult detected, Size imageSize, ScanSettings settings)
        {
            var dpi = settings.Resolution;

            // start with the full input
            var rectangle = new RectangleF
            {
                X = 0,
                Y = 0,
                Width = imageSize.Width,
                Height = imageSize.Height,
            };

            // overwrite the axis/axes that have been detected
            var oversize = settings.InputSize.Oversize / 100f;

            if (settings.InputSize.AutoWidth)
            {
                // The detection works at its own dpi, so coordinates are rescaled. With scan dpi
                // 300, detected dpiX 100, left 10 and right 109, X becomes 30 and the right edge
                // (109 + 1) × 3 = 330, giving width 300. An oversize of 10 adds 15 on each side,
                // giving X 15 and width 330.
                rectangle.X = Math.Max(0, detected.left * dpi / detected.dpiX);
                rectangle.Width = Math.Min(rectangle.Width, (detected.right + 1) * dpi / detected.dpiX) - rectangle.X;

                var halfEnlarge = (rectangle.Width * oversize) / 2f;
                // The clamp to zero happens before the oversize is added, so X or Y can become
                // negative after enlarging.
                rectangle.X -= halfEnlarge;
                rectangle.Width += halfEnlarge * 2;
            }

            if (settings.InputSize.AutoLength)
            {
                rectangle.Y = Math.Max(0, detected.top * dpi / detected.dpiY);
                rectangle.Height = Math.Min(rectangle.Height, (detected.bottom + 1) * dpi / detected.dpiY) - rectangle.Y;

                var halfEnlarge = (rectangle.Height * oversize) / 2f;
                rectangle.Y -= halfEnlarge;
                rectangle.Height += halfEnlarge * 2;
            }

            return rectangle;
        }
    }
}
