/*
 * Maps each PathTagType value to its user-facing description from the localized Resources strings.
 * Values without a case are logged as errors and fall back to the enum's own name instead of
 * throwing.
 */
using TELSALIA.Logic.IO.FileSystem;
using TELSALIA.Logic.OS;
using Scan.Properties;

namespace Scan.ExtensionMethods;

using CtxLog;

/// <summary>
/// Class providing extension methods for <see cref="PathTagType"/>
/// </summary>
public static class PathTagTypeExtensions
{
    /// <summary>
    /// Retrieves the description associated with a given <see cref="PathTagType"/> value.
    /// Invalid tags are logged and returned as their string representation.
    /// </summary>
    /// <param name="pathTag">The <see cref="PathTagType"/> object.</param>
    /// <returns>The description associated with the <see cref="PathTagType"/> value.</returns>
    public static string Description(this PathTagType pathTag)
    {
        // There is one case per recognised tag, so a new PathTagType member needs both a case and
        // a resource string here, otherwise it falls into the default branch.
        switch (pathTag)
        {
            case PathTagType.Date:             return Resources.PathTagType_Date;
            case PathTagType.Time:             return Resources.PathTagType_Time;
            // The enum member and the resource name differ here: YearWithoutCentury reads
            // PathTagType_YearNoCentury.
            case PathTagType.YearWithoutCentury:    return Resources.PathTagType_YearNoCentury;
            case PathTagType.Year:             return Resources.PathTagType_Year;
            case PathTagType.MonthNumeric:     return Resources.PathTagType_MonthNumeric;
            case PathTagType.MonthAbbreviated: return Resources.PathTagType_MonthAbbreviated;
            case PathTagType.MonthFull:        return Resources.PathTagType_MonthFull;
            case PathTagType.DayNumeric:       return Resources.PathTagType_DayNumeric;
            case PathTagType.DayAbbreviated:   return Resources.PathTagType_DayAbbreviated;
            case PathTagType.DayFull:          return Resources.PathTagType_DayFull;
            case PathTagType.Hour24:           return Resources.PathTagType_Hour24;
            case PathTagType.Hour12:           return Resources.PathTagType_Hour12;
            case PathTagType.Minute:           return Resources.PathTagType_Minute;
            case PathTagType.Second:           return Resources.PathTagType_Second;
            case PathTagType.User:             return Resources.PathTagType_User;
            case PathTagType.Domain:           return Resources.PathTagType_Domain;
            case PathTagType.Machine:          return Resources.PathTagType_Machine;
            case PathTagType.MyPictures:       return Resources.PathTagType_MyPictures;
            default:
                // Returning pathTag.ToString() still yields visible text for an unmapped value. An
                // undefined value such as 42 prints as "42", and an unmapped named member prints
                // its name.
                Log.WriteLine(Log.Level.Error, string.Format(Culture.NeutralCulture, "Invalid tag {0}.", pathTag));
                return pathTag.ToString();
        }
    }
}
