/*
 * Expands placeholder tags in path text. Text gives each tag's placeholder spelling. ReplacedText
 * gives its current value from a date and time, the environment or a special folder. Replace swaps
 * every occurrence of one tag's placeholder in a string for that value.
 */
using System;

using CtxLog;

namespace TELSALIA.Logic.IO.FileSystem.ExtensionMethods
{
	public static class PathTagTypeExtensions
	{
		/// <summary>
		/// Unknown tag values are logged and yield an empty placeholder.
		/// </summary>
		public static string Text(this PathTagType fileTag)
		{
			switch (fileTag)
			{
				case PathTagType.Date:
					return "<DATE>";

				case PathTagType.Time:
					return "<TIME>";

				case PathTagType.YearWithoutCentury:
					return "<yy>";

				case PathTagType.Year:
					return "<yyyy>";

				case PathTagType.MonthNumeric:
					return "<MM>";

				case PathTagType.MonthAbbreviated:
					return "<MMM>";

				case PathTagType.MonthFull:
					return "<MMMM>";

				case PathTagType.DayNumeric:
					return "<dd>";

				case PathTagType.DayAbbreviated:
					return "<ddd>";

				case PathTagType.DayFull:
					return "<dddd>";

				case PathTagType.Hour24:
					return "<HH>";

				case PathTagType.Hour12:
					return "<hh>";

				case PathTagType.Minute:
					return "<mm>";

				case PathTagType.Second:
					return "<ss>";

				case PathTagType.User:
					return "<USER>";

				case PathTagType.Domain:
					return "<DOMAIN>";

				case PathTagType.Machine:
					return "<MACHINE>";

				case PathTagType.MyPictures:
					return "<MYPICTURES>";

				default:
					Log.WriteLine(Log.Level.Error, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Invalid tag {0}.", fileTag));
					return "";
			}
		}

		/// <summary>
		/// Date and time tags format the given value with the given format info, so month and day
		/// names follow that culture; a null info uses the current culture. Environment and folder
		/// tags ignore the date. Any exception is logged and gives an empty value, which removes
		/// the tag from the text.
		/// </summary>
		private static string ReplacedText(this PathTagType fileTag, DateTime dateTime, System.Globalization.DateTimeFormatInfo dateTimeInfo)
		{
			try
			{
				switch (fileTag)
				{
					case PathTagType.Date:
						// In custom formats "/" and ":" are replaced by the culture's date and
						// time separators, so Date and Time output need not contain slashes or
						// colons.
						return dateTime.ToString("yyyy/MM/dd", dateTimeInfo);

					case PathTagType.Time:
						return (dateTime.ToString("HH:mm:ss", dateTimeInfo));

					case PathTagType.YearWithoutCentury:
						return dateTime.ToString("yy", dateTimeInfo);

					case PathTagType.Year:
						return dateTime.ToString("yyyy", dateTimeInfo);

					case PathTagType.MonthNumeric:
						return dateTime.ToString("MM", dateTimeInfo);

					case PathTagType.MonthAbbreviated:
						return dateTime.ToString("MMM", dateTimeInfo);

					case PathTagType.MonthFull:
						return dateTime.ToString("MMMM", dateTimeInfo);

					case PathTagType.DayNumeric:
						return dateTime.ToString("dd", dateTimeInfo);

					case PathTagType.DayAbbreviated:
						return dateTime.ToString("ddd", dateTimeInfo);

					case PathTagType.DayFull:
						return dateTime.ToString("dddd", dateTimeInfo);

					case PathTagType.Hour24:
						return dateTime.ToString("HH", dateTimeInfo);

					case PathTagType.Hour12:
						// Hour12 appends the AM/PM designator, e.g. 15:04 gives "03PM" with
						// English designators.
						return dateTime.ToString("hhtt", dateTimeInfo);

					case PathTagType.Minute:
						return dateTime.ToString("mm", dateTimeInfo);

					case PathTagType.Second:
						return dateTime.ToString("ss", dateTimeInfo);

					case PathTagType.User:
						return Environment.UserName;

					case PathTagType.Domain:
						return Environment.UserDomainName;

					case PathTagType.Machine:
						return Environment.MachineName;

					case PathTagType.MyPictures:
						return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

					default:
						Log.WriteLine(Log.Level.Error, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Invalid tag {0}.", fileTag));
						return "";
				}
			}
			catch (Exception ex)
			{
				Log.LogException(ex);
				return "";
			}
		}

		internal static string Replace(this PathTagType fileTag, string text, bool caseInsensitive, DateTime dateTime = default(DateTime), System.Globalization.DateTimeFormatInfo dateTimeInfo = null)
		{
			// Starting at position 1 with a count of -1 replaces all occurrences; text comparison
			// lets "<date>" match "<DATE>" when caseInsensitive is set. Without a dateTime, date
			// tags expand from DateTime.MinValue.
			return Microsoft.VisualBasic.Strings.Replace(text, fileTag.Text(), fileTag.ReplacedText(dateTime, dateTimeInfo), 1, -1, caseInsensitive ? Microsoft.VisualBasic.CompareMethod.Text : Microsoft.VisualBasic.CompareMethod.Binary);
		}
	}
}
