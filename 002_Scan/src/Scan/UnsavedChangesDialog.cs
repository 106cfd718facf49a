using CtxLog;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.Properties;
using Scan.State;
using StyledXamlCSharpLib;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Scan
{
    /// <summary>
    /// Delegates and helper functions for showing a MessageBox warning the user about unsaved settings.
    /// </summary>
    public static class UnsavedChangesDialog
    {
        /// <summary>
        /// Gets or sets if the program should warn the user when attempting to close the program.
        /// </summary>
        public static bool AllowCloseProgramWarning { get; set; } = true;

        /// <summary>
        /// Showing the appropriate unsaved changes message box that asks if the user wants to save before proceeding. If there are no loaded data or unexported settings it will just return Proceed.
        /// </summary>
        /// <param name="dialogType">The type of Unsaved Changes Dialog to show.</param>
        /// <param name="state">The program shared state.</param>
        /// <returns>The choice the user made, or Proceed when there is nothing to save.</returns>
        public static UnsavedChangesDialogResult Show(UnsavedChangesDialogType dialogType, SharedState state)
        {
            // Unknown dialog types fall through to Cancel rather than Proceed, so an unmapped
            // action is blocked instead of running without the save prompt.
            switch (dialogType)
            {
                case UnsavedChangesDialogType.CloseImage:
                    return ShowCloseImage(state);
                case UnsavedChangesDialogType.OpenFile:
                    return ShowOpenFile(state);
                case UnsavedChangesDialogType.Scan:
                    return ShowScan(state);
                case UnsavedChangesDialogType.SendEmail:
                    return ShowSendEmail(state);
                case UnsavedChangesDialogType.Sleep:
                    return ShowSleep(state);
                case UnsavedChangesDialogType.Shutdown:
                    return ShowShutdown(state);
                case UnsavedChangesDialogType.CloseProgram:
                    return ShowCloseProgram(state);
                default:
                    Log.WriteLine(Log.Level.Detail, $"Unhandled dialog type: {dialogType}");
                    return UnsavedChangesDialogResult.Cancel;
            }
        }

        private static UnsavedChangesDialogResult ShowCloseImage(SharedState state)
        {
            return Show(state, Resources.UnsavedChangesDialog_CloseImageText, Resources.Button_SaveAndCloseImage, Resources.Button_Close, false);
        }

        private static UnsavedChangesDialogResult ShowOpenFile(SharedState state)
        {
            return Show(state, Resources.UnsavedChangesDialog_OpenFileText, Resources.Button_SaveAndOpen, Resources.Button_Open, false);
        }

        private static UnsavedChangesDialogResult ShowScan(SharedState state)
        {
            // Scan is the only dialog that passes true for ignoreOutputFile to the
            // unexported-settings check.
            return Show(state, Resources.UnsavedChangesDialog_ScanText, Resources.Button_SaveAndScan, Resources.Button_Scan, true);
        }

        private static UnsavedChangesDialogResult ShowSendEmail(SharedState state)
        {
            return Show(state, Resources.UnsavedChangesDialog_SendEmailText, Resources.Button_SaveAndSend, Resources.Button_Send, false);
        }

        private static UnsavedChangesDialogResult ShowSleep(SharedState state)
        {
            return Show(state, Resources.UnsavedChangesDialog_SleepText, Resources.Button_SaveAndSleep, Resources.Button_Sleep, false);
        }

        private static UnsavedChangesDialogResult ShowShutdown(SharedState state)
        {
            return Show(state, Resources.UnsavedChangesDialog_ShutDownText, Resources.Button_SaveAndShutDown, Resources.Button_ShutDown, false);
        }

        private static UnsavedChangesDialogResult ShowCloseProgram(SharedState state)
        {
            // When the warning is switched off, closing proceeds without checking loaded data or
            // unexported settings.
            return AllowCloseProgramWarning ? Show(state, Resources.UnsavedChangesDialog_CloseProgramText, Resources.Button_SaveAndExit, Resources.Button_Exit, false) : UnsavedChangesDialogResult.Proceed;
        }

        /// <summary>
        /// memberName is filled in by the compiler with the calling method's name, such as
        /// ShowScan, and is used only for the log line.
        /// </summary>
        private static UnsavedChangesDialogResult Show(SharedState state, string description, string saveAndProceedButtonText, string proceedButtonText, bool ignoreOutputFile, [CallerMemberName] string memberName = "")
        {
            // No dialog is shown unless data is loaded and settings are unexported. HasData is
            // checked first, so Has16BitInput is only evaluated when data exists.
            if (!state.Data.HasData() || !state.Settings.HasUnexportedSettings(state.Data.Has16BitInput(), ignoreOutputFile))
            {
                return UnsavedChangesDialogResult.Proceed;
            }

            Log.WriteLine(Log.Level.Info, $"Save needed, called from {memberName}");

            // The custom labels are set just before Show so they go with this box. Yes carries
            // save-and-proceed and No carries plain proceed, which must stay in step with
            // ToUnsavedChangesDialogResult.
            StyledMessageBox.OneTimeButtonTexts = new CustomButtonTexts() { Yes = saveAndProceedButtonText, No = proceedButtonText };

            return ToUnsavedChangesDialogResult(StyledMessageBox.Show(description, Resources.UnsavedChangesDialog_Title, MessageBoxButton.YesNoCancel));
        }

        /// <summary>
        /// Maps the Yes/No/Cancel box back onto the dialog's own result values.
        /// </summary>
        private static UnsavedChangesDialogResult ToUnsavedChangesDialogResult(MessageBoxResult result)
        {
             switch (result)
            {
                case MessageBoxResult.Yes:
                    // Yes = Save and proceed
                    return UnsavedChangesDialogResult.SaveAndProceed;
                case MessageBoxResult.No:
                    // No = Proceed without saving
                    return UnsavedChangesDialogResult.Proceed;
                case MessageBoxResult.Cancel:
                    // Cancel = Cancel the action
                    return UnsavedChangesDialogResult.Cancel;
                // Any other result, such as None, is logged and treated as Cancel so the pending
                // action does not run.
                default:
                    Log.WriteLine(Log.Level.Detail, $"Unhandled result: {result}");
                    return UnsavedChangesDialogResult.Cancel;
            }
        }
    }
}
