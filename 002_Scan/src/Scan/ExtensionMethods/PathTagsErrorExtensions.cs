using TELSALIA.Logic.IO.FileSystem;
using TELSALIA.Logic.OS;
using Scan.Properties;

namespace Scan.ExtensionMethods;

using CtxLog;

/// <summary>
/// Provides extension methods for the <see cref="PathTagsError"/> enum.
/// </summary>
public static class PathTagsErrorExtensions
{
    /// <summary>
    /// Retrieves the text representation of the <see cref="PathTagsError"/> enum value.
    /// Unknown values are logged.
    /// </summary>
    /// <param name="error">The <see cref="PathTagsError"/> enum value.</param>
    /// <returns>The text representation of the enum value.</returns>
    public static string Text(this PathTagsError error)
    {
        // Each known error maps to a localized resource string.
        switch (error)
        {
            case PathTagsError.MultipleAutoCount:     return Resources.PathTagsError_MultipleAutoCount;
            case PathTagsError.AutoCountInDirectory:  return Resources.PathTagsError_AutoCountInDirectory;
            case PathTagsError.EmptyTag:              return Resources.PathTagsError_EmptyTag;
            case PathTagsError.UnknownTag:            return Resources.PathTagsError_UnknownTag;
            case PathTagsError.AutoCountLimitReached: return Resources.PathTagsError_AutoCountLimitReached;
            case PathTagsError.NoAutoCount:           return Resources.PathTagsError_NoAutoCount;
            // Unmapped values are logged and fall back to ToString, so the caller still gets text
            // instead of an exception.
            default:
                Log.WriteLine(Log.Level.Error, $"Unknown error: {error}");
                return error.ToString();
        }
    }
}
