// Stand-in for the maker's language switcher (Language.exe), which can't be had: sets the installation's
// language in the program folder's Language.ini ([Main] Code), which the program reads at its next start.
// Arguments as the program passes them: -o:<owner window> -l:<culture> -log:<file> <program folder> <calibration folder> <WIDEsystem folder>
using AMS.Profile;

var language = args.FirstOrDefault(x => x.StartsWith("-l:", StringComparison.Ordinal))?[3..];
var log = args.FirstOrDefault(x => x.StartsWith("-log:", StringComparison.Ordinal))?[5..];
var programFolder = args.FirstOrDefault(x => !x.StartsWith('-'));
if (string.IsNullOrEmpty(language) || string.IsNullOrEmpty(programFolder))
{
    return 1;
}

new Ini(Path.Combine(programFolder, "Language.ini")).SetValue("Main", "Code", language);
if (!string.IsNullOrEmpty(log))
{
    File.AppendAllText(log, $"{DateTime.Now:s} Language set to {language} in {programFolder}{Environment.NewLine}");
}
return 0;
