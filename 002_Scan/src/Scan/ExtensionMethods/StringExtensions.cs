/*
 * Converts user-entered strings into numbers, firmware versions and text usable for files, and
 * checks raw input character by character. The Parse methods catch any exception, log the text and
 * the exception, and return null instead of throwing. The filename and path helpers build their
 * invalid-character sets from the platform's Path lists. The "OrTag" variants take '<' and '>' out
 * of those sets so placeholders such as "<x>" survive, and RemoveTags strips such spans
 * afterwards. SanitizePath and SanitizeFileName keep every character and replace each invalid one
 * with a hex escape.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using CtxLog;
using TELSALIA.Logic.OS;
using Scan.DataTypes;

namespace Scan.ExtensionMethods;

public static class StringExtensions
{
  /// <summary>
  /// Parses with Culture.UICulture. Null, empty, malformed or out-of-range text logs an error and
  /// yields null instead of throwing.
  /// </summary>
  public static int? ParseInt(this string text)
  {
    try
    {
      return int.Parse(text, Culture.UICulture);
    }
    catch (Exception e)
    {
      // The "<null>" substitute keeps the log line readable when text is null.
      Log.WriteLine(Log.Level.Error, $"Error parsing: {text ?? "<null>"}");
      Log.LogException(e);
      return null;
    }
  }

  public static float? ParseFloat(this string text)
  {
    try
    {
      return float.Parse(text, Culture.UICulture);
    }
    catch (Exception e)
    {
      Log.WriteLine(Log.Level.Error, $"Error parsing: {text ?? "<null>"}");
      Log.LogException(e);
      return null;
    }
  }

  public static double? ParseDouble(this string text)
  {
    try
    {
      return double.Parse(text, Culture.UICulture);
    }
    catch (Exception e)
    {
      Log.WriteLine(Log.Level.Error, $"Error parsing: {text ?? "<null>"}");
      Log.LogException(e);
      return null;
    }
  }

  /// <summary>
  /// Copies the platform's invalid filename characters except '&lt;' and '&gt;', so tag
  /// placeholders pass. A new array is built on every call.
  /// </summary>
  private static char[] GetInvalidFileNameOrTagChars()
  {
    List<char> invalidChars = Path.GetInvalidFileNameChars().ToList();
    invalidChars.Remove('<');
    invalidChars.Remove('>');
    return invalidChars.ToArray();
  }

  private static char[] GetInvalidPathOrTagChars()
  {
    List<char> invalidChars = Path.GetInvalidPathChars().ToList();
    invalidChars.Remove('<');
    invalidChars.Remove('>');
    return invalidChars.ToArray();
  }

  public static string ParseFilenameOrTag(this string? text)
  {
    if (text is null)
    {
      return "";
    }

    char[] invalid = GetInvalidFileNameOrTagChars();

    // Drops invalid characters instead of rejecting the string, e.g. "a\0b" becomes "ab" while
    // "<x>" stays intact.
    return string.Join("", text.Where(x => !invalid.Contains(x)));
  }

  public static string ParsePathOrTag(this string? text)
  {
    if (text is null)
    {
      return "";
    }

    char[] invalid = GetInvalidPathOrTagChars();

    return string.Join("", text.Where(x => !invalid.Contains(x)));
  }

  /// <summary>
  /// Checks characters only. Empty text returns true, and any Unicode decimal digit counts.
  /// </summary>
  public static bool IsUIntInput(this string text)
  {
    return text.All(char.IsDigit);
  }

  public static bool IsIntInput(this string text)
  {
    // '-' may appear anywhere and repeatedly, so "1-2" passes here; ParseInt does the actual
    // conversion.
    return text.All(x => char.IsDigit(x) || x == '-');
  }

  public static bool IsDecimalInput(this string text)
  {
    // Only the first character of the current UI culture's decimal separator is accepted, e.g. ','
    // where that is the separator.
    char separator = CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator[0];
    return text.All(x => char.IsDigit(x) || x == '-' || x == separator);
  }

  public static bool IsFilenameOrTagInput(this string? text)
  {
    if (text is null)
    {
      // Null counts as valid input, as in every Is*Input helper here that accepts a nullable
      // string.
      return true;
    }

    char[] invalidChars = GetInvalidFileNameOrTagChars();

    return text.IndexOfAny(invalidChars) < 0;
  }

  /// <summary>
  /// Unlike IsPathOrTagInput, this uses the full platform list, so '&lt;' and '&gt;' are rejected
  /// whenever that list contains them.
  /// </summary>
  public static bool IsPathInput(this string? text)
  {
    if (text is null)
    {
      return true;
    }

    char[] invalidChars = Path.GetInvalidPathChars();

    return text.IndexOfAny(invalidChars) < 0;
  }

  public static bool IsPathOrTagInput(this string? text)
  {
    if (text is null)
    {
      return true;
    }

    char[] invalidChars = GetInvalidPathOrTagChars();

    return text.IndexOfAny(invalidChars) < 0;
  }

  public static bool IsLetterOrDigitInput(this string? text)
  {
    if (text is null)
    {
      return true;
    }

    return text.All(char.IsLetterOrDigit);
  }

  public static string RemoveTags(this string text)
  {
    // Removes each span of '<' to '>' that has no angle bracket inside, e.g. "scan_<date>.tif"
    // becomes "scan_.tif".
    const string pattern = @"<[^<>]*>";
    return Regex.Replace(text, pattern, "");
  }

  /// <summary>
  /// Validity follows MailAddress: any text it constructs without throwing counts as an email, and
  /// null or empty text returns false.
  /// </summary>
  public static bool IsEmail(this string text)
  {
    try
    {
      _ = new MailAddress(text);
      return true;
    }
    catch
    {
      return false;
    }
  }

  public static string FormatHardwareId(this string text)
  {
    // Cuts the text into 4-character groups joined by '-'. For example, "ABCD1234EF" has 10 / 4 =
    // 2 groups, giving "ABCD-1234", and the leftover "EF" is not included.
    IEnumerable<string> subvalues = Enumerable.Range(0, text.Length / 4).Select(x => text.Substring(x * 4, 4));
    return string.Join("-", subvalues);
  }

  public static string SanitizePath(this string text)
  {
    string replacement = text;

    foreach (char invalidChar in Path.GetInvalidPathChars())
    {
      // Each invalid character becomes "0x" plus its lowercase hex code, e.g. '\0' becomes "0x0"
      // and a listed character with code 31 becomes "0x1f".
      replacement = replacement.Replace($"{invalidChar}", $"0x{(int)invalidChar:x}", StringComparison.Ordinal);
    }

    return replacement;
  }

  public static string SanitizeFileName(this string text)
  {
    string replacement = text;

    foreach (char invalidChar in Path.GetInvalidFileNameChars())
    {
      replacement = replacement.Replace($"{invalidChar}", $"0x{(int)invalidChar:x}", StringComparison.Ordinal);
    }

    return replacement;
  }

  public static FirmwareVersionNumber? ParseVersion(this string text)
  {
    try
    {
      // Splits on '.' and '-' and parses each part as uint with the neutral culture, so "1.2-3"
      // gives {1, 2, 3}. An empty or non-numeric part, as in "1..2", throws and yields null.
      return new(text.Split(".-".ToCharArray()).Select(x => uint.Parse(x, Culture.NeutralCulture)).ToArray());
    }
    catch (Exception e)
    {
      Log.WriteLine(Log.Level.Error, $"Error parsing: {text}");
      Log.LogException(e);
      return null;
    }
  }
}
