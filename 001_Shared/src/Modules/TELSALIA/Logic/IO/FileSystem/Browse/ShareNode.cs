/*
 * Directory node for a network share that supports login. It is built from an enumerated network
 * resource, using its remote name as path, or from a directory resolved by path, which leaves the
 * resource null. Login registers credentials for the share's own path.
 */
using System.IO;
using System.Threading.Tasks;

using TELSALIA.Logic.IO.PInvoke.Mpr;

namespace TELSALIA.Logic.IO.FileSystem.Browse
{
	public class ShareNode : DirectoryNode
	{
		private readonly NativeMethods.NetResource shareInfo;

		internal ShareNode(WorkstationNode parent, NativeMethods.NetResource shareInfo)
			: base(parent, new DirectoryInfo(shareInfo.remoteName))
		{
			this.shareInfo = shareInfo;
		}

		internal ShareNode(BrowseNode parent, DirectoryInfo info)
			: base(parent, info)
		{
			this.shareInfo = null;
		}

		public override bool LoginSupported => true;

		public override Task<FileSystemResult> Login(string user, string password, int timeout)
		{
			return StoredConnections.Instance.Add(FullPath, user, password, timeout, false);
		}
	}
}
