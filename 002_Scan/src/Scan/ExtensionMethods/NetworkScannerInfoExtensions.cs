using System;
using Scan.DataTypes;

namespace Scan.ExtensionMethods;

/// <summary>
/// Class providing extension methods for <see cref="NetworkScannerInfo"/>
/// </summary>
public static class NetworkScannerInfoExtensions
{
    /// <summary>
    /// Converts the given <paramref name="info"/> to displayable string
    /// </summary>
    /// <param name="info">Scanner info object</param>
    /// <returns>Displayable string of the scanner info</returns>
    public static string ShownText(this NetworkScannerInfo info)
    {
        // Produces two lines: the name, then the model followed by the IP address in parentheses.
        return info.Name + Environment.NewLine + info.Model + " ("+info.IPAddress+")";
    }
}
