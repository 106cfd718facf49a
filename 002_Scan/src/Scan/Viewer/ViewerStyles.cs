/*
 * Sets up a MemoryViewer's appearance and zoom range. Apply sets the paper frame style, the
 * measure line style, the empty-state background and the zoom limits in turn. UpdateBackground is
 * public so callers can switch later between the grey empty color and white.
 */
using Scan.Helpers;
using System.Drawing;
using GS.GUI.Viewer;
using GS.GUI.Viewer.DataTypes;
using GS.GUI.Viewer.Tools.LineStyles;
using GS.GUI.Viewer.Tools.RectangleStyles;

namespace Scan.Viewer
{
    public static class ViewerStyles
    {
        /// <summary>
        /// Mid grey (100, 100, 100). The frame alpha in UpdatePaperFrameStyle is derived from its
        /// green channel.
        /// </summary>
        private static Color BackgroundColor { get; } = Color.FromArgb(100, 100, 100);

        public static void Apply(MemoryViewer viewer)
        {
            UpdatePaperFrameStyle(viewer);
            UpdateMeasureLineStyle(viewer);
            UpdateBackground(viewer, true);
            UpdateZoomBehaviour(viewer);
        }

        public static void UpdateBackground(MemoryViewer viewer, bool empty)
        {
            viewer.Setup.Colors.Background = empty ? BackgroundColor : Color.White;
        }

        #region individual components

        private static void UpdatePaperFrameStyle(MemoryViewer viewer)
        {
            // The frame is black with alpha 255 minus the background's green channel. With grey
            // 100 that is alpha 155, so the frame darkens with a lighter background.
            viewer.Tools.PaperFrame.Style =
                new SwimRectangleStyle(viewer.Setup, new ColorSetup
                {
                    Frame = Color.FromArgb(255 - BackgroundColor.G, Color.Black),
                    OuterLine = Color.White,
                    InnerLine = Color.Black
                });
        }

        private static void UpdateMeasureLineStyle(MemoryViewer viewer)
        {
            // Only a 1 px red inner line is drawn, because the outer line width is zero.
            viewer.Tools.MeasureLine.Style = new SolidLineStyle(viewer.Setup, new ColorSetup
            {
                InnerLine = Color.Red,
                InnerLineWidth = 1.0f,
                OuterLineWidth = 0
            });
        }

        private static void UpdateZoomBehaviour(MemoryViewer viewer)
        {
            viewer.SizeChangeBehavior = 0;
            viewer.ZoomMinimum = .001f;
            viewer.ZoomMaximum = 10f;
        }

        #endregion
    }
}
