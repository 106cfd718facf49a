/*
 * Models a browsable tree of file-system nodes, where each node knows its parent, display name and
 * path. Update loads a node's children on demand by wrapping the abstract DoUpdate in a task.
 * BrowseSetup options are inherited: a node without a setup of its own reads its parent's, and so
 * on up the tree.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TELSALIA.Logic.IO.FileSystem.Browse
{
	public class BrowseSetup
	{
		public enum DriveNameMethodType { Label, Letter, Both }

		public DriveNameMethodType DriveNameMethod { get; set; } = DriveNameMethodType.Both;
		public bool ShowInternalDrives { get; set; } = true;
		public bool ShowExternalDrives { get; set; } = true;
		public bool ShowNetworkDrives { get; set; } = true;
	}

	public abstract class BrowseNode
	{
		private BrowseSetup? setup;

		protected BrowseNode(BrowseNode? parent)
		{
			Parent = parent;
		}

		public BrowseNode? Parent { get; }

		public string Name { get; protected set; } = "";

		public string? FullPath { get; protected set; }

		public BrowseSetup Setup
		{
			// Walks up the parents to the first node that has its own setup. If none has one, a
			// new default BrowseSetup is built on each read, so changes made to that object are
			// not kept.
			get => setup ?? Parent?.Setup ?? new BrowseSetup();
			protected set => setup = value;
		}

		public virtual List<BrowseNode>? Children { get; protected set; }

		public virtual bool LoginSupported => false;

		/// <summary>
		/// The task is created unstarted, so it completes only after the caller calls Start on it.
		/// </summary>
		public virtual Task<FileSystemResult> Login(string user, string password, int timeout)
		{
			return new Task<FileSystemResult>(() => FileSystemResult.OK);
		}

		public Task<FileSystemResult> Update(int timeout)
		{
			// Also created unstarted: DoUpdate runs only once the caller starts the returned task.
			return new Task<FileSystemResult>(() => DoUpdate(timeout));
		}

		protected abstract FileSystemResult DoUpdate(int timeout);

		public override string ToString() => Name;
	}

	public class DirectoryNode : BrowseNode
	{
		private readonly DirectoryInfo info;

		internal DirectoryNode(BrowseNode parent, DirectoryInfo info)
			: base(parent)
		{
			this.info = info;
			Name = info.Name;
			FullPath = info.FullName;
		}

		protected override FileSystemResult DoUpdate(int timeout)
		{
			try
			{
				// Subdirectories come first, then files. Children is assigned only after the whole
				// list is built, so a failure while reading the directory leaves the previous
				// children in place and is returned as an Exception result.
				Children = info.GetDirectories().Select(x => new DirectoryNode(this, x)).Cast<BrowseNode>()
					.Concat(info.GetFiles().Select(x => new FileNode(this, x))).ToList();
				return FileSystemResult.OK;
			}
			catch (Exception ex)
			{
				return new FileSystemResult(ex);
			}
		}
	}
}
