/*
 * Connects a memory image viewer to the shared scan state and the viewer action panel. The
 * constructor wires zoom both ways between the viewer and the panel or state, and routes crop,
 * alignment and settings events to the viewer. OnTaskInitialized installs GetImage as the viewer's
 * data source, and ChangeState tracks importing versus other states. GetImage builds the displayed
 * bitmap from the engine's raw buffer using the configured rotation and mirror. ChangeCrop resizes
 * the stored crop, and a drag in align mode becomes an alignment angle; both results are published
 * as settings updates.
 */
using RectangleF = System.Drawing.RectangleF;
using Size = System.Drawing.Size;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GS.GUI.Viewer;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Settings;
using Scan.State;
using Scan.UserControls.MainWindowPanels;

namespace Scan.Viewer;

public class ViewerWrapperSetup
{
    public required MemoryViewer Viewer { get; init; }

    public required ViewerActionPanel ActionPanel { get; init; }

    public required SharedState State { get; init; }
}

/// <summary>
/// Joins the viewer control to the state (image, crop, alignment) and to the viewer action panel:
/// the viewer events the panels send reach the viewer here.
/// </summary>
public class ViewerWrapper
{
    private readonly MemoryViewer viewer;
    private readonly ViewerActionPanel actionPanel;
    private readonly SharedState state;
    private readonly ViewerUpdateTimer updateTimer;
    private ViewerStateType viewerState = ViewerStateType.Empty;
    /// <summary>
    /// Press point of a drag in align mode; it is set on press and cleared on release.
    /// </summary>
    private System.Windows.Point? alignStart;

    public ViewerWrapper(ViewerWrapperSetup setup)
    {
        viewer = setup.Viewer;
        actionPanel = setup.ActionPanel;
        state = setup.State;
        updateTimer = new ViewerUpdateTimer(viewer);
        ViewerStyles.Apply(viewer);

        // A zoom the user makes in the viewer is shown on the panel, while a zoom set in state is
        // pushed into the viewer.
        viewer.ZoomChanged += (_, _) => actionPanel.ZoomChanged(viewer.Zoom);
        viewer.PreviewMouseLeftButtonDown += Viewer_PreviewMouseLeftButtonDown;
        viewer.PreviewMouseLeftButtonUp += Viewer_PreviewMouseLeftButtonUp;
        state.Events.ZoomChanged += (_, e) => viewer.Zoom = e.Zoom;
        state.Events.ZoomRequested += (_, e) => Zoom(e.Zoom);
        state.Events.CropExtendRequested += (_, _) => ChangeCrop(1);
        state.Events.CropRetractRequested += (_, _) => ChangeCrop(-1);
        state.Events.AlignmentChanged += (_, _) => viewer.Cursor = IsAligning ? Cursors.Cross : null;
        state.Update.ViewerSettingsUpdated += (_, _) => viewer.UpdateData(true, false);
    }

    private bool IsAligning => actionPanel.AlignCheckBox.IsChecked == true;

    public Task OnTaskInitialized()
    {
        // The viewer pulls its image through GetImage whenever its data is updated.
        viewer.DataSource = GetImage;
        return ChangeState(ViewerStateType.Empty);
    }

    public Task ChangeState(ViewerStateType newState)
    {
        // Computed before viewerState is overwritten: only a change from Importing to Idle counts
        // as a finished import, which then zooms to the crop.
        bool imported = viewerState == ViewerStateType.Importing && newState == ViewerStateType.Idle;
        viewerState = newState;
        // The periodic update timer runs only while importing.
        updateTimer.Enabled = newState == ViewerStateType.Importing;
        ViewerStyles.UpdateBackground(viewer, !state.Data.HasData());
        viewer.UpdateData(true, false);
        if (imported)
        {
            Zoom(ZoomType.Selection);
        }

        return Task.CompletedTask;
    }

