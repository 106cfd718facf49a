/*
 * Wraps the Windows networking calls that connect a network disk and that enumerate the disk
 * resources under a network container. Each managed call runs its native work through Run, which
 * waits up to the timeout on a pool task and reports Timeout if the work has not finished. After a
 * timeout the native work is not stopped and keeps running in the background. Native error codes
 * become FileSystemResult values.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using TELSALIA.Logic.IO.FileSystem;

namespace TELSALIA.Logic.IO.PInvoke.Mpr
{
	public static class NativeMethods
	{
		public const int RESOURCE_GLOBALNET = 2;
		public const int RESOURCETYPE_DISK = 1;
		public const int RESOURCEUSAGE_CONTAINER = 2;
		public const int CONNECT_UPDATE_PROFILE = 1;
		public const int ERROR_NO_MORE_ITEMS = 259;

		/// <summary>
		/// Sequential layout with Unicode strings matches the native NETRESOURCE structure field
		/// for field, both for passing it in and for reading entries back from the buffer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public class NetResource
		{
			public int scope;
			public int type;
			public int displayType;
			public int usage;
			public string? localName;
			public string? remoteName;
			public string? comment;
			public string? provider;
		}

		/// <summary>
		/// The native call takes the password before the user name.
		/// </summary>
		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		public static extern int WNetAddConnection2(NetResource netResource, string? password, string? username, int flags);

		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		public static extern int WNetOpenEnum(int scope, int type, int usage, NetResource netResource, out IntPtr handle);

		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		public static extern int WNetEnumResource(IntPtr handle, ref int count, IntPtr buffer, ref int bufferSize);

		[DllImport("mpr.dll")]
		public static extern int WNetCloseEnum(IntPtr handle);
	}

	public static class ManagedMpr
	{
		public static FileSystemResult WNetAddConnection2(string remoteName, string? user, string? password, bool permanent, int timeout)
		{
			var resource = new NativeMethods.NetResource { type = NativeMethods.RESOURCETYPE_DISK, remoteName = remoteName };
			// CONNECT_UPDATE_PROFILE makes Windows restore the connection at later logons; without
			// it, the connection lasts only for the current session.
			return Run(() => FileSystemResult.FromWin32(NativeMethods.WNetAddConnection2(resource, password, user, permanent ? NativeMethods.CONNECT_UPDATE_PROFILE : 0)), timeout);
		}

		public static FileSystemResult WNetEnumResource(List<NativeMethods.NetResource> list, string path, int timeout)
		{
			return Run(() => Enumerate(list, path), timeout);
		}

		private static FileSystemResult Enumerate(List<NativeMethods.NetResource> list, string path)
		{
			// The container to list is named by its remote path; the open call restricts the
			// enumeration to disk resources.
			var container = new NativeMethods.NetResource { usage = NativeMethods.RESOURCEUSAGE_CONTAINER, remoteName = path };
			var result = NativeMethods.WNetOpenEnum(NativeMethods.RESOURCE_GLOBALNET, NativeMethods.RESOURCETYPE_DISK, 0, container, out var handle);
			if (result != 0)
				return FileSystemResult.FromWin32(result);

			// One 16 KB unmanaged buffer is reused for every batch. The finally block frees it and
			// closes the enumeration handle on every exit after a successful open.
			var bufferSize = 16384;
			var buffer = Marshal.AllocHGlobal(bufferSize);
			try
			{
				while (true)
				{
					// A count of -1 asks for as many entries as fit. The size is reset before each
					// call because the call can overwrite it.
					var count = -1;
					var size = bufferSize;
					result = NativeMethods.WNetEnumResource(handle, ref count, buffer, ref size);
					if (result == NativeMethods.ERROR_NO_MORE_ITEMS)
						return FileSystemResult.OK;
					if (result != 0)
						return FileSystemResult.FromWin32(result);
					// Entries lie back to back at the managed struct size: with 8-byte pointers
					// that is 4×4 + 4×8 = 48 bytes, so entry 2 starts at offset 96.
					var itemSize = Marshal.SizeOf<NativeMethods.NetResource>();
					for (var i = 0; i < count; i++)
						list.Add(Marshal.PtrToStructure<NativeMethods.NetResource>(buffer + i * itemSize)!);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
				NativeMethods.WNetCloseEnum(handle);
			}
		}

		/// <summary>
		/// Blocks the caller for up to timeout milliseconds, where -1 waits without limit. An
		/// exception thrown inside func comes out of the wait wrapped in an AggregateException.
		/// </summary>
		internal static FileSystemResult Run(Func<FileSystemResult> func, int timeout)
		{
			var task = Task.Run(func);
			return task.Wait(timeout) ? task.Result : new FileSystemResult(FileSystemErrorType.Timeout);
		}
	}
}
