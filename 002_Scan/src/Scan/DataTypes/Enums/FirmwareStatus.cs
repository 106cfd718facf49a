/*
 * Firmware check outcomes: OK is 0, UpdateRecommended 1 and UpdateRequired 2.
 */
namespace Scan.DataTypes.Enums
{
    public enum FirmwareStatus
    {
        OK,
        UpdateRecommended,
        UpdateRequired
    }
}
