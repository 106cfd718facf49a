/*
 * Selects a printer on the task and configures it from the printer preset that best matches its
 * driver. SelectPrinter writes the printer name, then either applies the preset's properties or
 * falls back to a generic Windows driver type, and finally refreshes the printer state. Property
 * read and write errors are logged and passed to HandleErrorAsync with the GUI context instead of
 * being thrown, so the remaining steps still run.
 */
using Ctx.Errors;
using TELSALIA.Logic.IO.XML;
using TELSALIA.Logic.OS;
using TELSALIA.Logic.TaskWrapper;
using Scan.ExtensionMethods;
using Scan.State;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Scan.Helpers
{
    public static class PrinterHelper
    {
        public static async Task SelectPrinter(string name, string driver, SharedState state, SynchronizationContext guiContext)
        {
            // The name is written first so that the later refresh reads the newly chosen printer.
            await SetProperty(state.Task, state.Printer.Printer.Tag, name, guiContext).ConfigureAwait(true);

            XmlProfilePrinter? preset = state.PrinterPresets.GetBestMatch(driver);
            if (preset == null)
            {
                // Without a matching preset, only the driver type is set, to the generic Windows
                // driver value.
                await SetProperty(state.Task, "IMG_IO_P_DriverType", "Windows Printer Driver", guiContext).ConfigureAwait(true);
            }
            else
            {
                await ApplyPreset(preset, state.Task, guiContext).ConfigureAwait(true);
            }

            // Refreshing after all properties are written lets the current printer and the
            // bidirectional info reflect the preset.
            await state.Printer.UpdateCurrentPrinter().ConfigureAwait(true);
            await state.Printer.UpdateBidirInfo().ConfigureAwait(true);
        }

        private static async Task ApplyPreset(XmlProfilePrinter preset, ManagedTask task, SynchronizationContext guiContext)
        {
            // Each preset key is applied only if the task supports it and reports it writable;
            // other keys are skipped, with a warning where the check fails.
            foreach (string key in preset.PropertyKeys)
            {
                if (await IsWriteable(task, key, guiContext).ConfigureAwait(true))
                {
                    Type? type = await GetType(task, key, guiContext).ConfigureAwait(true);
                    if (type != null)
                    {
                        // The preset value is converted, with the neutral culture, to the runtime
                        // type of the property's current value, so "600" becomes 600 for an int
                        // property; a value that cannot be converted throws out of SelectPrinter.
                        var value = Convert.ChangeType(preset.Properties[key], type, Culture.NeutralCulture);
                        await SetProperty(task, key, value, guiContext).ConfigureAwait(true);
                    }
                }
            }
        }

        private static async Task<bool> IsWriteable(ManagedTask task, string key, SynchronizationContext guiContext)
        {
            if (!await task.IsPropertySupported(key).ConfigureAwait(true))
            {
                CtxLog.Log.WriteLine(CtxLog.Log.Level.Warning, "Property not supported: " + key);
                return false;
            }

            var infoResult = await task.GetPropertyInfo(key).ConfigureAwait(true);
            if (!infoResult.Result.IsOK())
            {
                CtxLog.Log.WriteLine(CtxLog.Log.Level.Warning, "Error getting property: " + key);
                infoResult.Result.HandleErrorAsync(task, guiContext);
                return false;
            }

            return infoResult.Info.writable;
        }

        private static async Task SetProperty(ManagedTask task, string key, object val, SynchronizationContext guiContext)
        {
            CtxResult result = await task.SetPropertyValue<object>(key, val).ConfigureAwait(true);
            if (!result.IsOK())
            {
                CtxLog.Log.WriteLine(CtxLog.Log.Level.Warning, $"Error setting: {key} = {val}");
                result.HandleErrorAsync(task, guiContext);
            }
        }

        /// <summary>
        /// Returns the type of the property's current value rather than a declared type, or null
        /// when reading the value fails.
        /// </summary>
        private static async Task<Type?> GetType(ManagedTask task, string key, SynchronizationContext guiContext)
        {
            var valueResult = await task.GetPropertyValue<object>(key).ConfigureAwait(true);
            if (!valueResult.Result.IsOK())
            {
                CtxLog.Log.WriteLine(CtxLog.Log.Level.Warning, "Error getting property: " + key);
                valueResult.Result.HandleErrorAsync(task, guiContext);
                return null;
            }

            return valueResult.Value.GetType();
        }
    }
}
