/*
 * Describes an image file: its path, format, whether it is 16-bit, resolution, size in pixels and
 * size in megabytes.
 */
using Scan.DataTypes.Enums;

namespace Scan.DataTypes;

public class FileInformation
{
    public string Path { get; set; } = "";

    public FileFormatType FileFormat { get; set; }

    public bool IsFile { get; set; }

    public bool Is16Bit { get; set; }

    public int Dpi { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public float SizeMb { get; set; }

    /// <summary>
    /// Makes a memberwise copy; every member is a value or a string, so the copy is independent.
    /// </summary>
    public FileInformation Clone() => (FileInformation)MemberwiseClone();
}
