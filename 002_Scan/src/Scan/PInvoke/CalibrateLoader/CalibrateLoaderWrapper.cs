/*
 * Callback delegate types and an ApiMode enum; every delegate takes the calling context as an
 * IntPtr first argument.
 */
#pragma warning disable CA1401, SA1313

using System;
using System.Text;

namespace Scan.PInvoke.CalibrateLoader
{
    public delegate bool ChangeSheetHandler(IntPtr caller, int sheet);
    public delegate void ErrorOccurredHandler(IntPtr caller, uint ctxResultCode);
    /// <summary>
    /// Takes a StringBuilder and also returns one, so the handler may fill the given buffer or
    /// supply a different one.
    /// </summary>
    public delegate StringBuilder NeedIt8RefHandler(IntPtr caller, StringBuilder it8Name);
    public delegate void ProgressHandler(IntPtr caller, int secondsRemains);
    public delegate void ShowCameraLayoutGraphHandler(IntPtr caller);
    public delegate void WarmingUpHandler(IntPtr caller, int secondsRemains);

    /// <summary>
    /// Six modes numbered 0 to 5 in declaration order, with FullCalibration as the default.
    /// </summary>
    internal enum ApiMode
    {
        FullCalibration,
        MechanicalCalibration,
        ColorCalibration,
        Service,
        SingleTest,
        AllInSuccession,
    }
}
