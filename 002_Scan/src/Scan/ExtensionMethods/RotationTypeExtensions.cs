using Scan.DataTypes.Enums;

namespace Scan.ExtensionMethods;

/// <summary>
/// Class providing extension methods for <see cref="RotationType"/>
/// </summary>
public static class RotationTypeExtensions
{
    /// <summary>
    /// Converts a RotationType value to its corresponding integer value.
    /// </summary>
    /// <param name="rotation">The RotationType value.</param>
    /// <returns>
    /// The integer value of the RotationType.
    /// </returns>
    public static int ToInt(this RotationType rotation)
    {
        // Returns the underlying enum value as is; no conversion to degrees happens here.
        return (int)rotation;
    }
}
