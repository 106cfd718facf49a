/*
 * A three-way choice; Later is 0, so it is the default value.
 */
namespace Scan.DataTypes.Enums
{
    public enum AllowPipType
    {
        Later,
        No,
        Yes
    }
}
