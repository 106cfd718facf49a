/*
 * Computes the horizontal offset that aligns content of a given width inside a wider area. For a
 * full width of 100 and a wanted width of 40, center gives 30, right gives 60, and any other
 * alignment gives 0. The result is negative when the content is wider than the area.
 */
using Scan.DataTypes.Enums;

namespace Scan.ExtensionMethods
{
    public static class HorizontalAlignmentTypeExtensions
    {
        public static int CalculateOffsetX(this HorizontalAlignmentType alignment, int wantedWidth, int fullWidth)
        {
            return alignment switch
            {
                HorizontalAlignmentType.Center => (fullWidth - wantedWidth) / 2,
                HorizontalAlignmentType.Right => (fullWidth - wantedWidth),
                _ => 0,
            };
        }
    }
}
