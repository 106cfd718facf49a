/*
 * Lists the servers or domains seen on the network by calling NetServerEnum at info level 101 and
 * copying each returned entry into the caller's list. The call goes through ManagedMpr.Run, so it
 * has the same timeout behaviour. The buffer the system allocates is released with
 * NetApiBufferFree whatever the outcome.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TELSALIA.Logic.IO.FileSystem;
using TELSALIA.Logic.IO.PInvoke.Mpr;

namespace TELSALIA.Logic.IO.PInvoke.Netapi32
{
	public static class NativeMethods
	{
		/// <summary>
		/// Flags that choose which kind of entry the enumeration returns; SV_TYPE_DOMAIN_ENUM lists
		/// domains rather than computers.
		/// </summary>
		[Flags]
		public enum ServerType : uint
		{
			SV_TYPE_WORKSTATION = 0x00000001,
			SV_TYPE_DOMAIN_ENUM = 0x80000000,
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct SERVER_INFO_101
		{
			public int sv101_platform_id;
			public string sv101_name;
			public int sv101_version_major;
			public int sv101_version_minor;
			public int sv101_type;
			public string sv101_comment;
		}

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		public static extern int NetServerEnum(string? serverName, int level, out IntPtr buffer, int prefMaxLength,
			out int entriesRead, out int totalEntries, ServerType serverType, string? domain, IntPtr resumeHandle);

		[DllImport("netapi32.dll")]
		public static extern int NetApiBufferFree(IntPtr buffer);
	}

	public static class ManagedNetapi32
	{
		public static FileSystemResult NetServerEnum(List<NativeMethods.SERVER_INFO_101> list, NativeMethods.ServerType type, string? domain, int timeout)
		{
			return ManagedMpr.Run(() =>
			{
				// A null server name queries the local computer, and a maximum length of -1 lets
				// the system allocate room for all entries. Only the entries-read count is copied.
				var result = NativeMethods.NetServerEnum(null, 101, out var buffer, -1, out var read, out _, type, domain, IntPtr.Zero);
				try
				{
					// Any non-zero status is returned as a Win32 error without reading the buffer.
					if (result != 0)
						return FileSystemResult.FromWin32(result);
					var itemSize = Marshal.SizeOf<NativeMethods.SERVER_INFO_101>();
					for (var i = 0; i < read; i++)
						list.Add(Marshal.PtrToStructure<NativeMethods.SERVER_INFO_101>(buffer + i * itemSize));
					return FileSystemResult.OK;
				}
				finally
				{
					// The buffer is freed on the error path as well, whenever the call handed one
					// back.
					if (buffer != IntPtr.Zero)
						NativeMethods.NetApiBufferFree(buffer);
				}
			}, timeout);
		}
	}
}
