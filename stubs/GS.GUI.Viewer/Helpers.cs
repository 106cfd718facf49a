// Stand-in for the GS.GUI.Viewer helper namespaces and GS.Static that the program names.
using System.Drawing;

namespace GS.GUI.Viewer.Helpers
{
    public enum ToolModeType
    {
        None,
        GetPixelValue,
        Bitmap,
        PanZoom,
        ZoomIn,
        ZoomOut,
    }
}

namespace GS.GUI.Viewer.ExtensionMethods
{
    public static class GeometryExtensions
    {
        public static SizeF Window2ImageCoordinates(this SizeF size, ViewerSizes sizes)
            => new(size.Width / sizes.Zoom, size.Height / sizes.Zoom);

        public static RectangleF AddInflate(this RectangleF rect, SizeF size)
            => RectangleF.Inflate(rect, size.Width, size.Height);
    }
}

namespace GS.GUI.Viewer.OverlayPanelConfigurations
{
    // The program names this namespace but uses none of its types.
    internal static class NamespaceHolder
    {
    }
}

namespace GS.Static
{
    public struct ScanInfo
    {
        public int MaxWidth { get; set; }

        public int MaxLength { get; set; }

        public bool IsManualLoadSupported { get; set; }
    }
}
