/*
 * Builds a WPF drawing of a QR code with error correction level Q, drawn at 10 units per module.
 */
using QRCoder;
using QRCoder.Xaml;
using System.Windows.Media;

namespace Scan.Helpers;

public static class QrHelper
{
    public static DrawingImage CreateImage(string text)
    {
        using var generator = new QRCodeGenerator();
        using QRCodeData data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q);
        return new XamlQRCode(data).GetGraphic(10);
    }
}
