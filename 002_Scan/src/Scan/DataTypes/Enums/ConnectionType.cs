/*
 * Connection kinds; Unsupported is 0, so an unset value reads as Unsupported.
 */
namespace Scan.DataTypes.Enums
{
    public enum ConnectionType
    {
        Unsupported,
        Usb2,
        Usb3,
        Ethernet
    }
}
