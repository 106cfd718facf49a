/*
 * Starts the application by parsing the command line, then sets up install settings, skinned
 * resources, logging, culture and system settings before it shows the main window.
 */
using System.Linq;
using System.Windows;
using Scan.DataTypes.Enums;
using Scan.Helpers;
using Scan.ResourceDictionaries;
using Scan.Settings;

namespace Scan;

public partial class App
{
    public static SkinType Skin => InstallSettings.Skin;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var arguments = CommandLineArgumentsHelper.ParseArguments(this, e);
        if (arguments.Help)
        {
            // When help was asked for, startup ends here, with no settings, logging or window set
            // up.
            return;
        }

        // A missing OEM is passed on as -1.
        InstallSettings.Initialize(arguments.OEM is { } oem ? (int)oem : -1);
        foreach (var dictionary in Resources.MergedDictionaries.OfType<SkinnedResourceDictionary>())
        {
            dictionary.UpdateSource();
        }

        LogHelper.Setup(arguments.Verbose);
        LanguageHelper.SetCulture();
        var systemSettings = SystemSettings.Deserialize();

        new MainWindow(arguments, systemSettings).Show();
    }
}
