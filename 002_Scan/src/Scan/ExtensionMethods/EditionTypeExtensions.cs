/*
 * Gives the display name of an edition. Torriro shows one of two fixed labels depending on
 * InstallSettings.Skin, and any other edition is logged as an error and shown as a placeholder.
 */
using CtxLog;
using Scan.DataTypes.Enums;
using Scan.Settings;

namespace Scan.ExtensionMethods
{
    public static class EditionTypeExtensions
    {
        public static string Text(this EditionType edition)
        {
            switch (edition)
            {
                case EditionType.Torriro:
                    return InstallSettings.Skin == SkinType.Belmetor ? "APEI" : "SOLTEBEX";
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown edition: {edition}");
                    return "????";
            }
        }
    }
}
