/*
 * The folder, file name and format chosen in a save dialog.
 */
using Scan.DataTypes.Enums;

namespace Scan.DataTypes;

public struct SaveFileDialogResult
{
    public string Folder { get; set; }

    public string Filename { get; set; }

    public FileFormatType Format { get; set; }
}
