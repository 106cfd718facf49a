/*
 * Connects a network path through the native wrapper. For a successful permanent connection it
 * also records the path and credentials in the shared connection info, replacing any earlier entry
 * for the same path, and saves the info when a file name is set.
 */
using System.Threading.Tasks;
using TELSALIA.Logic.IO.PInvoke.Mpr;

namespace TELSALIA.Logic.IO.FileSystem
{
	public class StoredConnections
	{
		public static StoredConnections Instance { get; } = new StoredConnections();

		public StoredConnectionInfo Info { get; set; } = new StoredConnectionInfo();

		public Task<FileSystemResult> Add(string path, string user, string password, int timeout, bool permanent)
		{
			// The task is created unstarted; nothing connects until the caller starts it.
			return new Task<FileSystemResult>(() =>
			{
				var result = ManagedMpr.WNetAddConnection2(path, user, password, permanent, timeout);
				if (result == FileSystemResult.OK && permanent)
				{
					Info.Permanent.RemoveAll(x => x.Path == path);
					Info.Permanent.Add(new ConnectionInfo { Path = path, DecryptedUser = user, DecryptedPassword = password });
					if (Info.Filename != null)
						Info.Save();
				}
				return result;
			});
		}
	}
}
