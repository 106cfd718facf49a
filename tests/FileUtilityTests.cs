using TELSALIA.Logic.IO.FileSystem;

namespace Scan.Tests;

public class FileUtilityTests : IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("fileutility").FullName;

    public void Dispose() => Directory.Delete(root, true);

    [Fact]
    public void CreateCopyMoveCleanAndDeleteFolders()
    {
        var source = Path.Combine(root, "source");
        Assert.True(FileUtility.CreateFolder(source));
        Assert.False(FileUtility.CreateFolder(source));
        Directory.CreateDirectory(Path.Combine(source, "sub"));
        File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "a");

        var copy = Path.Combine(root, "copy");
        Assert.True(FileUtility.CopyFolder(source, copy));
        Assert.Equal("a", File.ReadAllText(Path.Combine(copy, "sub", "a.txt")));

        var moved = Path.Combine(root, "moved");
        Assert.True(FileUtility.MoveOrCopyFolder(copy, moved));
        Assert.False(Directory.Exists(copy));
        Assert.True(File.Exists(Path.Combine(moved, "sub", "a.txt")));

        FileUtility.CleanFolder(moved);
        Assert.Empty(Directory.GetFileSystemEntries(moved));

        Assert.True(FileUtility.RemoveFolder(source, true));
        Assert.False(FileUtility.RemoveFolder(source, true));
        Assert.False(FileUtility.RemoveFolder("", true));
    }

    [Fact]
    public void CopyMoveAndDeleteFiles()
    {
        var a = Path.Combine(root, "a.txt");
        var b = Path.Combine(root, "b.txt");
        File.WriteAllText(a, "first");
        File.WriteAllText(b, "second");

        Assert.False(FileUtility.CopyFile(a, b, false));
        Assert.True(FileUtility.CopyFile(a, b, true));
        Assert.Equal("first", File.ReadAllText(b));

        var c = Path.Combine(root, "c.txt");
        Assert.True(FileUtility.MoveFile(b, c, true));
        Assert.False(File.Exists(b));
        Assert.False(FileUtility.MoveFile(Path.Combine(root, "missing.txt"), c, true));

        FileUtility.DeleteFiles(root, "*.txt");
        Assert.Empty(Directory.GetFiles(root));
        Assert.False(FileUtility.DeleteFile(a));
    }

    [Fact]
    public void LegalNamesAccessAndFreeSpace()
    {
        Assert.True(FileUtility.IsLegalFileName(@"C:\scans\image.tif"));
        Assert.False(FileUtility.IsLegalFileName(@":image.tif"));
        Assert.False(FileUtility.IsLegalFileName(@"C:\scans\a:b.tif"));
        Assert.False(FileUtility.IsLegalFileName(null!));
        Assert.True(FileUtility.DirectoryHasReadWriteAccess(root));
        Assert.True(FileUtility.DirectoryExists(root));
        Assert.Equal(0, FileUtility.FreeSpace(""));
    }
}
