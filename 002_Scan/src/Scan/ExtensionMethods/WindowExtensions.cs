/*
 * Positions windows and rectangles centered over a parent window, and shows modal dialogs with the
 * main window disabled. When the parent is the main window, centering targets the area left
 * between the side and top panels whose sizes come from ResourceHelper. Any other parent is
 * centered on its own Left, Top, Width and Height.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using Scan.Helpers;

namespace Scan.ExtensionMethods;

public static class WindowExtensions
{
  public static void Center(this Window parent, Window windowToCenter)
  {
    if (parent == Application.Current.MainWindow)
    {
      // If the main window's content is not a Grid, the window is left where it is.
      if (parent.Content is not Grid panel)
      {
        return;
      }

      // Shifts the center by the panel sizes, e.g. grid width 1000, left panel 200, right panel
      // 100 and dialog width 300 give Left = (1000 + 200 - 100 - 300) * 0.5 = 400.
      windowToCenter.Left =
        ((panel.ActualWidth + ResourceHelper.LeftPanelWidth - ResourceHelper.RightPanelWidth) - windowToCenter.Width) * 0.5;
      windowToCenter.Top =
        ((panel.ActualHeight + ResourceHelper.TopPanelHeight) - windowToCenter.Height) * 0.5;
    }
    else
    {
      windowToCenter.Left = parent.Left + ((parent.Width - windowToCenter.Width) * 0.5);
      windowToCenter.Top = parent.Top + ((parent.Height - windowToCenter.Height) * 0.5);
    }
  }

  /// <summary>
  /// Uses the same arithmetic as the window overload but truncates to int. For the main window it
  /// uses the window's own ActualWidth and ActualHeight instead of those of a content Grid.
  /// </summary>
  public static Rectangle Center(this Window parent, Rectangle rectangleToCenter)
  {
    return parent == Application.Current.MainWindow
      ? new((int)(((parent.ActualWidth + ResourceHelper.LeftPanelWidth - ResourceHelper.RightPanelWidth) - rectangleToCenter.Width) * 0.5),
        (int)(((parent.ActualHeight + ResourceHelper.TopPanelHeight) - rectangleToCenter.Height) * 0.5),
        rectangleToCenter.Width, rectangleToCenter.Height)
      : new((int)(parent.Left + ((parent.Width - rectangleToCenter.Width) * 0.5)), (int)(parent.Top + ((parent.Height - rectangleToCenter.Height) * 0.5)),
        rectangleToCenter.Width, rectangleToCenter.Height);
  }

  public static bool? ShowDialogWithDisabledMainWindow(this Window window)
  {
    // If the main window is already disabled, nothing is toggled here, so whoever disabled it
    // stays responsible for re-enabling it.
    if (!Application.Current.MainWindow.IsEnabled)
    {
      return window.ShowDialog();
    }

    // The using block disposes the RegionDisable whether ShowDialog returns or throws.
    using (new RegionDisable(Application.Current.MainWindow, false))
    {
      return window.ShowDialog();
    }
  }
}
