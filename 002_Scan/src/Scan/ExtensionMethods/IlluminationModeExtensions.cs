/*
 * Translates the app's IlluminationMode into the scanner task's LightCycleType, where AX and TABX
 * map to their namesakes.
 */
using Scan.DataTypes.Enums;
using TELSALIA.Logic.TaskWrapper.Scanner;

namespace Scan.ExtensionMethods
{
    public static class IlluminationModeExtensions
    {
        public static LightCycleType ToTask(this IlluminationMode mode)
        {
            switch (mode)
            {
                case IlluminationMode.AX:
                    return LightCycleType.AX;

                case IlluminationMode.TABX:
                    return LightCycleType.TABX;

                // Any other mode, including unknown values, falls back to ABX without logging.
                default:
                    return LightCycleType.ABX;
            }
        }
    }
}
