/*
 * Declares the static class Runtime, which holds no members.
 */
namespace TELSALIA.Logic.OS.Utilities
{
	public static class Runtime
	{
	}
}
