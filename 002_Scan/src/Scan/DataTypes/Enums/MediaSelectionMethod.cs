/*
 * Selection methods; Source is 0, so the default is Source, not None.
 */
namespace Scan.DataTypes.Enums
{
    public enum MediaSelectionMethod
    {
        Source,
        Media,
        None
    }
}
