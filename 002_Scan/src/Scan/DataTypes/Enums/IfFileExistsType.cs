/*
 * Options for an existing file; Ask is 0 and so the default value.
 */
namespace Scan.DataTypes.Enums
{
    public enum IfFileExistsType
    {
        Ask,
        Rename,
        Overwrite
    }
}
