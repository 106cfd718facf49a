/*
 * Tests how PathTags expands the tags in a path template into one or more names, and which
 * PathTagsError each bad template raises. A counter tag such as <001> numbers the names and skips
 * files that already exist.
 */
using TELSALIA.Logic.IO.FileSystem;
using TELSALIA.Logic.IO.FileSystem.ExtensionMethods;

namespace Scan.Tests;

public class PathTagsTests : IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("pathtags").FullName;

    public void Dispose() => Directory.Delete(root, true);

    [Fact]
    public void TagsAreReplacedAndTheCounterSkipsExistingFiles()
    {
        Assert.Equal("<yyyy>", PathTagType.Year.Text());
        Assert.Equal("<USER>", PathTagType.User.Text());

        File.WriteAllText(Path.Combine(root, $"scan_{DateTime.Now:yyyy}_001.tif"), "");
        // scan_<year>_001.tif already exists, so asking for 2 names gives 002 and 003, padded to
        // the three digits of the tag.
        var names = PathTags.FormatString(Path.Combine(root, "scan_<yyyy>_<001>.tif"), 2).ToList();

        Assert.Equal([Path.Combine(root, $"scan_{DateTime.Now:yyyy}_002.tif"), Path.Combine(root, $"scan_{DateTime.Now:yyyy}_003.tif")], names);
        Assert.Equal(Environment.UserName, PathTags.FormatString("<USER>", 1).Single());
        // <DATE> expands as yyyy-MM-dd and <TIME> as HH-mm-ss.
        Assert.Matches(@"^\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d$", PathTags.FormatString("<DATE>_<TIME>", 1).Single());
    }

    [Theory]
    [InlineData("a<1>b<2>", 1, PathTagsError.MultipleAutoCount)]
    [InlineData("<01>/image", 1, PathTagsError.AutoCountInDirectory)]
    [InlineData("image<>", 1, PathTagsError.EmptyTag)]
    [InlineData("image<nothing>", 1, PathTagsError.UnknownTag)]
    [InlineData("image", 2, PathTagsError.NoAutoCount)]
    [InlineData("image<9>", 2, PathTagsError.AutoCountLimitReached)]
    public void InvalidPathsNameTheirError(string path, int count, PathTagsError error)
    {
        // ToList enumerates every name inside the lambda, so errors raised while names are
        // produced are caught too. For "image<9>" with a count of 2, a one-digit counter cannot go
        // past 9. "image" with a count of 2 has no counter to tell two names apart.
        var exception = Assert.Throws<PathTagsException>(() => PathTags.FormatString(path, count).ToList());
        Assert.Equal(error, exception.Error);
        // HasTag recognises a digit counter tag but not a date tag such as <yy>.
        Assert.True(PathCounterTag.HasTag("x<001>") && !PathCounterTag.HasTag("x<yy>"));
    }
}
