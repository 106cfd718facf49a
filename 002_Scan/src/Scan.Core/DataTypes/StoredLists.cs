namespace Scan.DataTypes;

/// <summary>The stored output folders, as saved to and loaded from XML.</summary>
public struct StoredFolders
{
    public List<string> Folders { get; set; }
}

/// <summary>The stored e-mail addresses, as saved to and loaded from XML.</summary>
public struct StoredEmailAddresses
{
    public List<string> Addresses { get; set; }
}
