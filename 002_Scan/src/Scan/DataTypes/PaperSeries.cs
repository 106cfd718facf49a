/*
 * A set of named paper sizes, each in its own units, with flags for automatic width and length;
 * the set is saved and loaded through SerializationHelper.
 */
using Scan.DataTypes.Enums;
using Scan.Helpers;

namespace Scan.DataTypes;

public class PaperSize
{
    public string Name { get; set; } = "";

    public UnitType Units { get; set; }

    public float Width { get; set; }

    public float Length { get; set; }

    public bool AutoWidth { get; set; }

    public bool AutoLength { get; set; }
}

public class PaperSeries
{
    public List<PaperSize> Sizes { get; set; } = [];

    public static PaperSeries Empty => new();

    public void Serialize(string path) => SerializationHelper.Serialize(this, path);

    /// <summary>
    /// When the file yields null, a new empty series is returned instead.
    /// </summary>
    public static PaperSeries Deserialize(string path) => SerializationHelper.Deserialize<PaperSeries>(path) ?? Empty;
}
