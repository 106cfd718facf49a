using System.Drawing;
using CtxLog;
using GS.GUI.Viewer;
using GS.GUI.Viewer.ExtensionMethods;

namespace Scan.ExtensionMethods;

/// <summary>
/// Class providing extension methods for <see cref="MemoryViewer"/>
/// </summary>
public static class MemoryViewerExtensions
{
    /// <summary>
    /// Zooms the viewport to a given rectangle + border
    /// </summary>
    /// <param name="viewer">Zoomed viewer</param>
    /// <param name="rect">The rectangle to zoom into</param>
    /// <param name="margin">Width and height of the added border</param>
    public static void ZoomToRectangleWithBorder(this GS.GUI.Viewer.MemoryViewer viewer, RectangleF rect, float margin = 10)
    {
        // A null viewer is logged as an error and the call returns without zooming instead of
        // throwing.
        if (viewer == null)
        {
            Log.WriteLine(Log.Level.Error, $"{nameof(viewer)} == null");
            return;
        }

        // The margin is given in window units and converted with the viewer's current sizes, so
        // the border is measured on screen rather than in image pixels.
        SizeF borderSize = new SizeF(margin, margin).Window2ImageCoordinates(viewer.Setup.Sizes);
        RectangleF rectWithBorder = rect.AddInflate(borderSize);

        viewer.ZoomRectangle(rectWithBorder);
    }
}
