/*
 * Tests one bit; for example, data 5 (binary 101) with index 2 gives true.
 */
namespace Scan.ExtensionMethods
{
    public static class IntExtensions
    {
        public static bool GetBit(this int data, int index)
        {
            return (data & (1 << index)) == (1 << index);
        }
    }
}
