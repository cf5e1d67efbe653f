using System.Runtime.InteropServices;

namespace IxlaDor
{
	/// <summary>
	/// The Win32 constants and calls that CrashLog uses.
	/// </summary>
	internal static unsafe class GlobalMembersCrash
	{
		public const uint GENERIC_READ = 0x80000000u;

		public const uint GENERIC_WRITE = 0x40000000u;

		public const uint FILE_SHARE_READ = 1u;

		public const uint FILE_SHARE_WRITE = 2u;

		public const uint OPEN_EXISTING = 3u;

		[DllImport("kernel32")]
		public static extern void* CreateFileW(char* lpFileName, uint dwDesiredAccess, uint dwShareMode, void* lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, void* hTemplateFile);

		[DllImport("kernel32")]
		public static extern uint GetLastError();

		[DllImport("kernel32")]
		public static extern void Sleep(uint dwMilliseconds);

		[DllImport("kernel32")]
		public static extern int WriteFile(void* hFile, byte* lpBuffer, uint nNumberOfBytesToWrite, uint* lpNumberOfBytesWritten, void* lpOverlapped);

		[DllImport("kernel32")]
		public static extern int ReadFile(void* hFile, byte* lpBuffer, uint nNumberOfBytesToRead, uint* lpNumberOfBytesRead, void* lpOverlapped);

		[DllImport("kernel32")]
		public static extern int CloseHandle(void* hObject);
	}
}
