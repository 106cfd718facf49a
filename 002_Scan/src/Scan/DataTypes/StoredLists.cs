namespace Scan.DataTypes;

/// <summary>The stored output folders, as saved to and loaded from XML; an unread file holds none.</summary>
public struct StoredFolders
{
    private List<string>? folders;

    /// <summary>
    /// A default struct holds no list. The getter stores an empty one so callers never see null.
    /// </summary>
    public List<string> Folders { get => folders ??= []; set => folders = value; }
}

/// <summary>The stored e-mail addresses, as saved to and loaded from XML; an unread file holds none.</summary>
public struct StoredEmailAddresses
{
    private List<string>? addresses;

    /// <summary>
    /// Same as Folders: the getter never returns null.
    /// </summary>
    public List<string> Addresses { get => addresses ??= []; set => addresses = value; }
}
