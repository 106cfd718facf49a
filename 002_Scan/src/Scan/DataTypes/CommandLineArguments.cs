/*
 * Options from the command line; App.OnStartup passes a null OEM on as -1.
 */
using TELSALIA.Logic.OS;

namespace Scan.DataTypes;

public class CommandLineArguments
{
    public bool DemoMode { get; set; }

    public bool Verbose { get; set; }

    public bool RD { get; set; }

    public bool Help { get; set; }

    public OEMType? OEM { get; set; }
}
