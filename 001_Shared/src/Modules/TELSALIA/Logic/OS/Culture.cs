/*
 * Keeps the program's culture choices and runs code under the invariant culture on the current
 * thread, putting the previous cultures back afterwards.
 */
using System.Globalization;

namespace TELSALIA.Logic.OS
{
	public static class Culture
	{
		public static CultureInfo NeutralCulture => CultureInfo.InvariantCulture;

		/// <summary>
		/// OSCulture is read once, when the type initializes; UICulture is set at that point and
		/// again by each call to Set.
		/// </summary>
		public static CultureInfo OSCulture { get; } = CultureInfo.InstalledUICulture;

		public static CultureInfo UICulture { get; private set; } = CultureInfo.CurrentUICulture;

		/// <summary>Takes the current thread's UI culture as the program's culture.</summary>
		public static void Set()
		{
			UICulture = CultureInfo.CurrentUICulture;
		}

		/// <summary>
		/// Both the formatting culture and the UI culture are switched, and the finally block
		/// restores them even if func throws.
		/// </summary>
		public static T AsNeutral<T>(Func<T> func)
		{
			var culture = CultureInfo.CurrentCulture;
			var uiCulture = CultureInfo.CurrentUICulture;
			try
			{
				CultureInfo.CurrentCulture = NeutralCulture;
				CultureInfo.CurrentUICulture = NeutralCulture;
				return func();
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
				CultureInfo.CurrentUICulture = uiCulture;
			}
		}

		public static void AsNeutral(Action action)
		{
			AsNeutral(() => { action(); return 0; });
		}
	}
}
