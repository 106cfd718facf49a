/*
 * Wraps System.IO file, folder and drive operations so that most calls log their arguments, check
 * for empty paths and missing sources, and report failure as false or zero instead of throwing.
 * Composite operations are built on the single ones. CleanFolder removes and then recreates a
 * folder. MoveOrCopyFolder falls back to the recursive CopyFolder, which calls CopyFile for each
 * file. Both DeleteFiles overloads call DeleteFile once per entry. No state is kept; every member
 * is static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TELSALIA.Logic.IO.FileSystem
{
	using CtxLog;

	public static class FileUtility
	{
		public const string DCIM = "DCIM";
		public const string EMAIL = "EMAIL";

        /// <summary>
        /// Removal failing because the folder does not exist is ignored. If removal fails for
        /// another reason, CreateFolder finds the folder still present and leaves its contents in
        /// place.
        /// </summary>
        public static void CleanFolder(string folder)
        {
			RemoveFolder(folder, true);
			CreateFolder(folder);
        }

        /// <summary>
        /// Returns false both on failure and when the folder already exists, so false does not by
        /// itself mean the folder is missing. The logging flag silences every log line, including
        /// errors.
        /// </summary>
        public static bool CreateFolder(string folder, bool logging = true)
        {
			if (logging)
				Log.WriteLine(Log.Level.Debug, "folder: " + folder);

			if (string.IsNullOrEmpty(folder))
			{
				if (logging)
					Log.WriteLine(Log.Level.Error, "folder IsNullOrEmpty");
				return false;
			}

			if (Directory.Exists(folder))
			{
				if (logging)
					Log.WriteLine(Log.Level.Debug, "folder (" + folder + ") already exists");
				return false;
			}

			try
			{
				Directory.CreateDirectory(folder);
				return true;
			}
			catch (Exception ex)
			{
				if (logging)
					Log.WriteLine(Log.Level.Error, "Unable to create: " + folder + ", Exception: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// With recursive false, Directory.Delete throws for a non-empty folder, and that is
		/// reported here as false.
		/// </summary>
		public static bool RemoveFolder(string folder, bool recursive)
		{
			Log.WriteLine(Log.Level.Debug, string.Format("folder: {0}, recursive: {1}", folder ?? "", recursive));

			if (string.IsNullOrEmpty(folder))
			{
				Log.WriteLine(Log.Level.Error, "folder IsNullOrEmpty");
				return false;
			}

			if (!Directory.Exists(folder))
			{
				Log.WriteLine(Log.Level.Info, "folder (" + folder + ") does not exist");
				return false;
			}

			try
			{
				Directory.Delete(folder, recursive);
				return true;
			}
			catch (Exception ex)
			{
				Log.WriteLine(Log.Level.Error, "Unable to remove: " + folder + ", Exception: " + ex.Message);
				return false;
			}
		}

		public static bool DeleteFile(string fullFileName)
		{
			Log.WriteLine(Log.Level.Debug, "fullFileName: " + fullFileName);

			if (string.IsNullOrEmpty(fullFileName))
			{
				Log.WriteLine(Log.Level.Error, "fullFileName IsNullOrEmpty");
				return false;
			}

			// A missing file counts as a failure (false) but is logged only at Info level.
			if (!File.Exists(fullFileName))
			{
				Log.WriteLine(Log.Level.Info, "fullFileName (" + fullFileName + ") does not exist");
				return false;
			}

			try
			{
				File.Delete(fullFileName);
				return true;
			}
			catch (Exception ex)
			{
				Log.WriteLine(Log.Level.Error, "Unable to delete: " + fullFileName + ", Exception: " + ex.Message);
				return false;
			}
		}

		public static bool RecycleFile(string fullFileName)
		{
			Log.WriteLine(Log.Level.Debug, "fullFileName: " + fullFileName);

			if (string.IsNullOrEmpty(fullFileName))
			{
				Log.WriteLine(Log.Level.Error, "fullFileName IsNullOrEmpty");
				return false;
			}

			if (!File.Exists(fullFileName))
			{
				Log.WriteLine(Log.Level.Info, "fullFileName (" + fullFileName + ") does not exist");
				return false;
			}

			try
			{
				// Sends the file to the recycle bin; only error dialogs may be shown to the user.
				// File.Delete afterwards does not throw when the path no longer exists.
				Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(fullFileName,
					Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
					Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
				File.Delete(fullFileName);
				return true;
			}
			catch (Exception ex)
			{
				Log.WriteLine(Log.Level.Error, "Unable to delete: " + fullFileName + ", Exception: " + ex.Message);
				return false;
			}
		}

        /// <summary>
        /// A null list is accepted and does nothing. Individual failures are logged by DeleteFile
        /// and are not reported to the caller.
        /// </summary>
        public static void DeleteFiles(List<string> fullFilenames)
        {
			if (fullFilenames != null)
				foreach (var filename in fullFilenames)
					DeleteFile(filename);
		}

		public static bool MoveFolder(string source, string target)
		{
			Log.WriteLine(Log.Level.Debug, "source: " + source + ", target: " + target);

			if (string.IsNullOrEmpty(source))
			{
				Log.WriteLine(Log.Level.Error, "source IsNullOrEmpty");
				return false;
			}

			if (string.IsNullOrEmpty(target))
			{
				Log.WriteLine(Log.Level.Error, "target IsNullOrEmpty");
				return false;
			}

			if (!Directory.Exists(source))
			{
				Log.WriteLine(Log.Level.Error, "source (" + source + ") does not exist");
				return false;
			}

			// This is an ordinal string comparison, so "C:\a" and "c:\a\" count as different and
			// reach Directory.Move.
			if (source == target)
			{
				Log.WriteLine(Log.Level.Info, "source and target (" + source + ") are identical");
				return true;
			}

			try
			{
				Directory.Move(source, target);
				return true;
			}
			catch (Exception ex)
			{
				Log.WriteLine(Log.Level.Error, "Unable to move: " + source + ", Exception: " + ex.Message);
				return false;
			}
		}

        public static bool MoveOrCopyFolder(string source, string target)
        {
			Log.WriteLine(Log.Level.Debug, "source: " + source + ", target: " + target);

			// Directory.Move fails, for example, across volumes. In that case the tree is copied
			// instead, and the source is left in place.
			if (MoveFolder(source, target))
				return true;
			Log.WriteLine(Log.Level.Warning, "Moving failed, try copying instead, source: " + source + ", target: " + target);

			return CopyFolder(source, target);
		}

		public static bool MoveFile(string source, string target, bool overwrite)
		{
			Log.WriteLine(Log.Level.Debug, "source: " + source + ", target: " + target);

			if (string.IsNullOrEmpty(source))
			{
				Log.WriteLine(Log.Level.Error, "source IsNullOrEmpty");
				return false;
			}

			if (string.IsNullOrEmpty(target))
			{
				Log.WriteLine(Log.Level.Error, "target IsNullOrEmpty");
				return false;
			}

			if (!File.Exists(source))
			{
				Log.WriteLine(Log.Level.Error, "source (" + source + ") does not exist");
				return false;
			}

			if (source == target)
			{
				Log.WriteLine(Log.Level.Info, "source and target (" + source + ") are identical");
				return true;
			}

			try
			{
				// Clears the target first, because File.Move throws when the target exists. If the
				// target is missing, DeleteFile just returns false, which is ignored here.
				if (overwrite)
					DeleteFile(target);
				File.Move(source, target);
				return true;
			}
			catch (Exception ex)
			{
				Log.WriteLine(Log.Level.Error, "Unable to move: " + source + " to " + target + ", Exception: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Copies recursively, subfolders first, then files, always overwriting files at the
		/// target. It does not stop at the first failure: retVal is ANDed across all entries. For
		/// example, if one of three files fails, the other two are still copied and the result is
		/// false.
		/// </summary>
		public static bool CopyFolder(string source, string target)
		{
			Log.WriteLine(Log.Level.Debug, "source: " + source + ", target: " + target);

			if (string.IsNullOrEmpty(source))
			{
				Log.WriteLine(Log.Level.Error, "source IsNullOrEmpty");
				return false;
			}

			if (string.IsNullOrEmpty(target))
			{
				Log.WriteLine(Log.Level.Error, "target IsNullOrEmpty");
				return false;
			}

			if (!Directory.Exists(source))
			{
				Log.WriteLine(Log.Level.Error, "source (" + source + ") does not exist");
				return false;
			}

			if (source == target)
			{
				Log.WriteLine(Log.Level.Info, "source and target (" + source + ") are identical");
				return true;
			}

			try
			{
				var retVal = true;
				// Creates the target folder, and does nothing if it already exists, so copying
				// into an existing tree merges with it.
				Directory.CreateDirectory(target);
				foreach (var subDir in Directory.GetDirectories(source))
				{
					var folder = Path.GetFileName(subDir);
					var src = Path.Combine(source, folder);
					var dst = Path.Combine(target, folder);
					retVal &= CopyFolder(src, dst);
				}
				foreach (var file in Directory.GetFiles(source))
					retVal &= CopyFile(file, Path.Combine(target, Path.GetFileName(file)), true);
				return retVal;
			}
			catch (Exception ex)
			{
				Log.WriteLine(Log.Level.Error, "Unable to copy: " + source + ", Exception: " + ex.Message);
				return false;
			}
		}

		public static bool CopyFile(string source, string target, bool overwrite)
		{
			Log.WriteLine(Log.Level.Debug, "source: " + source + ", target: " + target);

			if (string.IsNullOrEmpty(source))
			{
				Log.WriteLine(Log.Level.Error, "source IsNullOrEmpty");
				return false;
			}

			if (string.IsNullOrEmpty(target))
			{
				Log.WriteLine(Log.Level.Error, "target IsNullOrEmpty");
				return false;
			}

			if (!File.Exists(source))
			{
				Log.WriteLine(Log.Level.Error, "source (" + source + ") does not exist");
				return false;
			}

			if (source == target)
			{
				Log.WriteLine(Log.Level.Info, "source and target (" + source + ") are identical");
				return true;
			}

			try
			{
				File.Copy(source, target, overwrite);
				return true;
			}
			catch (Exception ex)
			{
				Log.WriteLine(Log.Level.Error, "Unable to copy: " + source + ", Exception: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Returns 0 for every error, so callers cannot tell "no space" apart from "could not
		/// determine".
		/// </summary>
		public static long FreeSpace(string path)
        {
			if (string.IsNullOrEmpty(path))
			{
				Log.WriteLine(Log.Level.Error, "path IsNullOrEmpty");
				return 0;
			}

			// Paths that do not start with a drive letter are accepted only when they begin with a
			// backslash, for example "\\server\share". Those are passed to the native wrapper and
			// its result is cast to long.
			if (!char.IsLetter(path[0]))
			{
				if(path[0].Equals('\\'))
					return (long)PInvoke.Kernel32.NativeMethods.GetDiskFreeSpaceEx(path);

				Log.WriteLine(Log.Level.Error, "path (" + path + ") has invalid first char");
				return 0;
			}

			try
			{
				// DriveInfo uses only the drive letter of the path, so "D:\data\x" reports the
				// free space of drive D.
				var info = new DriveInfo(path);
				return info.AvailableFreeSpace;
			}
			catch (Exception ex)
			{
				Log.WriteLine(Log.Level.Warning, "Exception: " + ex.Message);
				return 0;
			}
		}

		public static bool IsCdDvdDrive(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				Log.WriteLine(Log.Level.Error, "path IsNullOrEmpty");
				return false;
			}

			if (!char.IsLetter(path[0]))
			{
				Log.WriteLine(Log.Level.Error, "path (" + path + ") has invalid first char");
				return false;
			}

			DriveInfo drive;
			try
			{
				drive = new DriveInfo(path);
			}
			catch (Exception ex)
			{
				Log.WriteLine(Log.Level.Warning, "Exception: " + ex.Message);
				return false;
			}

			// Only CDRom yields true. Any DriveType value not listed here is logged as an error
			// and treated as false.
			switch (drive.DriveType)
			{
				case DriveType.CDRom:
					return true;

				case DriveType.Unknown:
				case DriveType.NoRootDirectory:
				case DriveType.Removable:
				case DriveType.Fixed:
				case DriveType.Network:
				case DriveType.Ram:
					return false;

				default:
					Log.WriteLine(Log.Level.Error, string.Format("Unknown DriveType ({0})", drive.DriveType));
					return false;
			}
		}

		public static bool IsLegalFileName(string filename)
		{
			if (filename == null)
			{
				Log.WriteLine(Log.Level.Error, "filename == null");
				return false;
			}

			// A colon is allowed only at index 1, as in a drive letter. "C:\a" passes. ":a" fails,
			// and so does "C:\a:b", because its last colon is at index 5.
			if (filename.StartsWith(":", StringComparison.InvariantCulture)
				|| (filename.Contains(":") && filename.IndexOf(":", StringComparison.InvariantCulture) != 1)
				|| (filename.Contains(":") && filename.LastIndexOf(":", StringComparison.InvariantCulture) != 1))
				return false;

			// Only invalid path characters are checked, so characters such as '*' or '?' pass this
			// test.
			if (filename.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
				return false;

			return true;
		}

		public static bool DirectoryExists(string path, int timeout = 1000)
		{
			// Runs the check on a separate task, so a slow or unreachable network path cannot
			// block the caller longer than the timeout in milliseconds. On a timeout the result is
			// false, even though the task keeps running in the background.
			var task = Task.Factory.StartNew(() => Directory.Exists(path));
			return task.Wait(timeout) && task.Result;
		}

		public static bool FileExists(string fullFileName)
        {
			if (string.IsNullOrWhiteSpace(fullFileName))
				return false;

			return File.Exists(fullFileName);
		}


		public static bool DirectoryHasReadWriteAccess(string path)
		{
			try
			{
				// Tests write access by creating and deleting a uniquely named empty file. Any
				// exception, including one from a null or invalid path, yields false.
				string filename = Path.Combine(path, Guid.NewGuid().ToString() + ".ctx");
				using (File.Create(filename))
				{}

				File.Delete(filename);
				return true;
			}
			catch (Exception ex)
			{
				Log.WriteLine(Log.Level.Warning, "Exception: " + ex.Message);
				return false;
			}
		}

        public static void DeleteFiles(string directory, string searchPattern, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            // A missing directory is silently skipped. With SearchOption.AllDirectories, matching
            // files in subfolders are deleted as well.
            var di = new DirectoryInfo(directory);
            if (!di.Exists)
                return;

            var fileInfos = di.GetFiles(searchPattern, searchOption);
            foreach (var fileInfo in fileInfos)
                DeleteFile(fileInfo.FullName);
        }
    }
}
