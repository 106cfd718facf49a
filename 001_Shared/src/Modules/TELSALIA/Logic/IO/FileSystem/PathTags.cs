using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TELSALIA.Logic.IO.FileSystem.ExtensionMethods;

namespace TELSALIA.Logic.IO.FileSystem
{
	public enum PathTagType
	{
		Date, Time, YearWithoutCentury, Year, MonthNumeric, MonthAbbreviated, MonthFull, DayNumeric, DayAbbreviated, DayFull,
		Hour24, Hour12, Minute, Second, User, Domain, Machine, MyPictures,
	}

	public enum PathTagsError { Unknown, MultipleAutoCount, AutoCountInDirectory, EmptyTag, UnknownTag, AutoCountLimitReached, NoAutoCount }

	public class PathTagsException(PathTagsError error) : Exception(error.ToString())
	{
		public PathTagsError Error { get; } = error;
	}

	/// <summary>A counter tag is a number in angle brackets, e.g. &lt;001&gt;: its digits give the start value and the width.</summary>
	public static class PathCounterTag
	{
		/// <summary>
		/// Only digits count. "&lt;&gt;" or "&lt;x&gt;" is not a counter.
		/// </summary>
		private static readonly Regex counter = new(@"<(\d+)>");

		public static bool HasTag(string text) => counter.IsMatch(text ?? "");

		internal static MatchCollection Find(string text) => counter.Matches(text);
	}

	public static class PathTags
	{
		private static readonly Regex tag = new(@"<([^<>]*)>");

		/// <summary>Replaces the tags of <paramref name="text"/> and returns <paramref name="count"/> paths,
		/// counting up the counter tag past paths that exist already.</summary>
		public static IEnumerable<string> FormatString(string text, int count)
		{
			var now = DateTime.Now;
			// Separators that are legal in a file name: <DATE> and <TIME> make no folders and no ':'
			var format = (DateTimeFormatInfo)CultureInfo.CurrentCulture.DateTimeFormat.Clone();
			format.DateSeparator = format.TimeSeparator = "-";
			// Date, time and user tags are replaced first, so any bracketed text left must be a
			// counter or it is rejected.
			foreach (var pathTag in Enum.GetValues<PathTagType>())
				text = pathTag.Replace(text, false, now, format);

			var counters = PathCounterTag.Find(text);
			foreach (Match match in tag.Matches(text))
			{
				if (match.Groups[1].Value.Length == 0)
					throw new PathTagsException(PathTagsError.EmptyTag);
				if (!PathCounterTag.HasTag(match.Value))
					throw new PathTagsException(PathTagsError.UnknownTag);
			}

			if (counters.Count > 1)
				throw new PathTagsException(PathTagsError.MultipleAutoCount);
			if (counters.Count == 0)
			{
				// Without a counter only one path can be made.
				if (count > 1)
					throw new PathTagsException(PathTagsError.NoAutoCount);
				return [text];
			}

			var counter = counters[0];
			// The counter must sit in the file name. A separator after it means it is in a folder
			// part.
			if (text.IndexOfAny(['/', '\\'], counter.Index) >= 0)
				throw new PathTagsException(PathTagsError.AutoCountInDirectory);

			var digits = counter.Groups[1].Value;
			// The digit count sets the limit, e.g. "<007>" counts 007, 008 … 999, with max = 10^3
			// - 1.
			var max = (long)Math.Pow(10, digits.Length) - 1;
			var list = new List<string>();
			// Paths that exist already are skipped and do not count toward count. Example:
			// "scan<01>.tif", count 2, scan01 exists → scan02, scan03. Passing max throws even if
			// some paths were found.
			for (var index = long.Parse(digits, CultureInfo.InvariantCulture); list.Count < count; index++)
			{
				if (index > max)
					throw new PathTagsException(PathTagsError.AutoCountLimitReached);
				var path = text.Remove(counter.Index, counter.Length).Insert(counter.Index, index.ToString("D" + digits.Length, CultureInfo.InvariantCulture));
				if (!File.Exists(path))
					list.Add(path);
			}
			return list;
		}
	}
}
