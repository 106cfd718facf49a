using Scan.DataTypes;

namespace Scan.Helpers;

public static class StoredFoldersHelper
{
    private static string Path => PathHelper.StoredFoldersFile();

    /// <summary>
    /// Store the given folders at the location from PathHelper.StoredFoldersFile.
    /// </summary>
    public static void Serialize(List<string> folders)
    {
        Serialize(Path, folders);
    }

    /// <summary>
    /// Store the given folders at the given filename
    /// </summary>
    public static void Serialize(string filename, List<string> folders)
    {
        // The list is wrapped in StoredFolders, the same shape Deserialize reads back.
        StoredFolders storedFolders = new StoredFolders
        {
            Folders = folders
        };

        SerializationHelper.Serialize(storedFolders, filename);
    }

    /// <summary>
    /// Retrieve the stored folders from the file at PathHelper.StoredFoldersFile
    /// </summary>
    public static List<string> Deserialize()
    {
        // No file yet means no stored folders, so an empty list is returned.
        if (!File.Exists(Path))
        {
            return new();
        }

        return Deserialize(Path);
    }

    /// <summary>
    /// Retrieve the stored folders from the given file.
    /// Will return a new instance if file cannot be deserialized.
    /// </summary>
    public static List<string> Deserialize(string filename)
    {
        StoredFolders? folderSettings = SerializationHelper.Deserialize<StoredFolders>(filename);

        // A failed deserialization is treated like a missing file: the result is an empty list,
        // never null.
        if (folderSettings == null)
        {
            return new();
        }

        return folderSettings.Value.Folders;
    }
}
