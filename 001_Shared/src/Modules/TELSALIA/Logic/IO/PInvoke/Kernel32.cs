/*
 * Asks the system for the free disk space at a path and returns the bytes available to the caller,
 * or 0 when the native call fails.
 */
using System.Runtime.InteropServices;

namespace TELSALIA.Logic.IO.PInvoke.Kernel32
{
	public static class NativeMethods
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool GetDiskFreeSpaceEx(string directoryName, out ulong freeBytesAvailable, out ulong totalNumberOfBytes, out ulong totalNumberOfFreeBytes);

		public static ulong GetDiskFreeSpaceEx(string path)
		{
			return GetDiskFreeSpaceEx(path, out var free, out _, out _) ? free : 0;
		}
	}
}
