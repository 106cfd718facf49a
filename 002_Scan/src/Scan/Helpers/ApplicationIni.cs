using AMS.Profile;

namespace Scan.Helpers;

/// <summary>Values of the program's application.ini.</summary>
public static class ApplicationIni
{
    /// <summary>Address of the product improvement (Cobra) service: [Cobra] Uri=...</summary>
    public static string CobraUri => new Ini(PathHelper.ApplicationIniFile()).GetValue("Cobra", "Uri", "");
}
