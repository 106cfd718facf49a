/*
 * Pairs task settings with viewer settings for one history entry. Default and Clone build new
 * sub-objects rather than sharing them. The two comparisons differ only in which task comparison
 * they call, and both require the viewers' post-scan settings to match.
 */
namespace Scan.Settings
{
    public class HistorySettings
    {
        public static HistorySettings Default
        {
            get
            {
                return new HistorySettings
                {
                    Task = TaskSettings.Default,
                    Viewer = ViewerSettings.Default,
                };
            }
        }

        public TaskSettings Task { get; set; } = TaskSettings.Default;

        public ViewerSettings Viewer { get; set; } = ViewerSettings.Default;

        public HistorySettings Clone()
        {
            return new HistorySettings
            {
                Task = Task.Clone(),
                Viewer = Viewer.Clone()
            };
        }

        /// <summary>
        /// Passes both flags straight to the task comparison; the viewer comparison takes neither
        /// flag.
        /// </summary>
        public bool PostScanSettingsEquals(HistorySettings other, bool has16BitInput, bool ignoreOutputFile)
        {
            return Task.PostScanPresetSettingsEquals(other.Task, has16BitInput, ignoreOutputFile) &&
                   Viewer.PostScanSettingsEquals(other.Viewer);
        }

        /// <summary>
        /// Uses the task's full preset comparison in place of the post-scan one, and has no flag
        /// for ignoring the output file.
        /// </summary>
        public bool HistorySettingsEquals(HistorySettings other, bool has16BitInput)
        {
            return Task.PresetEquals(other.Task, has16BitInput) &&
                   Viewer.PostScanSettingsEquals(other.Viewer);
        }
    }
}
