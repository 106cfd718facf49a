/*
 * P/Invoke declarations for ActivationWizard.dll, exposed as static externs with no wrapping logic
 * around them.
 */
using System.Runtime.InteropServices;

namespace Scan.PInvoke.ActivationWizard
{
    internal static class NativeMethods
    {
        /// <summary>
        /// A bare file name lets the Windows loader search its standard DLL locations, beginning
        /// with the application folder.
        /// </summary>
        private const string dll = @"ActivationWizard.dll";

        /// <summary>
        /// Strings go out as ANSI. With BestFitMapping off and ThrowOnUnmappableChar on, a
        /// character that has no ANSI equivalent raises an exception instead of being swapped for a
        /// near match.
        /// </summary>
        [DllImport(dll, EntryPoint = "SetupWizard", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern void SetupWizard([In] int hScanner, [MarshalAs(UnmanagedType.Bool)][In] bool bProduct, [MarshalAs(UnmanagedType.Bool)][In] bool bUpgrade, [In] string Identification);

        /// <summary>
        /// nint carries native handles at pointer width in both 32-bit and 64-bit processes.
        /// </summary>
        [DllImport(dll, EntryPoint = "SetupOwnerEx", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern void SetupOwnerEx([In] nint owner, [In] nint parent, [In] string appName);

        [DllImport(dll, EntryPoint = "SetupCodeFormat", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern void SetupCodeFormat([In] string CodeType, [In] int iAClength, [In] int iACblock);

        [DllImport(dll, EntryPoint = "SetupKeyFormat", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern void SetupKeyFormat([In]  string CodeType, [In] int iLKlength, [In] int iLKblock);

        /// <summary>
        /// Each bool is marshalled as a 4-byte Win32 BOOL, and the ref parameter lets the native
        /// side write pbEthernetEnabled back to the caller.
        /// </summary>
        [DllImport(dll, EntryPoint = "SetupScannerWizard")]
        internal static extern void SetupScannerWizard([MarshalAs(UnmanagedType.Bool)][In] bool bWizard, [MarshalAs(UnmanagedType.Bool)] ref bool pbEthernetEnabled);

        [DllImport(dll, EntryPoint = "StartWizard")]
        internal static extern uint StartWizard();
    }
}
