/*
 * Supplies paths to colour profiles and builds the list of scanner input profiles offered to the
 * user. Embedded is a temp-folder path, and UpdateEmbedded replaces it with a new unique name
 * after deleting the old file. The bundled scanner profiles depend on the install skin, and demo
 * scanners fall back to the Windows sRGB profile. GetScannerEntries puts the two bundled profiles,
 * labelled with descriptions read through the task, ahead of the installed profiles the task
 * reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CtxLog;
using TELSALIA.Logic.IO.FileSystem;
using TELSALIA.Logic.TaskWrapper;
using TELSALIA.Logic.TaskWrapper.Property;
using Scan.DataTypes;
using Scan.Settings;

namespace Scan.Helpers;

/// <summary>
/// Helper wrapper for Image Color Management Configuration
/// </summary>
public static class IcmHelper
{
    public static string Embedded { get; private set; } = Path.Combine(PathHelper.TempPath(), "Embedded.icc");

    public static string Adobe => Path.Combine(PathHelper.IcmPath(), "AdobeRGB1998.icc");
    public static string sRGB => Path.Combine(PathHelper.IcmWindowsPath(), "sRGB Color Space Profile.icm");

    public static string UpdateEmbedded()
    {
        FileUtility.DeleteFile(Embedded);
        // The GUID gives each call a distinct file name, so callers must read the returned or
        // current value after calling.
        Embedded = Path.Combine(PathHelper.TempPath(), $"Embedded_{Guid.NewGuid()}.icc");
        return Embedded;
    }

    public static string AutoScannerProfile(ScannerFamilyHelper scannerFamily)
    {
        if (scannerFamily.IsDemo)
            return sRGB;

        // One skin value selects its own bundled profile, and every other skin gets the second
        // one.
        string name = InstallSettings.Skin == DataTypes.Enums.SkinType.Lorbevik ? "Lorbevik SmartLF ivo 6000.icc" : "Belmetor HD Torriro 42.icc";
        return Path.Combine(PathHelper.IcmPath(), name);
    }

    public static string FadgiScannerProfile(ScannerFamilyHelper scannerFamily)
    {
        if (scannerFamily.IsDemo)
            return sRGB;

        string name = InstallSettings.Skin == DataTypes.Enums.SkinType.Lorbevik ? "Lorbevik SmartLF ivo 6000, FADGI.icc" : "Belmetor HD Torriro 42, FADGI.icc";
        return Path.Combine(PathHelper.IcmPath(), name);
    }

    private static async Task<List<ValueTextEntry<string>>> GetInstalledScannerEntries(ManagedTask task)
    {
        PropertyEnumerationResult<string> result = await task.GetPropertyEnumeration<string>("TE_IccInstalledInputProfiles").ConfigureAwait(true);
        if (result.Localized == null || result.Hardcoded == null)
            return new List<ValueTextEntry<string>>();
        if (result.Localized.Count == 0)
            return new List<ValueTextEntry<string>>();

        // Localized names become the display text and hardcoded names the stored values. The final
        // Zip pairs them by position, stops at the shorter array, and drops pairs whose value is
        // null or starts with "CB" in any case.
        string[] keys = result.Localized.ToArray();
        string[] values = result.Hardcoded.ToArray();
        // Sorts the localized names and moves the hardcoded values in step, so each value stays
        // beside its name.
        Array.Sort(keys, values);
        // Additional sorting on the keys is necessary on framework version of .NET 6 and above to handle 'ä' and '-'.
        // A sorted dictionary is insufficient since some scanner names are duplicate and can't coexist or else mismatch occurs.
        Array.Sort(keys);

        // Create list of value/text entries.
        return keys.Zip(values, (key, value) => new ValueTextEntry<string> { Value = value, Text = key }).Where(x => x.Value != null && !x.Value.StartsWith("CB", StringComparison.OrdinalIgnoreCase)).ToList();
    }

    private static async Task<List<ValueTextEntry<string>>> GetProgramScannerEntries(ManagedTask task, ScannerFamilyHelper scannerFamily)
    {
        string filenameAuto = IcmHelper.AutoScannerProfile(scannerFamily);
        string filenameFadgi = IcmHelper.FadgiScannerProfile(scannerFamily);

        Tuple<Ctx.Errors.CtxResult, string> resultAuto = await task.GetIccDescription(filenameAuto, 256).ConfigureAwait(true);
        Tuple<Ctx.Errors.CtxResult, string> resultFadgi = await task.GetIccDescription(filenameFadgi, 256).ConfigureAwait(true);
        Log.WriteLine(Log.Level.Notice, $"scannerFamily: {scannerFamily}, filenameAuto: {filenameAuto}, resultAuto.Item1: {resultAuto.Item1}, resultAuto.Item1: {resultAuto.Item2}");
        Log.WriteLine(Log.Level.Notice, $"scannerFamily: {scannerFamily}, filenameFadgi: {filenameFadgi}, resultFadgi.Item1: {resultFadgi.Item1}, resultFadgi.Item1: {resultFadgi.Item2}");

        // Each entry uses the profile path as its value and the returned description as its text,
        // whatever result code the lookup gave.
        return new List<ValueTextEntry<string>>(2)
        {
            new ValueTextEntry<string> { Value = filenameAuto, Text = resultAuto.Item2 },
            new ValueTextEntry<string> { Value = filenameFadgi, Text = resultFadgi.Item2 },
        };
    }

    public static async Task<List<ValueTextEntry<string>>> GetScannerEntries(ManagedTask task, ScannerFamilyHelper scannerFamily)
    {
        // Add scanner profiles that are bundled with the program. Order here is important,
        // as the sorting functions won't sort anything starting with "_".
        List<ValueTextEntry<string>> programEntries = await GetProgramScannerEntries(task, scannerFamily).ConfigureAwait(true);

        // Add the installed profiles. 
        List<ValueTextEntry<string>> installedEntries = await IcmHelper.GetInstalledScannerEntries(task).ConfigureAwait(true);
        // Union keeps the program entries first and drops any installed entry equal to one already
        // taken, under ValueTextEntry's equality.
        return programEntries.Union(installedEntries).ToList();
    }
}
