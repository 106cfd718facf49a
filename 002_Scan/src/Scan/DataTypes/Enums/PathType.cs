/*
 * Path origin: Predefined (0, the default) or User (1).
 */
namespace Scan.DataTypes.Enums
{
    public enum PathType
    {
        Predefined,
        User
    }
}
