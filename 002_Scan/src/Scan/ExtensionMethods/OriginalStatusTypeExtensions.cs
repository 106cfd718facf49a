using Scan.DataTypes.Enums;

namespace Scan.ExtensionMethods;

/// <summary>
/// Class providing extension methods for <see cref="OriginalStatusType"/>
/// </summary>
public static class OriginalStatusTypeExtensions
{
    /// <summary>
    /// Determines whether the original paper is ready for scanning based on the specified status type and options.
    /// </summary>
    /// <param name="status">The original status type.</param>
    /// <param name="options">Options for determining ready status.</param>
    /// <returns>
    /// <br/>Returns true if the original status type indicates that the original paper is ready for scanning based on the specified options. </br>
    /// <br/>Otherwise, returns false. </br>
    /// </returns>
    public static bool IsReady(this OriginalStatusType status, IsReadyOptions options)
    {
        // Only ReadyLoaded is ready without conditions. Moved and at-end states need AllowMoved,
        // while unknown position and paper jam need AllowUnknown. The flags are independent, so
        // passing both accepts all five. Every other status is never ready.
        return status switch
        {
            OriginalStatusType.ReadyLoaded        => true,
            OriginalStatusType.ReadyPaperMoved    => options.HasFlag(IsReadyOptions.AllowMoved),
            OriginalStatusType.ReadyAtEnd         => options.HasFlag(IsReadyOptions.AllowMoved),
            OriginalStatusType.NotReadyOriginalPositionUnknown    => options.HasFlag(IsReadyOptions.AllowUnknown),
            OriginalStatusType.NotReadyPaperJam   => options.HasFlag(IsReadyOptions.AllowUnknown),
            _                                  => false
        };
    }

    /// <summary>
    /// Determines whether the original paper is moving based on the specified status type.
    /// </summary>
    /// <param name="status">The original status type.</param>
    /// <returns>
    /// <br/>Returns true if the original status type indicates that the original paper is being moved. </br>
    /// <br/>Otherwise, returns false. </br>
    /// </returns>
    public static bool IsMoving(this OriginalStatusType status)
    {
        // MovingUnknown counts as moving, so motion in an unknown direction is treated the same as
        // the known directions.
        switch (status)
        {
            case OriginalStatusType.MovingToScan:
            case OriginalStatusType.MovingToLeft:
            case OriginalStatusType.MovingToRight:
            case OriginalStatusType.MovingUnknown:
                return true;
            default: return false;
        }
    }
}
