/*
 * Node for one network machine, with path "\\NAME"; updating it enumerates the machine's shares
 * into share-node children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CtxLog;

using TELSALIA.Logic.IO.PInvoke.Mpr;
using TELSALIA.Logic.IO.PInvoke.Netapi32;

namespace TELSALIA.Logic.IO.FileSystem.Browse
{
	public class WorkstationNode : BrowseNode
	{
		private readonly TELSALIA.Logic.IO.PInvoke.Netapi32.NativeMethods.SERVER_INFO_101 info;

		internal WorkstationNode(NetworkNode parent, TELSALIA.Logic.IO.PInvoke.Netapi32.NativeMethods.SERVER_INFO_101 info)
			: base(parent)
		{
			this.info = info;
			Name = info.sv101_name;
			FullPath = @"\\" + Name;
		}

		internal TELSALIA.Logic.IO.PInvoke.Netapi32.NativeMethods.SERVER_INFO_101 Info => info;

		protected override FileSystemResult DoUpdate(int timeout)
		{
			var list = new List<TELSALIA.Logic.IO.PInvoke.Mpr.NativeMethods.NetResource>();
			var result = ManagedMpr.WNetEnumResource(list, FullPath, timeout);

			if (result == FileSystemResult.OK)
			{
				// On failure the existing children are kept and the error result is returned.
				Children = list.Select(x => new ShareNode(this, x)).Cast<BrowseNode>().ToList();
			}
			return result;
		}

		public override bool LoginSupported => true;

		/// <summary>
		/// Login registers credentials against the machine's IPC$ share, "\\NAME\IPC$", rather than
		/// against any listed share.
		/// </summary>
		private string IPC => FullPath + @"\IPC$";

		public override Task<FileSystemResult> Login(string user, string password, int timeout)
		{
			return StoredConnections.Instance.Add(IPC, user, password, timeout, false);
		}
	}
}
