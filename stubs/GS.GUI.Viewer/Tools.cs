// Stand-in for the GS.GUI.Viewer tool set: the paper frame and measure line tools only hold the
// style the program gives them (the stand-in draws no tools).
using System.Drawing;
using GS.GUI.Viewer.DataTypes;
using GS.GUI.Viewer.Tools.LineStyles;
using GS.GUI.Viewer.Tools.RectangleStyles;

namespace GS.GUI.Viewer.Tools
{
    public class ViewerTools
    {
        public ViewerTool<SwimRectangleStyle> PaperFrame { get; } = new();

        public ViewerTool<SolidLineStyle> MeasureLine { get; } = new();
    }

    public class ViewerTool<TStyle>
    {
        public TStyle? Style { get; set; }
    }
}

namespace GS.GUI.Viewer.Tools.RectangleStyles
{
    public record SwimRectangleStyle(ViewerSetup Setup, ColorSetup Colors);
}

namespace GS.GUI.Viewer.Tools.LineStyles
{
    public record SolidLineStyle(ViewerSetup Setup, ColorSetup Colors);
}

namespace GS.GUI.Viewer.DataTypes
{
    public class ColorSetup
    {
        public Color Frame { get; set; }

        public Color OuterLine { get; set; }

        public Color InnerLine { get; set; }

        public float OuterLineWidth { get; set; }

        public float InnerLineWidth { get; set; }
    }
}
