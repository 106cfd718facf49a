/*
 * Reports CtxResult errors to the log and to the user. Error texts come from the task in both
 * English and localized form. The English text goes to the log and the localized text goes to a
 * styled message box, with communication errors replaced by a fixed scanner-not-ready text. Both
 * log and box prefix the message with the result code as module and value. The public HandleError
 * variants move the work onto a given synchronization context, typically the UI thread, so the
 * message box is shown there.
 */
using System;
using System.Threading;
using System.Windows;
using Ctx.Errors;
using CtxLog;
using TELSALIA.Logic.OS;
using TELSALIA.Logic.TaskWrapper;
using TELSALIA.Logic.TaskWrapper.ErrorTexts;
using TELSALIA.Logic.TaskWrapper.ExtensionMethods;
using Scan.Properties;

namespace Scan.ExtensionMethods
{
    public static class CtxResultExtensions
    {
        /// <summary>
        /// Uses Send, so the caller blocks until the message box has been closed on the context's
        /// thread.
        /// </summary>
        public static void HandleError(this CtxResult ctxResult, ManagedTask task, SynchronizationContext context)
        {
            context.Send(
                o => HandleError(ctxResult, task),
                null);
        }

        /// <summary>
        /// Uses Post, so the caller returns at once and the error is handled later on the context's
        /// thread.
        /// </summary>
        public static void HandleErrorAsync(this CtxResult ctxResult, ManagedTask task, SynchronizationContext context)
        {
            context.Post(
                o => HandleError(ctxResult, task),
                null);
        }

        private static void HandleError(this CtxResult ctxResult, ManagedTask task)
        {
            var errorText = task.GetErrorText(ctxResult.Code);
            HandleError(ctxResult, errorText.English, errorText.Localized);
        }

        public static void HandleInitializationError(this CtxResult ctxResult)
        {
            // The English log text is read from the same resource under a neutral culture, so the
            // log stays in English while the user sees the localized text.
            string english = Culture.AsNeutral(() => Resources.CtxResultExtensions_InitializationError);
            HandleError(ctxResult, english, Resources.CtxResultExtensions_InitializationError);
        }

        /// <summary>
        /// Logs first, then shows the box. If the localized text was swapped, the swap is logged as
        /// Info so the log records both texts.
        /// </summary>
        private static void HandleError(this CtxResult ctxResult, string englishText, string localizedText)
        {
            ctxResult.WriteLog(englishText);
            var text = ChangeLocalizedText(ctxResult, localizedText);
            if (!localizedText.Equals(text, StringComparison.Ordinal))
                Log.WriteLine(Log.Level.Info, $"Changing from: {localizedText}, to: {text}");
            ctxResult.ShowMessageBox(text);
        }

        private static string ChangeLocalizedText(this CtxResult ctxResult, string localizedText)
        {
            if (ctxResult.IsCommunicationError())
                return Resources.MainWindow_ScannerNotReadyCommunicationErrorText;

            return localizedText;
        }

        public static void WriteLog(this CtxResult ctxResult, string text, bool cleanupCodeFromText = false)
        {
            var toLog = ctxResult.FormatText(text, cleanupCodeFromText);
            // Critical results are logged as warnings and all other categories as errors;
            // ShowMessageBox uses the same mapping for its icon.
            Log.WriteLine(ctxResult.Category == CtxErrorCategory.Critical ? Log.Level.Warning : Log.Level.Error, toLog);
        }

        private static void ShowMessageBox(this CtxResult ctxResult, string text)
        {
            var message = ctxResult.FormatText(text);
            var image = ctxResult.Category == CtxErrorCategory.Critical ? MessageBoxImage.Warning : MessageBoxImage.Error;
            StyledMessageBox.Show(message, "", MessageBoxButton.OK, image);
        }

        public static string CodeToText(this CtxResult ctxResult)
        {
            return $"{ctxResult.Module}-{ctxResult.Value}";
        }

        /// <summary>
        /// Prefixes text with "Module-Value". With cleanup, copies of the code already in the text
        /// are removed first. For example, code "M-5" and text "M-5: Jam" become "Jam" and then
        /// "M-5: Jam" rather than "M-5: M-5: Jam". Empty or whitespace text yields just "M-5".
        /// </summary>
        public static string FormatText(this CtxResult ctxResult, string text, bool cleanupCodeFromText = false)
        {
            if (cleanupCodeFromText)
            {
                // The form with the colon is removed before the bare code; otherwise a stray colon
                // would be left behind.
                text = text.Replace($"{ctxResult.CodeToText()}:", "", StringComparison.OrdinalIgnoreCase);
                text = text.Replace(ctxResult.CodeToText(), "", StringComparison.OrdinalIgnoreCase);
                text = text.Trim();
            }

            return string.IsNullOrWhiteSpace(text)
                ? $"{ctxResult.CodeToText()}"
                : $"{ctxResult.CodeToText()}: {text}";
        }

        /// <summary>
        /// Has the side effect of logging the English text, and returns only the localized text
        /// formatted with the code.
        /// </summary>
        public static string FormatText(this CtxResult ctxResult, ManagedTask task)
        {
            var errorTextsResult = task.GetErrorText(ctxResult.Code);

            ctxResult.WriteLog(errorTextsResult.English);

            return ctxResult.FormatText(errorTextsResult.Localized);
        }
    }
}
