// Stand-in for QRCoder.Xaml's XamlQRCode, which no served QRCoder build holds: draws the module
// matrix of the QRCoder package's QRCodeData as a WPF DrawingImage (dark modules on white).
using System.Windows;
using System.Windows.Media;

namespace QRCoder.Xaml;

public class XamlQRCode
{
    private readonly QRCodeData data;

    public XamlQRCode(QRCodeData data)
    {
        this.data = data;
    }

    public DrawingImage GetGraphic(int pixelsPerModule)
    {
        int count = data.ModuleMatrix.Count;
        var dark = new GeometryGroup();
        for (int y = 0; y < count; y++)
        {
            for (int x = 0; x < count; x++)
            {
                if (data.ModuleMatrix[y][x])
                    dark.Children.Add(new RectangleGeometry(new Rect(x * pixelsPerModule, y * pixelsPerModule, pixelsPerModule, pixelsPerModule)));
            }
        }

        var drawing = new DrawingGroup();
        drawing.Children.Add(new GeometryDrawing(Brushes.White, null, new RectangleGeometry(new Rect(0, 0, count * pixelsPerModule, count * pixelsPerModule))));
        drawing.Children.Add(new GeometryDrawing(Brushes.Black, null, dark));
        var image = new DrawingImage(drawing);
        image.Freeze();
        return image;
    }
}
