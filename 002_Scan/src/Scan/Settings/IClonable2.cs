/*
 * Declares a single bool-returning member, Abc, for implementers to supply.
 */
namespace Scan.Settings
{
#pragma warning disable CA1040
    public interface IClonable2
    {
        bool Abc();
    }
#pragma warning restore CA1040
}
