/*
 * Dialog answers; SaveAndProceed is 0 and so the default value.
 */
namespace Scan.DataTypes.Enums
{
    public enum UnsavedChangesDialogResult
    {
        SaveAndProceed,
        Proceed,
        Cancel
    }
}
