/*
 * Leaf node for one file; its name and path come from the FileInfo, and updating it does nothing
 * and always reports success.
 */
using System.IO;

namespace TELSALIA.Logic.IO.FileSystem.Browse
{
	public class FileNode : BrowseNode
	{
		private readonly FileInfo info;

		internal FileNode(BrowseNode parent, FileInfo info)
			: base(parent)
		{
			this.info = info;
			Name = info.Name;
			FullPath = info.FullName;
		}

		protected override FileSystemResult DoUpdate(int timeout)
		{
			return FileSystemResult.OK;
		}
	}
}
