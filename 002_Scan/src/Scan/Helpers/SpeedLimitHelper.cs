/*
 * Sets the scanner's maximum move speed from the speed-limit setting, scaling the scanner's own
 * maximum by one quarter, one half or the full amount.
 */
using Scan.PropertyInterface;
using Scan.Settings;
using System.Threading.Tasks;

namespace Scan.Helpers
{
    public static class SpeedLimitHelper
    {
        public static async Task<bool> SetLimit(ScannerInterface scanner, ScanSettings current)
        {
            #region Convert the speed setting value to IPS

            // Integer division truncates: with a maximum of 30, Slow gives 7 and Medium gives 15.
            // Fast and any other enum value get the full maximum.
            int speed =( //    New: Slow   = 1/4 max speed
                        //          Med    = 1/2 max speed
                        //          Fast   = max speed
                current.SpeedLimit switch
                {
                    DataTypes.Enums.SpeedLimitType.Slow   => scanner.MaxMoveSpeedLimit1200Ips / 4,
                    DataTypes.Enums.SpeedLimitType.Medium => scanner.MaxMoveSpeedLimit1200Ips / 2,
                    _                                     => scanner.MaxMoveSpeedLimit1200Ips,
                }
            );

            #endregion

            // Returns the scanner's bool result unchanged, passing false as the second argument.
            return await scanner.SetMaxMoveSpeed1200Ips(speed, false).ConfigureAwait(true);
        }
    }
}
