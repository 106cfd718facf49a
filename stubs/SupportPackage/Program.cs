// Stand-in for the maker's support package tool (SupportPackage.exe), which can't be had: zips the folders
// that its settings file lists (<SupportPackage><Folder>...</Folder></SupportPackage>, environment variables
// expanded) into the output file, each folder under its own name.
// Arguments as the program passes them: <settings file> <output zip> [-silent]
using System.IO.Compression;
using System.Xml.Linq;

if (args.Length < 2)
{
    return 1;
}

var folders = XDocument.Load(args[0]).Root!.Elements("Folder")
    .Select(x => Environment.ExpandEnvironmentVariables(x.Value))
    .Where(Directory.Exists);

File.Delete(args[1]);
using var zip = ZipFile.Open(args[1], ZipArchiveMode.Create);
foreach (var folder in folders)
{
    foreach (var file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
    {
        var name = Path.Combine(Path.GetFileName(folder.TrimEnd('\\', '/')), Path.GetRelativePath(folder, file));
        using var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        using var entry = zip.CreateEntry(name.Replace('\\', '/')).Open();
        source.CopyTo(entry);
    }
}
return 0;
