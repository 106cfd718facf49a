/*
 * Produces localized unit labels and size strings for the three measurement units, falling back to
 * the enum name after logging when a unit is unknown.
 */
using CtxLog;
using Scan.DataTypes.Enums;
using Scan.Properties;

namespace Scan.ExtensionMethods;

public static class UnitTypeExtensions
{
  public static string Text(this UnitType unit)
  {
    switch (unit)
    {
      case UnitType.mm:
        return Resources.UnitType_mm;
      case UnitType.cm:
        return Resources.UnitType_cm;
      case UnitType.inch:
        return Resources.UnitType_inch;
      default:
        Log.WriteLine(Log.Level.Error, $"Unknown unit: {unit}");
        return unit.ToString();
    }
  }

  public static string FormatSize2D(this UnitType unit, float width, float height)
  {
    // The unit label appears once, after both numbers, each formatted by FormatAutoDecimals and
    // separated by " x ".
    return $"{width.FormatAutoDecimals()} x {height.FormatAutoDecimals()} {unit.Text()}";
  }

  public static string FormatSize1D(this UnitType unit, float length)
  {
    return length.FormatAutoDecimals() + " " + unit.Text();
  }
}
