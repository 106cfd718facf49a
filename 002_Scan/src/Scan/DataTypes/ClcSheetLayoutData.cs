/*
 * Reads the calibration sheet's size and dpi from a key=value text file, and returns null when the
 * file can't be read or a value is missing or malformed.
 */
using System.Globalization;
using CtxLog;

namespace Scan.DataTypes;

/// <summary>
/// Size (inch) and scan resolution of the colour calibration sheet, read from the sheet layout file's
/// "Width=", "Height=" and "Dpi=" lines.
/// </summary>
public sealed class ClcSheetLayoutData
{
    public float Width { get; private init; }

    public float Height { get; private init; }

    public int Dpi { get; private init; }

    public static ClcSheetLayoutData? Parse(string path)
    {
        try
        {
            // Each line splits at its first '=' only, lines without one are dropped, and keys
            // match in any case, so "dpi = 300" gives the key "dpi" and the value "300".
            var values = File.ReadAllLines(path)
                .Select(x => x.Split('=', 2))
                .Where(x => x.Length == 2)
                .ToDictionary(x => x[0].Trim(), x => x[1].Trim(), StringComparer.OrdinalIgnoreCase);

            // The numbers parse with the invariant culture, so "8.5" reads as 8.5 whatever the
            // system locale is.
            return new ClcSheetLayoutData
            {
                Width = float.Parse(values["Width"], CultureInfo.InvariantCulture),
                Height = float.Parse(values["Height"], CultureInfo.InvariantCulture),
                Dpi = int.Parse(values["Dpi"], CultureInfo.InvariantCulture),
            };
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or KeyNotFoundException or FormatException)
        {
            Log.LogException(ex);
            return null;
        }
    }
}
