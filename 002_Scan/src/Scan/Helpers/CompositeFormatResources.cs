/*
 * Parses localized format strings from the resources once, when the class is first used, into
 * CompositeFormat objects that string.Format can reuse without reparsing them. A resource with a
 * malformed placeholder makes its parse throw during type initialization.
 */
using System.Text;
using Scan.Properties;

namespace Scan.Helpers;

public static class CompositeFormatResources
{
    public static readonly CompositeFormat DisplaySettingsWarningDialog_WarningText = CompositeFormat.Parse(Resources.DisplaySettingsWarningDialog_WarningText);

    public static readonly CompositeFormat EmailHelper_TestMailSubject = CompositeFormat.Parse(Resources.EmailHelper_TestMailSubject);

    public static readonly CompositeFormat EmailHelper_TestMailSuccessText = CompositeFormat.Parse(Resources.EmailHelper_TestMailSuccessText);

    public static readonly CompositeFormat EmailSettingsDialog_DefaultSubject = CompositeFormat.Parse(Resources.EmailSettingsDialog_DefaultSubject);

    public static readonly CompositeFormat FindIt8ReferenceDialog_InfoText = CompositeFormat.Parse(Resources.FindIt8ReferenceDialog_InfoText);

    /// <summary>
    /// The culture is not fixed here; callers pass it when formatting, as EmailHelper does with
    /// Culture.UICulture.
    /// </summary>
    public static readonly CompositeFormat KeyboardShortcut = CompositeFormat.Parse(Resources.KeyboardShortcut);

    public static readonly CompositeFormat LowDiskSpaceDialog_Text = CompositeFormat.Parse(Resources.LowDiskSpaceDialog_Text);

    public static readonly CompositeFormat SoftwareActivationDialog_DaysRunningText = CompositeFormat.Parse(Resources.SoftwareActivationDialog_DaysRunningText);
}
