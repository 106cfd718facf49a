/*
 * Exercises FileUtility's folder and file helpers in a per-test temp folder by checking their bool
 * results. These are true when the operation took place and false when the target already existed,
 * was missing or was empty.
 */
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
        // Creating a folder that already exists returns false.
        Assert.False(FileUtility.CreateFolder(source));
        Directory.CreateDirectory(Path.Combine(source, "sub"));
        File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "a");

        var moved = Path.Combine(root, "moved");
        // The move removes the source and keeps nested folders and files.
        Assert.True(FileUtility.MoveOrCopyFolder(source, moved));
        Assert.False(Directory.Exists(source));
        Assert.True(File.Exists(Path.Combine(moved, "sub", "a.txt")));

        // CleanFolder empties the folder but leaves the folder itself in place.
        FileUtility.CleanFolder(moved);
        Assert.Empty(Directory.GetFileSystemEntries(moved));

        Assert.True(FileUtility.RemoveFolder(moved, true));
        // A second removal and an empty path both return false instead of throwing.
        Assert.False(FileUtility.RemoveFolder(moved, true));
        Assert.False(FileUtility.RemoveFolder("", true));
    }

    [Fact]
    public void CopyMoveAndDeleteFiles()
    {
        var a = Path.Combine(root, "a.txt");
        var b = Path.Combine(root, "b.txt");
        File.WriteAllText(a, "first");
        File.WriteAllText(b, "second");

        // Copying onto an existing file fails without overwrite; with overwrite, the target's
        // content is replaced.
        Assert.False(FileUtility.CopyFile(a, b, false));
        Assert.True(FileUtility.CopyFile(a, b, true));
        Assert.Equal("first", File.ReadAllText(b));

        var c = Path.Combine(root, "c.txt");
        Assert.True(FileUtility.MoveFile(b, c, true));
        Assert.False(File.Exists(b));
        // Moving a file that does not exist returns false.
        Assert.False(FileUtility.MoveFile(Path.Combine(root, "missing.txt"), c, true));

        Assert.True(FileUtility.DeleteFile(a));
        Assert.False(FileUtility.DeleteFile(a));
    }
}
