/*
 * Turns startup arguments into a CommandLineArguments value. Parse keeps only arguments starting
 * with '-' or '/', lowercases the rest with the neutral culture and sets matching flags, ignoring
 * unknown ones. When a help flag is found, ParseArguments shows a help message and asks the
 * application to shut down, but still returns the parsed arguments.
 */
using TELSALIA.Logic.OS;
using Scan.DataTypes;
using Scan.ExtensionMethods;
using System;
using System.Linq;
using System.Windows;

namespace Scan.Helpers;

public static class CommandLineArgumentsHelper
{
    public static CommandLineArguments ParseArguments(Application app, StartupEventArgs? e)
    {
        var arguments = Parse(e);

        if (!arguments.Help)
        {
            return arguments;
        }

        ShowHelp();

        // The arguments are still returned after shutdown is requested, so the caller gets Help
        // set to true and can stop its own startup.
        app.Shutdown();

        return arguments;
    }

    private static CommandLineArguments Parse(StartupEventArgs? e)
    {
        var arguments = new CommandLineArguments();

        if (e is null)
        {
            // A null event leaves every option at its default.
            return arguments;
        }

        foreach (var arg in e.Args)
        {
            if (string.IsNullOrWhiteSpace(arg))
            {
                continue;
            }

            // Blank and whitespace-only arguments were skipped above, so the argument has a first
            // character.
            var firstChar = arg.First();

            if (firstChar is not ('-' or '/'))
            {
                continue;
            }

            // Only one prefix character is removed, so "-Verbose" and "/v" match while "--verbose"
            // becomes "-verbose" and matches nothing.
            var option = arg[1..].ToLower(Culture.NeutralCulture);

            // When several OEM options are given, the last one wins because each assignment
            // overwrites the previous one.
            switch (option)
            {
                case "demo":
                case "d":
                    arguments.DemoMode = true;
                    break;

                case "verbose":
                case "v":
                    arguments.Verbose = true;
                    break;

                case "rd":
                    arguments.RD = true;
                    break;

                case "help":
                case "?":
                    arguments.Help = true;
                    break;

                case "contex":
                case "ctx":
                    arguments.OEM = OEMType.Contex;
                    break;

                case "ctr":
                case "lorbevik":
                    arguments.OEM = OEMType.Lorbevik;
                    break;
            }
        }

        return arguments;
    }

    private static void ShowHelp()
    {
        var help = new System.Text.StringBuilder();

        help.AppendLine("Valid arguments:");
        help.AppendLine("-demo (-d): Use demo scanner");
        help.AppendLine("-verbose (-v): Verbose logging");
        help.AppendLine("-rd: Show R&D options");
        help.AppendLine("-help (-?): Show this dialog");

        _ = StyledMessageBox.Show(help.ToString());
    }
}
