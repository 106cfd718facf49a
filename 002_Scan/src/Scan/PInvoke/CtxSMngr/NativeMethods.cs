/*
 * Declares the entry points of the native CtxSMngr.dll that check and record registration:
 * edition-keyed queries for registered state and days running, serial validation and registration,
 * and product registration. Each bool result is marshalled from a 4-byte Win32 BOOL.
 */
using System.Runtime.InteropServices;
using Scan.DataTypes.Enums;

namespace Scan.PInvoke.CtxSMngr
{
    internal static class NativeMethods
    {
        private const string dll = @"CtxSMngr.dll";

        [DllImport(dll, EntryPoint = "IsRegistered")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsRegistered([In] EditionType edition);

        [DllImport(dll, EntryPoint = "DaysRunning")]
        internal static extern int DaysRunning([In] EditionType edition);

        /// <summary>
        /// Serials go to the DLL as ANSI text. A character with no ANSI mapping throws instead of
        /// being swapped for a best-fit lookalike.
        /// </summary>
        [DllImport(dll, EntryPoint = "IsSerialValid", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsSerialValid([In] string serial);

        [DllImport(dll, EntryPoint = "RegisterSerial", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool RegisterSerial([In] string serial);

        [DllImport(dll, EntryPoint = "RegisterProduct")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool RegisterProduct([In] EditionType edition);
    }
}
