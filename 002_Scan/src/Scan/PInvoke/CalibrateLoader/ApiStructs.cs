/*
 * Setup and result structs for the native calibration loader. The fields are laid out in
 * declaration order, and strings are passed as ANSI. Each setup struct has a Default with scanner
 * -1 and empty strings.
 */
using System;
using System.Runtime.InteropServices;
using TELSALIA.Logic.TaskWrapper.Scanner;

namespace Scan.PInvoke.CalibrateLoader
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ART_CALIBRATE_API_SETUP
    {
        public int scanner;
        public string iniPath;
        public string logPath;
        public string taskSection;
        public string additionalText;
        public ApiMode mode;
        public LightCycleType lightCycleMode;
        /// <summary>
        /// These booleans are marshalled as 4-byte Win32 BOOL values to match the native layout.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)] public bool reserveScanner;
        [MarshalAs(UnmanagedType.Bool)] public bool keepFolder;
        public IntPtr caller;
        /// <summary>
        /// The handler fields are passed as function pointers that the loader can call back
        /// through.
        /// </summary>
        public ErrorOccurredHandler ErrorOccurred;
        public ProgressHandler ProgressChanged;
        public ChangeSheetHandler ChangeSheetNeeded;
        public NeedIt8RefHandler It8ReferenceNeeded;
        public WarmingUpHandler WarmingUpChanged;
        public ShowCameraLayoutGraphHandler ShowCameraLayoutGraph;

        /// <summary>
        /// Empty strings keep the string fields from being marshalled as null pointers.
        /// </summary>
        internal static ART_CALIBRATE_API_SETUP Default => new() { scanner = -1, iniPath = "", logPath = "", taskSection = "", additionalText = "" };
    }

    /// <summary>
    /// Setup for TableAlignment: the scanner, paths and whether scans are saved.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ART_CALIBRATE_API_TABLE_ALIGNMENT_SETUP
    {
        public int scanner;
        public string iniPath;
        public string logPath;
        [MarshalAs(UnmanagedType.Bool)] public bool saveScans;

        internal static ART_CALIBRATE_API_TABLE_ALIGNMENT_SETUP Default => new() { scanner = -1, iniPath = "", logPath = "" };
    }

    /// <summary>
    /// TableAlignment fills this result through an out parameter; it holds no strings, so it needs
    /// no character set.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT
    {
        public uint ctxResult;
        [MarshalAs(UnmanagedType.Bool)] public bool left_within_limits;
        [MarshalAs(UnmanagedType.Bool)] public bool right_within_limits;
        /// <summary>
        /// A negative value means the opposite direction, as the presets below show.
        /// </summary>
        public double move_left_to_front;
        public double move_right_to_back;

        /// <summary>
        /// Preset results with fixed moves; Success, which has no moves, is also what the demo
        /// scanner gets from TableAlignment.
        /// </summary>
        internal static ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT Success => Moves(0, 0);
        internal static ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT LeftToFront => Moves(1.2, 0);
        internal static ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT LeftToBack => Moves(-1.2, 0);
        internal static ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT RightToFront => Moves(0, -0.8);
        internal static ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT RightToBack => Moves(0, 0.8);
        internal static ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT LeftToFrontAndRightToFront => Moves(1.2, -0.8);
        internal static ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT LeftToFrontAndRightToBack => Moves(1.2, 0.8);
        internal static ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT LeftToBackAndRightToFront => Moves(-1.2, -0.8);
        internal static ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT LeftToBackAndRightToBack => Moves(-1.2, 0.8);

        /// <summary>
        /// A side counts as within limits only when its move is exactly zero. For example,
        /// LeftToFront gives left 1.2 and not within limits, right 0 and within limits, and
        /// ctxResult stays 0.
        /// </summary>
        private static ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT Moves(double leftToFront, double rightToBack) => new()
        {
            left_within_limits = leftToFront == 0,
            right_within_limits = rightToBack == 0,
            move_left_to_front = leftToFront,
            move_right_to_back = rightToBack,
        };
    }

    /// <summary>
    /// Setup for writing a serial number to the scanner through SetSerial.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ART_CALIBRATE_API_SET_SERIAL_SETUP
    {
        public int scanner;
        public string logPath;
        public string serial;

        internal static ART_CALIBRATE_API_SET_SERIAL_SETUP Default => new() { scanner = -1, logPath = "", serial = "" };
    }

    /// <summary>
    /// Setup for GenerateServiceFiles, which takes the scanner, the ini path and the log path.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ART_CALIBRATE_API_GENERATE_SERVICE_FILES_SETUP
    {
        public int scanner;
        public string iniPath;
        public string logPath;

        internal static ART_CALIBRATE_API_GENERATE_SERVICE_FILES_SETUP Default => new() { scanner = -1, iniPath = "", logPath = "" };
    }
}
