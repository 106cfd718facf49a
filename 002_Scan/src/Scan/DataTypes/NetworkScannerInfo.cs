/*
 * Describes a scanner found on the network; every field is text and defaults to empty.
 */
namespace Scan.DataTypes;

public class NetworkScannerInfo
{
    public string IPAddress { get; set; } = "";

    public string Port { get; set; } = "";

    public string Model { get; set; } = "";

    public string ConnectionType { get; set; } = "";

    public string Name { get; set; } = "";

    public string Serial { get; set; } = "";
}
