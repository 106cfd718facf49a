/*
 * Seven triggers for the unsaved changes dialog, CloseImage (0) through CloseProgram (6).
 */
namespace Scan.DataTypes.Enums
{
    public enum UnsavedChangesDialogType
    {
        CloseImage,
        OpenFile,
        Scan,
        SendEmail,
        Sleep,
        Shutdown,
        CloseProgram
    }
}
