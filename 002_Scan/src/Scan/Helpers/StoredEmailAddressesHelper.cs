using Scan.DataTypes;

namespace Scan.Helpers;

public static class StoredEmailAddressesHelper
{
    private static string Path => PathHelper.StoredEmailAddressesFile();

    /// <summary>
    /// Store the given addresses at the location from PathHelper.StoredEmailAddressesFile.
    /// </summary>
    public static void Serialize(List<string> addresses)
    {
        Serialize(Path, addresses);
    }

    /// <summary>
    /// Store the given addresses at the given filename
    /// </summary>
    public static void Serialize(string filename, List<string> addresses)
    {
        // The list is wrapped in StoredEmailAddresses, the same shape Deserialize reads back.
        StoredEmailAddresses storedAddresses = new StoredEmailAddresses
        {
            Addresses = addresses
        };

        SerializationHelper.Serialize(storedAddresses, filename);
    }

    /// <summary>
    /// Retrieve the stored addresses from the file at PathHelper.StoredEmailAddressesFile
    /// </summary>
    public static List<string> Deserialize()
    {
        // A missing file, for example before any address was stored, gives an empty list instead
        // of an error.
        if (!File.Exists(Path))
        {
            return new();
        }

        return Deserialize(Path);
    }

    /// <summary>
    /// Retrieve the stored addresses from the given file.
    /// Will return a new instance if file cannot be deserialized.
    /// </summary>
    public static List<string> Deserialize(string filename)
    {
        StoredEmailAddresses? addressSettings = SerializationHelper.Deserialize<StoredEmailAddresses>(filename);

        // A null from the serializer also gives an empty list, so callers never have to handle
        // null here.
        if (addressSettings == null)
        {
            return new();
        }

        return addressSettings.Value.Addresses;
    }
}
