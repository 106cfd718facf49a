/*
 * Holds red, green and blue balance factors, each 1.0 by default, with copy and file load and save
 * helpers; loading falls back to the defaults.
 */
using Scan.Helpers;
using System.IO;

namespace Scan.Settings
{
public class CLCBalanceSettings
    {
        /// <summary>
        /// Each access builds a new instance, so callers may change it freely.
        /// </summary>
        public static CLCBalanceSettings Default => new ()
        {
            Red = 1.0,
            Green = 1.0,
            Blue = 1.0
        };

        public double Red { get; set; } = 1.0;
        public double Green { get; set; } = 1.0;
        public double Blue { get; set; } = 1.0;

        public CLCBalanceSettings Clone() => new()
        {
            Red = Red,
            Green = Green,
            Blue = Blue,
        };

        public void Serialize(string path) => SerializationHelper.Serialize(this, path);

        /// <summary>
        /// Returns default values, all factors 1.0, when the file does not exist or the helper
        /// yields null.
        /// </summary>
        public static CLCBalanceSettings Deserialize(string path)
        {
            if (!File.Exists(path))
            {
                return Default;
            }

            return SerializationHelper.Deserialize<CLCBalanceSettings>(path) ?? Default;
        }
    }
}
