/*
 * Two editions: Full (0, the default) and Torriro (1).
 */
namespace Scan.DataTypes.Enums
{
    public enum EditionType
    {
        Full,
        Torriro
    }
}
