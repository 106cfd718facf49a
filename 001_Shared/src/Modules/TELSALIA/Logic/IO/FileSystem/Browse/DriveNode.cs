/*
 * Represents one local drive in the browse tree and decides which drives get shown. The display
 * name is set once at construction from the inherited setup's naming method. IsValidDrive filters
 * ready drives by type against the setup's internal and external switches. IsExternalDrive
 * separates external from internal fixed disks by walking WMI from physical disk to partition to
 * logical disk, and it caches each answer by drive letter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;

using CtxLog;

namespace TELSALIA.Logic.IO.FileSystem.Browse
{
	public class DriveNode : DirectoryNode
	{
		internal DriveNode(LocalNode parent, DriveInfo driveInfo)
			: base(parent, new DirectoryInfo(driveInfo.Name))
		{
			DriveInfo = driveInfo;
			SetName();
		}

		public DriveInfo DriveInfo
		{
			get;
			private set;
		}

		/// <summary>
		/// Label shows only the volume label, Letter only the drive name, and Both the label with
		/// the name in brackets, e.g. label "Data" on "D:\" gives "Data (D:\)"; any other method
		/// value leaves both flags off and uses the name.
		/// </summary>
		private void SetName()
		{
			var appendLabel = false;
			var usingLetter = false;
			switch (Setup.DriveNameMethod)
			{
				case BrowseSetup.DriveNameMethodType.Label:
					appendLabel = true;
					break;
				case BrowseSetup.DriveNameMethodType.Letter:
					usingLetter = true;
					break;
				case BrowseSetup.DriveNameMethodType.Both:
					usingLetter = true;
					appendLabel = true;
					break;
			}

			// A blank label cannot be shown, so the drive falls back to its name.
			if ((appendLabel) && string.IsNullOrEmpty(DriveInfo.VolumeLabel))
			{
				appendLabel = false;
				usingLetter = true;
			}

			if (appendLabel && usingLetter)
				Name = $"{DriveInfo.VolumeLabel} ({DriveInfo.Name})";
			else if (appendLabel)
				Name = DriveInfo.VolumeLabel;
			else
				Name = DriveInfo.Name;
		}

		public bool IsValidDrive(BrowseSetup setup)
		{
			return IsValidDrive(DriveInfo, setup ?? Setup);
		}

		public static bool IsValidDrive(DriveInfo info, BrowseSetup setup)
		{
			if (!info.IsReady)
				return false;

			// Fixed disks follow ShowExternalDrives when WMI reports external media and
			// ShowInternalDrives otherwise; network drives follow ShowInternalDrives; CD-ROM and
			// every other type is rejected.
			switch (info.DriveType)
			{
				case DriveType.Fixed:
					return IsExternalDrive(info) ? setup.ShowExternalDrives : setup.ShowInternalDrives;
				case DriveType.Network:
					return setup.ShowInternalDrives;
				case DriveType.Removable:
					return setup.ShowExternalDrives;
				case DriveType.Ram:
				case DriveType.NoRootDirectory:
				case DriveType.Unknown:
				default:
					return false;
			}
		}

		public static bool IsRemovableDrive(DriveInfo info)
		{
			switch (info.DriveType)
			{
				case DriveType.Fixed:
					return IsExternalDrive(info);
				case DriveType.Removable:
					return true;
				case DriveType.Ram:
				case DriveType.NoRootDirectory:
				case DriveType.Unknown:
				default:
					return false;
			}
		}

		/// <summary>
		/// Cache keyed by lower-case drive letter and shared by all callers; this class adds
		/// entries but never removes them, so a letter keeps its first answer.
		/// </summary>
		public static Dictionary<char, bool> IsExternalDriveDictionary = new Dictionary<char, bool>();

		public static bool IsExternalDrive(DriveInfo info)
		{
			var driveLetter = info.Name.ToLower()[0];
			if (IsExternalDriveDictionary.TryGetValue(driveLetter, out var isExternal))
				return isExternal;

			using var driveSearcher = new ManagementObjectSearcher("select DeviceID, MediaType,InterfaceType from Win32_DiskDrive");
			using var drives = driveSearcher.Get();
			foreach (ManagementObject mo in drives)
			{
				using var partitionSearcher = new ManagementObjectSearcher($"associators of {{Win32_DiskDrive.DeviceID='{mo["DeviceID"]}'}} where AssocClass = Win32_DiskDriveToDiskPartition");
				using var partitions = partitionSearcher.Get();
				foreach (ManagementObject partition in partitions)
				{
					if (partition != null)
					{
						using var logicalDiskSearcher = new ManagementObjectSearcher($"associators of {{Win32_DiskPartition.DeviceID='{partition["DeviceID"]}'}} where AssocClass= Win32_LogicalDiskToPartition");
						using var logicalDisks = logicalDiskSearcher.Get();
						foreach (ManagementObject logicalDisk in logicalDisks)
						{
							if (logicalDisk != null)
							{
								using var diskSearcher = new ManagementObjectSearcher($"select DeviceID from Win32_LogicalDisk where Name='{logicalDisk["Name"]}'");
								using var diskCollection = diskSearcher.Get();
								using var disks = diskCollection.GetEnumerator();
								disks.MoveNext();
								var disk = (ManagementObject)disks.Current;
								// The logical disk's DeviceID, e.g. "D:", is compared by its first
								// letter with the drive's lower-cased letter; a match settles the
								// answer from the physical disk's MediaType text.
								if (driveLetter == disk["DeviceID"].ToString().ToLower()[0])
								{
									isExternal = mo["MediaType"].ToString().ToLower().Contains("external");
									IsExternalDriveDictionary[driveLetter] = isExternal;
									return isExternal;
								}
							}
						}
					}
				}
			}
			// A letter found on no physical disk is logged and cached as internal.
			Log.WriteLine(Log.Level.Error, driveLetter.ToString() + " not found");

			IsExternalDriveDictionary[driveLetter] = false;
			return false;
		}
	}
}
