/*
 * Drops trailing zeros when the number is built, then compares part by part in Compare, which
 * every operator and Equals share.
 */
namespace Scan.DataTypes;

/// <summary>
/// Version numbers compared part by part; missing parts count as 0.
/// </summary>
public sealed class FirmwareVersionNumber(params uint[] parts)
{
    /// <summary>
    /// Keeps the parts up to the last non-zero one, so (1, 2, 0, 0) becomes [1, 2] and all zeros
    /// become an empty array.
    /// </summary>
    private readonly uint[] numbers = parts[..(Array.FindLastIndex(parts, x => x != 0) + 1)];

    private uint Part(int index) => index < numbers.Length ? numbers[index] : 0;

    private static int Compare(FirmwareVersionNumber? a, FirmwareVersionNumber? b)
    {
        // Null sorts below any version and two nulls are equal: null against a version gives 0 - 1
        // = -1.
        if (a is null || b is null)
            return (a is null ? 0 : 1) - (b is null ? 0 : 1);
        for (int i = 0; i < Math.Max(a.numbers.Length, b.numbers.Length); i++)
        {
            int result = a.Part(i).CompareTo(b.Part(i));
            if (result != 0)
                return result;
        }
        return 0;
    }

    public static bool operator ==(FirmwareVersionNumber? a, FirmwareVersionNumber? b) => Compare(a, b) == 0;

    public static bool operator !=(FirmwareVersionNumber? a, FirmwareVersionNumber? b) => Compare(a, b) != 0;

    public static bool operator <(FirmwareVersionNumber? a, FirmwareVersionNumber? b) => Compare(a, b) < 0;

    public static bool operator >(FirmwareVersionNumber? a, FirmwareVersionNumber? b) => Compare(a, b) > 0;

    public override bool Equals(object? obj) => obj is FirmwareVersionNumber other && this == other;

    /// <summary>
    /// Hashes the trimmed parts, so 1.2 and 1.2.0 hash alike, as their equality requires.
    /// </summary>
    public override int GetHashCode() => numbers.Aggregate(0, HashCode.Combine);
}
