/*
 * Reverses the byte order of 16-bit and 32-bit unsigned integers with masks and shifts, for
 * example turning 0x1234 into 0x3412.
 */
using System.Runtime.CompilerServices;

namespace Scan.Helpers;

public static class ByteOrderHelper
{
    public static ushort Swap(ushort input)
    {
        return (ushort)(((input & 0xFF) << 8) | ((input & 0xFF00) >> 8));
    }

    public static uint Swap(uint input)
    {
        return (input & 0xFF) << 24 |
               (input & 0xFF00) << 8 |
               (input & 0xFF0000) >> 8 |
               (input & 0xFF000000) >> 24;
    }
}
