/*
 * Classifies viewer tool modes as enabled or active. None and GetPixelValue count as inactive, and
 * an unknown mode is logged and also treated as inactive.
 */
using CtxLog;
using GS.GUI.Viewer.Helpers;

namespace Scan.ExtensionMethods;

public static class ToolModeTypeExtensions
{
  public static bool IsEnabledOrActive(this ToolModeType toolMode)
  {
    switch (toolMode)
    {
      case ToolModeType.None:
      case ToolModeType.GetPixelValue:
        return false;

      case ToolModeType.Bitmap:
      case ToolModeType.PanZoom:
      case ToolModeType.ZoomIn:
      case ToolModeType.ZoomOut:
        return true;

      default:
        Log.WriteLine(Log.Level.Error, $"Unknown tool mode: {toolMode}");
        return false;
    }
  }
}
