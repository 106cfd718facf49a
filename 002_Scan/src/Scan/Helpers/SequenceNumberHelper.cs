namespace Scan.Helpers;

/// <summary>
/// The sequence number travels to the scanner as a command parameter and comes back in the low 16 bits
/// of the laser metadata's sequence number.
/// </summary>
public static class SequenceNumberHelper
{
    public static int Encode(ushort sequenceNumber) => sequenceNumber;

    /// <summary>
    /// Keeps only the low 16 bits, e.g. 0x00030005 decodes to 5.
    /// </summary>
    public static ushort Decode(int value) => (ushort)(value & 0xFFFF);
}
