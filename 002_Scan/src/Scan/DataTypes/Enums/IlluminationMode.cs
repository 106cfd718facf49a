/*
 * A is 0 and AX is 1, while TABX is set explicitly to 3, leaving 2 unnamed.
 */
namespace Scan.DataTypes.Enums
{
    public enum IlluminationMode
    {
        A,
        AX,
        TABX = 3
    }
}
