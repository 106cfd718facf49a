/*
 * Three user32.dll window functions plus SW_SHOWMAXIMIZED, the nCmdShow value 3 that makes
 * ShowWindow maximize a window.
 */
using System.Runtime.InteropServices;

namespace Scan.PInvoke.User32
{
    internal static class NativeMethods
    {
        private const string dll = @"user32.dll";

        internal const int SW_SHOWMAXIMIZED = 3;

        /// <summary>
        /// The bool result is marshalled as a Win32 BOOL; true means the window was brought to the
        /// foreground.
        /// </summary>
        [DllImport(dll, EntryPoint = "SetForegroundWindow")]
        internal static extern bool SetForegroundWindow([In] nint hWnd);

        [DllImport(dll, EntryPoint = "ShowWindow")]
        internal static extern bool ShowWindow([In] nint hWnd, [In] int nCmdShow);

        [DllImport(dll, EntryPoint = "SetWindowPos")]
        internal static extern bool SetWindowPos([In] nint hWnd, [In] nint hWndInsertAfter, [In] int x, [In] int y, [In] int cx, [In] int cy, [In] int flags);
    }
}
