/*
 * Node holding the machine's drives: each update rebuilds its children from the drives that pass
 * the setup's filter, and an exception is returned as a failed result instead of being thrown.
 */
using System;
using System.IO;
using System.Linq;

namespace TELSALIA.Logic.IO.FileSystem.Browse
{
	public class LocalNode : BrowseNode
	{
		internal LocalNode(RootNode parent)
			: base(parent)
		{
			Name = @"LOCAL";
			FullPath = null;
		}

		protected override FileSystemResult DoUpdate(int timeout)
		{
			try
			{
				Children = DriveInfo.GetDrives().Where(x => DriveNode.IsValidDrive(x, Setup)).Select(x => new DriveNode(this, x)).Cast<BrowseNode>().ToList();
				return FileSystemResult.OK;
			}
			catch (Exception ex)
			{
				return new FileSystemResult(ex);
			}
		}
	}
}
