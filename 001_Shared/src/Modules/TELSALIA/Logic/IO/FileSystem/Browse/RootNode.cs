/*
 * Top of the browse tree, and the resolver that turns a typed path into a chain of nodes. Its
 * update creates a local node, a network node or both, as the setup allows. GetDirectory picks the
 * branch from the path's form and registers credentials for network paths. It then builds a fresh
 * node for each path segment, checking that each exists, and returns the deepest node with the
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using CtxLog;

using TELSALIA.Logic.IO.PInvoke.Mpr;

namespace TELSALIA.Logic.IO.FileSystem.Browse
{
	public class RootNode : BrowseNode
	{
		public RootNode(BrowseSetup setup)
			: base(null)
		{
			Name = @"ROOT";
			FullPath = null;
			Setup = setup;
		}

		protected override FileSystemResult DoUpdate(int timeout)
		{
			Children = new List<BrowseNode>();

			if (Setup.ShowInternalDrives || Setup.ShowExternalDrives)
			{
				LocalNode = new LocalNode(this);
				Children.Add(LocalNode);
			}

			if (Setup.ShowNetworkDrives)
			{
				NetworkNode = new NetworkNode(this);
				Children.Add(NetworkNode);
			}
			return FileSystemResult.OK;
		}

		public LocalNode LocalNode { get; private set; }
		public NetworkNode NetworkNode { get; private set; }

		public Task<Tuple<FileSystemResult, BrowseNode>> GetDirectory(string directory, string user, string password, int timeout)
		{
			// The task is returned unstarted; the caller must start or run it.
			return new Task<Tuple<FileSystemResult, BrowseNode>>(() => DoGetDirectory(directory, user, password, timeout));
		}

		private Tuple<FileSystemResult, BrowseNode> DoGetDirectory(string directory, string user, string password, int timeout)
		{
			try
			{
				BrowseNode node = this;
				var result = FileSystemResult.OK;

				result = SelectLocalOrNetworkNode(ref node, directory);
				if (result != FileSystemResult.OK)
					return new Tuple<FileSystemResult, BrowseNode>(result, null);

				if (node is NetworkNode)
					result = AddNetworkNodes(ref node, directory, user, password, timeout);
				else
					result = AddLocalNodes(ref node, directory);

				return new Tuple<FileSystemResult, BrowseNode>(result, node);
			}
			catch (Exception ex)
			{
				// Any exception during resolution becomes a failed result with no node.
				return new Tuple<FileSystemResult, BrowseNode>(new FileSystemResult(ex), null);
			}
		}

		private FileSystemResult SelectLocalOrNetworkNode(ref BrowseNode node, string directory)
		{
			// The root's children must exist before LocalNode or NetworkNode can be chosen, so the
			// root is updated synchronously first.
			if (node.Children == null)
				node.Update(-1).RunSynchronously();

			if ((directory == null) || (directory.Length < 2))
				return new FileSystemResult(FileSystemErrorType.DirectoryNotFound);

			// "\\server\..." goes to the network branch and a letter followed by a colon, such as
			// "C:\...", to the local branch, each only if the setup shows it; anything else is not
			// found.
			if (directory.StartsWith(@"\\"))
			{
				if (Setup.ShowNetworkDrives)
					node = NetworkNode;
				else
					return new FileSystemResult(FileSystemErrorType.DirectoryNotFound);
			}
			else if ((char.IsLetter(directory[0])) && (directory[1] == ':'))
			{
				if (Setup.ShowInternalDrives || Setup.ShowExternalDrives)
					node = LocalNode;
				else
					return new FileSystemResult(FileSystemErrorType.DirectoryNotFound);
			}
			else
				return new FileSystemResult(FileSystemErrorType.DirectoryNotFound);

			return FileSystemResult.OK;
		}

		private FileSystemResult AddNetworkNodes(ref BrowseNode node, string directory, string user, string password, int timeout)
		{
			// E.g. "\\srv\share\a" splits into "srv", "share" and "a"; a bare server is rejected,
			// the share path is rebuilt from the first two parts, and directories start at index
			// 2.
			var directories = directory.Split("/\\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

			if (directories.Count() < 2)
				return new FileSystemResult(FileSystemErrorType.DirectoryNotFound);

			// Credentials are registered for the whole path, and this must succeed before the
			// share's existence is checked.
			var addResult = StoredConnections.Instance.Add(directory, user, password, timeout, false);
			addResult.RunSynchronously();
			if (addResult.Result != FileSystemResult.OK)
				return addResult.Result;

			var sharePath = @"\\" + directories[0] + "\\" + directories[1];
			var result = AddShareNode(ref node, sharePath);
			if (result != FileSystemResult.OK)
				return result;

			return AddDirectoryNodes(ref node, directories, 2);
		}

		private FileSystemResult AddLocalNodes(ref BrowseNode node, string directory)
		{
			// E.g. "C:\Users\x" gives "C:" for the drive and directories from index 1.
			var directories = directory.Split("/\\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

			if (directories.Length < 1)
				return new FileSystemResult(FileSystemErrorType.DirectoryNotFound);

			var result = AddDriveNode(ref node, directories[0]);
			if (result != FileSystemResult.OK)
				return result;

			return AddDirectoryNodes(ref node, directories, 1);
		}

		private FileSystemResult AddShareNode(ref BrowseNode node, string share)
		{
			var shareInfo = new DirectoryInfo(share);

			if (shareInfo.Exists)
			{
				// The new share node hangs directly under the network node, not under a
				// workstation node.
				node = new ShareNode(node, shareInfo);
				return FileSystemResult.OK;
			}
			return new FileSystemResult(FileSystemErrorType.DirectoryNotFound);
		}

		private FileSystemResult AddDriveNode(ref BrowseNode node, string drive)
		{
			var driveInfo = new DriveInfo(drive);

			if (DriveNode.IsValidDrive(driveInfo, Setup))
			{
				node = new DriveNode(node as LocalNode, driveInfo);
				return FileSystemResult.OK;
			}
			return new FileSystemResult(FileSystemErrorType.DirectoryNotFound);
		}

		private FileSystemResult AddDirectoryNodes(ref BrowseNode node, string[] splitPath, int start)
		{
			for (var i = start; i < splitPath.Length; i++)
			{
				// Each segment is joined to the current node's path; the first missing directory
				// stops the walk with DirectoryNotFound.
				var dirInfo = new DirectoryInfo(Path.Combine(node.FullPath, splitPath[i]));

				if (dirInfo.Exists)
					node = new DirectoryNode(node, dirInfo);
				else
					return new FileSystemResult(FileSystemErrorType.DirectoryNotFound);
			}
			return FileSystemResult.OK;
		}
	}
}
