// Stand-in for the maker's GS.GUI.Viewer image viewer control (a renderer): a plain WPF element
// that draws the bitmap its data source gives, on the set background colour, with zoom and pan.
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GS.GUI.Viewer.Tools;
using RectangleF = System.Drawing.RectangleF;

namespace GS.GUI.Viewer;

public class MemoryViewer : FrameworkElement
{
    private BitmapSource? image;
    private DateTime lastLoad = DateTime.MinValue;
    private Point offset;
    private Point? dragStart;

    public MemoryViewer()
    {
        Setup = new ViewerSetup(InvalidateVisual);
        ClipToBounds = true;
    }

    public event EventHandler? ZoomChanged;

    public ViewerSetup Setup { get; }

    public ViewerTools Tools { get; } = new();

    public int SizeChangeBehavior { get; set; }

    public float ZoomMinimum { get; set; } = .001f;

    public float ZoomMaximum { get; set; } = 10f;

    public TimeSpan DefaultSleepBetweenUpdates => TimeSpan.Zero;

    public TimeSpan SleepBetweenUpdates { get; set; }

    public Func<BitmapSource?>? DataSource { get; set; }

    public float Zoom
    {
        get => Setup.Sizes.Zoom;
        set => SetZoom(value, new Point(ActualWidth / 2, ActualHeight / 2));
    }

    public void UpdateData(bool reload, bool fit)
    {
        if (reload && DataSource != null && DateTime.UtcNow - lastLoad >= SleepBetweenUpdates)
        {
            image = DataSource();
            lastLoad = DateTime.UtcNow;
        }

        if (fit && image != null)
            ZoomRectangle(new RectangleF(0, 0, image.PixelWidth, image.PixelHeight));

        InvalidateVisual();
    }

    public void ZoomRectangle(RectangleF rect)
    {
        if (rect.Width <= 0 || rect.Height <= 0 || ActualWidth <= 0 || ActualHeight <= 0)
            return;

        float zoom = Clamp((float)Math.Min(ActualWidth / rect.Width, ActualHeight / rect.Height));
        offset = new Point(rect.X + rect.Width / 2 - ActualWidth / 2 / zoom, rect.Y + rect.Height / 2 - ActualHeight / 2 / zoom);
        ApplyZoom(zoom);
    }

    protected override void OnRender(DrawingContext dc)
    {
        System.Drawing.Color c = Setup.Colors.Background;
        dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B)), null, new Rect(RenderSize));
        if (image == null)
            return;

        double zoom = Zoom;
        dc.DrawImage(image, new Rect(-offset.X * zoom, -offset.Y * zoom, image.PixelWidth * zoom, image.PixelHeight * zoom));
    }

    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
        SetZoom(Zoom * (e.Delta > 0 ? 1.25f : 0.8f), e.GetPosition(this));
        e.Handled = true;
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        dragStart = e.GetPosition(this);
        CaptureMouse();
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (dragStart is not Point start)
            return;

        Point now = e.GetPosition(this);
        offset.Offset((start.X - now.X) / Zoom, (start.Y - now.Y) / Zoom);
        dragStart = now;
        InvalidateVisual();
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        dragStart = null;
        ReleaseMouseCapture();
    }

    private float Clamp(float zoom) => Math.Clamp(zoom, ZoomMinimum, ZoomMaximum);

    private void SetZoom(float zoom, Point fixedPoint)
    {
        zoom = Clamp(zoom);
        offset.Offset(fixedPoint.X / Zoom - fixedPoint.X / zoom, fixedPoint.Y / Zoom - fixedPoint.Y / zoom);
        ApplyZoom(zoom);
    }

    private void ApplyZoom(float zoom)
    {
        bool changed = zoom != Setup.Sizes.Zoom;
        Setup.Sizes.Zoom = zoom;
        InvalidateVisual();
        if (changed)
            ZoomChanged?.Invoke(this, EventArgs.Empty);
    }
}

public class ViewerSetup
{
    internal ViewerSetup(Action changed)
    {
        Colors = new ViewerColors(changed);
    }

    public ViewerColors Colors { get; }

    public ViewerSizes Sizes { get; } = new();
}

public class ViewerColors
{
    private readonly Action changed;
    private System.Drawing.Color background = System.Drawing.Color.Gray;

    internal ViewerColors(Action changed)
    {
        this.changed = changed;
    }

    public System.Drawing.Color Background
    {
        get => background;
        set
        {
            background = value;
            changed();
        }
    }
}

public class ViewerSizes
{
    public float Zoom { get; internal set; } = 1f;
}
