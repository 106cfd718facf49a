/*
 * Length units: mm (0, the default), cm (1) and inch (2).
 */
namespace Scan.DataTypes.Enums
{
    public enum UnitType
    {
        mm,
        cm,
        inch
    }
}
