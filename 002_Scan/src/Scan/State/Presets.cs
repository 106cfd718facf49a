/*
 * Loads scan presets from a predefined folder and a user folder and caches each list after the
 * first read. Predefined preset names are replaced with localized strings where a resource exists.
 * Removing or renaming user presets changes files on disk and then clears the user cache, so the
 * next GetCustomPresets or Get reads the folder again; nothing here clears the predefined cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Scan.Settings;
using Scan.Helpers;
using Scan.DataTypes.Enums;

namespace Scan.State
{
    public class Presets
    {
        private string PredefinedPath { get; } = PathHelper.PresetsPath(PathType.Predefined);

        public string UserPath { get; } = PathHelper.PresetsPath(PathType.User);

        private List<TaskSettings>? predefinedPresets;

        private List<TaskSettings>? customPresets;

        public List<TaskSettings> Get()
        {
            List<TaskSettings> list = [];
            
            list.AddRange(GetPredefinedPresets());
            list.AddRange(GetCustomPresets());

            // Each source list is already sorted, but the merged list is sorted again so that
            // predefined and user presets interleave by name.
            return list.OrderBy(x => x.Preset).ToList();
        }

        public void ClearUserPresets() => customPresets = null;

        private static string LookupPresetName(string name)
        {
            try
            {
                // The preset name is used as the resource key; a missing entry or a failed lookup
                // keeps the name unchanged.
                return Properties.Resources.ResourceManager.GetString(name, TELSALIA.Logic.OS.Culture.UICulture) ?? name;
            }
            catch (Exception ex)
            {
                CtxLog.Log.WriteLine(CtxLog.Log.Level.Warning, "Unable to lookup: " + (name ?? ("null")));
                CtxLog.Log.LogException(ex);
                return name;
            }
        }

        private static List<TaskSettings> GetPresets(string path)
        {
            List<TaskSettings> ret = [];
            // Each XML file is cleaned before it is deserialized; a missing folder makes
            // Directory.GetFiles throw.
            foreach (var file in Directory.GetFiles(path, "*.xml"))
            {
                FixPreset(file);
                ret.Add(TaskSettings.Deserialize(file));
            }
            return ret;
        }

        public List<TaskSettings> GetPredefinedPresets()
        {
            if (predefinedPresets == null)
            {
                var presets = GetPresets(PredefinedPath);
                foreach (var preset in presets)
                {
                    // Names are localized before sorting, so the order follows the names shown in
                    // the UI culture.
                    preset.Preset = LookupPresetName(preset.Preset);
                }
                predefinedPresets = [.. presets.OrderBy(x => x.Preset)];
            }

            return predefinedPresets;
        }

        public List<TaskSettings> GetCustomPresets()
        {
            customPresets ??= [.. GetPresets(UserPath).OrderBy(x => x.Preset)];
            return customPresets;
        }

        // The preset file may contain an invalid null character reference.
        // Remove it and write the file back, so that future reads will not have the problem.
        private static void FixPreset(string file)
        {
            try
            {
                string text = File.ReadAllText(file);
                if (text.Contains("&#x0;", StringComparison.OrdinalIgnoreCase))
                {
                    text = text.Replace("&#x0;", "", StringComparison.OrdinalIgnoreCase);
                    File.WriteAllText(file, text);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the caller still deserializes the file as it stands.
                CtxLog.Log.LogException(ex);
            }
        }

        /// <summary>
        /// Example: the name "Photo" gives "Photo.xml" inside UserPath.
        /// </summary>
        public string GetSavePath(string name) => Path.Combine(UserPath, name + ".xml");

        public void RemoveCustom(List<string>? names)
        {
            // A null list does nothing and leaves the cache intact; otherwise each named file is
            // deleted and the cache is cleared.
            if (names == null)
            {
                return;
            }
            foreach (var name in names)
            {
                TELSALIA.Logic.IO.FileSystem.FileUtility.DeleteFile(GetSavePath(name));
            }

            ClearUserPresets();
        }

        public void RenameCustom(string sourceName, string destinationName)
        {
            string sourcePath = GetSavePath(sourceName);
            string destinationPath = GetSavePath(destinationName);
            TELSALIA.Logic.IO.FileSystem.FileUtility.MoveFile(sourcePath, destinationPath, false);
            // The moved file is read back so that its stored Preset name can be set to the new
            // name.
            var preset = TaskSettings.Deserialize(destinationPath);

            preset.Preset = destinationName;
            preset.Serialize(destinationName);

            ClearUserPresets();
        }
    }
}
