/*
 * Maps a rendering-intent choice to its localized display text. Any value other than the two
 * white-point options is logged as an error and shown by its enum name instead.
 */
using CtxLog;
using Scan.DataTypes.Enums;
using Scan.Properties;

namespace Scan.ExtensionMethods
{
    public static class ColorSpaceIntentExtensions
    {
        public static string Text(this ColorSpaceIntent intent)
        {
            switch (intent)
            {
                case ColorSpaceIntent.AdjustedWhitePoint:
                    return Resources.ColorSpaceIntent_AdjustedWhitePoint;
                case ColorSpaceIntent.AbsoluteWhitePoint:
                    return Resources.ColorSpaceIntent_AbsoluteWhitePoint;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown intent: {intent}");
                    return intent.ToString();
            }
        }
    }
}
