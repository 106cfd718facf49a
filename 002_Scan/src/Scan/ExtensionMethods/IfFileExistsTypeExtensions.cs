/*
 * Maps each IfFileExistsType to its localized display string from the resources.
 */
using CtxLog;
using Scan.DataTypes.Enums;
using Scan.Properties;

namespace Scan.ExtensionMethods
{
    public static class IfFileExistsTypeExtensions
    {
        public static string Text(this IfFileExistsType fileExists)
        {
            switch (fileExists)
            {
                case IfFileExistsType.Ask:
                    return Resources.IfFileExistType_Ask;
                case IfFileExistsType.Rename:
                    return Resources.IfFileExistType_Rename;
                case IfFileExistsType.Overwrite:
                    return Resources.IfFileExistType_Overwrite;
                // Any value other than the three known cases is logged as an error and shown with
                // the Ask text, so the UI still gets a label.
                default:
                    Log.Error($"Unknown if file exists: {fileExists}");
                    return Resources.IfFileExistType_Ask;
            }
        }
    }
}
