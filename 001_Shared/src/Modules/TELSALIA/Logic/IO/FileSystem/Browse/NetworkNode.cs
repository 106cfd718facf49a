/*
 * Lists network workstations as children, fed by one static background scan shared by all
 * instances. The worker enumerates domains and their workstations. Under a lock it then swaps in
 * the shared list and bumps a scan counter. Each instance remembers which scan it copied, so it
 * waits only when no newer scan exists.
 */
using System.Collections.Generic;
using System.Linq;

using CtxLog;

using TELSALIA.Logic.IO.PInvoke.Mpr;
using TELSALIA.Logic.IO.PInvoke.Netapi32;
using NativeMethods = TELSALIA.Logic.IO.PInvoke.Netapi32.NativeMethods;

namespace TELSALIA.Logic.IO.FileSystem.Browse
{
	public class NetworkNode : BrowseNode
	{
		private int childrenId = 0;
		public List<BrowseNode> children;
		private static readonly object staticLock = new object();
		private static int updateChildrenId = 0;
		private static System.ComponentModel.BackgroundWorker updateWorker = null;
		private static List<WorkstationNode> updateChildren = null;

		internal NetworkNode(RootNode parent)
			: base(parent)
		{
			Name = @"NETWORK";
			FullPath = null;
		}

		public override List<BrowseNode> Children
		{
			get
			{
				// Only the first read after some scan has finished copies the list; later reads
				// return what the last copy or update stored.
				if ((childrenId == 0) && (childrenId != updateChildrenId))
				{
					PopulateChildrenList();
				}
				return children;
			}
			protected set
			{
				children = value;
			}
		}

		private void PopulateChildrenList()
		{
			lock (staticLock)
			{
				// Nodes in the shared list have no parent, so fresh nodes are made with this
				// instance as parent.
				children = updateChildren.Select(x => new WorkstationNode(this, x.Info)).Cast<BrowseNode>().ToList();
				childrenId = updateChildrenId;
			}
		}

		protected override FileSystemResult DoUpdate(int timeout)
		{
			// Only allow one update
			if (childrenId == updateChildrenId)
			{
				UpdateAsync(timeout);
				while (updateWorker.IsBusy)
				{
					// Pumps Windows Forms messages every 100 ms while the scan runs, so the
					// calling thread keeps handling UI events.
					System.Windows.Forms.Application.DoEvents();
					System.Threading.Thread.Sleep(100);
				}
			}

			PopulateChildrenList();
			// After copying, a new scan starts so the next update can copy without waiting.
			// Example: the first update finds both counters at 0, waits for scan 1, copies it and
			// starts scan 2; a later update copies at once if scan 2 is done, otherwise its
			// counter still equals 1 and it waits.
			UpdateAsync(timeout);

			return FileSystemResult.OK;
		}

		public static void UpdateAsync(int timeout)
		{
			if (updateWorker == null)
			{
				updateWorker = new System.ComponentModel.BackgroundWorker();
				updateWorker.DoWork += UpdateWorker_DoWorkWrapper;
			}
			if (!updateWorker.IsBusy)
				updateWorker.RunWorkerAsync(timeout);
		}

		private static void UpdateWorker_DoWorkWrapper(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			var workstations = GetWorkstations((int) e.Argument);
			lock (staticLock)
			{
				updateChildren = workstations;
				updateChildrenId++;
			}
		}

		// The way the windows API works, you don't get all workstations for all domains but rather
		//	you get a list of domains and a list of workstations per domain.  To get all workstations
		//	You have to be able to combine all the lists of workstations.
		private static List<WorkstationNode> GetWorkstations(int timeout)
		{
			var list = new List<WorkstationNode>();
			var domains = new List<NativeMethods.SERVER_INFO_101>();
			var result = ManagedNetapi32.NetServerEnum(domains, NativeMethods.ServerType.SV_TYPE_DOMAIN_ENUM, null, timeout);

			// A failed domain list is logged and gives an empty list; a failing domain is logged
			// and skipped.
			if (result != FileSystemResult.OK)
			{
				Log.WriteLine(Log.Level.Error, "DOMAIN_ENUM: " + result.ToString());
			}
			else
			{
				Log.WriteLine("Results: " + string.Join(";", domains.Select(x => x.sv101_name)));

				foreach (var domain in domains)
				{
					Log.WriteLine("Domain: " + domain.sv101_name);
					var workstations = new List<NativeMethods.SERVER_INFO_101>();
					result = ManagedNetapi32.NetServerEnum(workstations, NativeMethods.ServerType.SV_TYPE_WORKSTATION, domain.sv101_name, timeout);
					if (result != FileSystemResult.OK)
					{
						Log.WriteLine(Log.Level.Normal, domain.sv101_name + ": " + result.ToString());
					}
					else
					{
						Log.WriteLine("Results: " + string.Join(";", workstations.Select(x => x.sv101_name)));
						list.AddRange(workstations.Select(x => new WorkstationNode(null, x)));
					}
				}
			}
			// Return an alphabatized list.
			return list.OrderBy(x => x.Name).ToList();
		}
	}
}
