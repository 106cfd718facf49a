namespace Scan.ExtensionMethods;

/// <summary>
/// Class providing extension methods for Nullable types
/// </summary>
public static class NullableExtensions
{
    /// <summary>
    /// Returns the value of the nullable<typeparam name="T">T</typeparam> in
    /// the <paramref name="val"/> or <paramref name="def"/> if <paramref name="val"/> is <see langword="null"/>
    /// </summary>
    /// <typeparam name="T">Any value type</typeparam>
    /// <param name="val">Nullable value</param>
    /// <param name="def">Default value</param>
    /// <returns><paramref name="val"/> or <paramref name="def"/> if <paramref name="val"/> is <see langword="null"/></returns>
    public static T Default<T>(this T? val, T def = default) where T : struct
    {
        // With no def, null yields default(T), e.g. 0 for int.
        return val ?? def;
    }
}