    /// <summary>The engine's image in memory, as the viewer shows it: turned, then mirrored, as the crop is held.</summary>
    private BitmapSource? GetImage()
    {
        byte[]? data = state.Task.GetMemoryImage(out int width, out int height, out int channels);
        if (data == null || width == 0 || height == 0)
        {
            return null;
        }

        // Three channels are read as 24-bit RGB and any other count as 8-bit grey. The row stride
        // is width × channels, so 1000 RGB pixels give 3000 bytes per row.
        var format = channels == 3 ? PixelFormats.Rgb24 : PixelFormats.Gray8;
        var rotation = state.Settings.Current.Task.RotateFlip.GetRotationInfo();
        var transform = new TransformGroup();
        // Rotation is applied first and the horizontal mirror second, in the order the group lists
        // them.
        transform.Children.Add(new RotateTransform(rotation.DegreesRotation));
        transform.Children.Add(new ScaleTransform(rotation.Mirror ? -1 : 1, 1));
        return new TransformedBitmap(BitmapSource.Create(width, height, 96, 96, format, null, data, width * channels), transform);
    }

    private void Zoom(ZoomType zoom)
    {
        RectangleF crop = state.Settings.Current.Viewer.Crop;
        // Zooming to the selection needs a non-empty crop; otherwise, and for every other zoom
        // type, the request goes to UpdateData instead.
        if (zoom == ZoomType.Selection && !crop.IsEmpty)
        {
            viewer.ZoomToRectangleWithBorder(crop);
        }
        else
        {
            viewer.UpdateData(false, true);
        }
    }

    /// <summary>Moves every edge of the crop out (1) or in (-1) by a hundredth of the image's smaller side.</summary>
    private void ChangeCrop(int direction)
    {
        Size size = state.Data.GetDataSize();
        RectangleF crop = state.Settings.Current.Viewer.Crop;
        // Nothing changes without image data or a crop.
        if (size.IsEmpty || crop.IsEmpty)
        {
            return;
        }

        // The crop is held in rotated coordinates
        if (state.Settings.Current.Task.RotateFlip.GetRotationInfo().DegreesRotation % 180 != 0)
        {
            // At 90 or 270 degrees the bounds swap, so a 2000×3000 image gives bounds of
            // 3000×2000.
            size = new Size(size.Height, size.Width);
        }

        // The step is a hundredth of the smaller side, but at least 1. A 3000×2000 area gives 20
        // and a 50×80 area gives 1. Inflate moves each edge by the step, so width and height
        // change by twice that amount.
        float step = direction * Math.Max(1f, Math.Min(size.Width, size.Height) / 100f);
        crop.Inflate(step, step);
        // The grown crop is clipped to the image bounds. A crop that would end up under one unit
        // wide or high, or outside the image entirely, is left as it was.
        crop.Intersect(new RectangleF(0, 0, size.Width, size.Height));
        if (crop.Width < 1 || crop.Height < 1)
        {
            return;
        }

        state.Settings.Current.Viewer.Crop = crop;
        state.Update.SendSettingsUpdated(UpdateType.Setting, nameof(ViewerSettings.Crop));
    }

    private void Viewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Clicks outside align mode pass on to the viewer unhandled.
        if (!IsAligning)
        {
            return;
        }

        alignStart = e.GetPosition(viewer);
        e.Handled = true;
    }

    /// <summary>In align mode the user draws along an edge: its angle to the nearest axis becomes the alignment (clockwise).</summary>
    private void Viewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Only a release that follows a press recorded in align mode is handled.
        if (alignStart is not { } start)
        {
            return;
        }

        alignStart = null;
        e.Handled = true;
        var line = e.GetPosition(viewer) - start;
        // Drags shorter than one unit are ignored as plain clicks. This also keeps the divisor
        // below, the larger component, from being zero.
        if (line.Length < 1)
        {
            return;
        }

        // The angle is measured against the axis nearer to the drag: -atan(dy/dx) when it is
        // mostly horizontal, atan(dx/dy) when mostly vertical. For example, a drag of (100, -10)
        // gives -atan(-0.1) ≈ 0.0997 rad ≈ 5.7 degrees.
        double radians = Math.Abs(line.X) >= Math.Abs(line.Y) ? -Math.Atan(line.Y / line.X) : Math.Atan(line.X / line.Y);
        state.Settings.Current.Viewer.Alignment = (float)(radians * 180 / Math.PI);
        state.Update.SendSettingsUpdated(UpdateType.Setting, nameof(ViewerSettings.Alignment));
    }
}
