using System.Drawing;
using Size = System.Drawing.Size;

namespace Scan.Helpers;

public static class RotationHelper
{
    /// <summary>
    /// Maps a rectangle of the data of size <paramref name="size"/> onto the shown image: the data turned clockwise
    /// by <paramref name="degrees"/>, then mirrored horizontally if <paramref name="mirror"/>.
    /// </summary>
    public static RectangleF ToRotatedCoordinates(RectangleF rect, int degrees, bool mirror, Size size)
    {
        // Only two opposite corners are mapped. A turn by a multiple of 90 degrees keeps the
        // rectangle axis aligned, so those two are enough.
        PointF a = ToShown(new PointF(rect.Left, rect.Top), degrees, mirror, size);
        PointF b = ToShown(new PointF(rect.Right, rect.Bottom), degrees, mirror, size);
        // After turning, the mapped corners may swap sides. Min and max rebuild a rectangle with
        // non-negative width and height.
        return RectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
    }

    private static PointF ToShown(PointF p, int degrees, bool mirror, Size size)
    {
        // Folds any angle into 0..359, e.g. -90 becomes 270 and 450 becomes 90. Angles that are
        // not multiples of 90 fall to the default arm and leave the point unchanged.
        degrees = ((degrees % 360) + 360) % 360;
        PointF turned = degrees switch
        {
            90 => new PointF(size.Height - p.Y, p.X),
            180 => new PointF(size.Width - p.X, size.Height - p.Y),
            270 => new PointF(p.Y, size.Width - p.X),
            _ => p,
        };
        // After a 90 or 270 degree turn the shown width is the data height. Example: size 100x50
        // turned 90 maps (10,5) to (45,10). Mirroring then uses width 50, giving (5,10).
        float shownWidth = degrees % 180 == 0 ? size.Width : size.Height;
        return mirror ? new PointF(shownWidth - turned.X, turned.Y) : turned;
    }
}
