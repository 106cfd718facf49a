using System.Linq;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;

namespace Scan.ExtensionMethods;

/// <summary>
/// Provides extension methods for the RGBQUAD array.
/// </summary>
public static class RGBQUADArrayExtensions
{
    /// <summary>
    /// Converts an array of RGBQUAD objects to a string representation.
    /// </summary>
    /// <param name="arr">The array of RGBQUAD objects.</param>
    /// <returns>The string representation of the RGBQUAD array.</returns>
    public static string Text(this RGBQUAD[] arr)
    {
        // Only red, green and blue are written, with no separator between pixels, e.g.
        // "(255,0,0)(0,0,255)". An empty array gives an empty string.
        var pixels = arr.Select(x => $"({x.rgbRed},{x.rgbGreen},{x.rgbBlue})");
        return string.Join("", pixels);
    }
}
