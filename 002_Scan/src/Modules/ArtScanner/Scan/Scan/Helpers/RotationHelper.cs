using System.Drawing;
using Size = System.Drawing.Size;

namespace Scan.Helpers;

public static class RotationHelper
{
    /// <summary>
    /// Maps a rectangle of the shown image (the data turned clockwise by <paramref name="degrees"/>, then mirrored
    /// horizontally if <paramref name="mirror"/>) back onto the data of size <paramref name="size"/>.
    /// </summary>
    public static RectangleF ToRotatedCoordinates(RectangleF rect, int degrees, bool mirror, Size size)
    {
        PointF a = ToData(new PointF(rect.Left, rect.Top), degrees, mirror, size);
        PointF b = ToData(new PointF(rect.Right, rect.Bottom), degrees, mirror, size);
        return RectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
    }

    private static PointF ToData(PointF p, int degrees, bool mirror, Size size)
    {
        degrees = ((degrees % 360) + 360) % 360;
        float shownWidth = degrees % 180 == 0 ? size.Width : size.Height;
        float u = mirror ? shownWidth - p.X : p.X;
        float v = p.Y;
        return degrees switch
        {
            90 => new PointF(v, size.Height - u),
            180 => new PointF(size.Width - u, size.Height - v),
            270 => new PointF(size.Width - v, u),
            _ => new PointF(u, v),
        };
    }
}
