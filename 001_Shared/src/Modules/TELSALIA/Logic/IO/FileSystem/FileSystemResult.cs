/*
 * Describes the outcome of a file-system call: an error kind plus an optional Win32 code or
 * exception. OK is the shared success value.
 */
namespace TELSALIA.Logic.IO.FileSystem
{
	public enum FileSystemErrorType { None, DirectoryNotFound, Timeout, Win32, Exception }

	public record FileSystemResult(FileSystemErrorType Error, int Win32Error = 0, Exception? Exception = null)
	{
		public static readonly FileSystemResult OK = new(FileSystemErrorType.None);

		public FileSystemResult(Exception exception)
			: this(FileSystemErrorType.Exception, 0, exception)
		{
		}

		/// <summary>
		/// A Win32 code of 0 means success and maps to OK. Records compare by value, so == OK also
		/// holds for an equal new instance.
		/// </summary>
		public static FileSystemResult FromWin32(int error) => error == 0 ? OK : new(FileSystemErrorType.Win32, error);
	}
}
