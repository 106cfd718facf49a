using TELSALIA.Logic.TaskWrapper.Scanner;
using Scan.DataTypes.Enums;

namespace Scan.ExtensionMethods;

/// <summary>
/// Provides extension methods for the <see cref="NeutralTablePosition"/> enum.
/// </summary>
public static class NeutralTablePositionExtensions
{
    /// <summary>Converts a <see cref="NeutralTablePosition"/> value to a <see cref="TableMoveType"/> value.</summary>
    /// <param name="position">The neutral table position to convert.</param>
    /// <returns>The corresponding <see cref="TableMoveType"/> value.</returns>
    public static TableMoveType ToTableMoveType(this NeutralTablePosition position)
    {
        // Any value other than Left or Right falls back to ToLeft, so an unexpected position never
        // throws.
        return position switch
        {
            NeutralTablePosition.Left => TableMoveType.ToLeft,
            NeutralTablePosition.Right => TableMoveType.ToRight,
            _ => TableMoveType.ToLeft
        };
    }

    /// <summary>Converts a <see cref="NeutralTablePosition"/> value to a <see cref="OriginalPositionType"/> value.</summary>
    /// <param name="position">The neutral table position to convert.</param>
    /// <returns>The corresponding <see cref="OriginalPositionType"/> value.</returns>
    public static OriginalPositionType ToOriginalPositionType(this NeutralTablePosition position)
    {
        // Same mapping as the table move conversion: anything other than Left or Right yields
        // ToLeft.
        return position switch
        {
            NeutralTablePosition.Left => OriginalPositionType.ToLeft,
            NeutralTablePosition.Right => OriginalPositionType.ToRight,
            _ => OriginalPositionType.ToLeft
        };
    }

    /// <summary>Converts a <see cref="NeutralTablePosition"/> value to a <see cref="TableMoveType"/> value while scanning.</summary>
    /// <param name="position">The neutral table position to convert.</param>
    /// <returns>The corresponding <see cref="TableMoveType"/> value that represents the table movement while scanning.</returns>
    public static TableMoveType ToTableMoveTypeWhileScanning(this NeutralTablePosition position)
    {
        // Uses the while-scanning move variants; the fallback for values other than Left or Right
        // is again the left direction.
        return position switch
        {
            NeutralTablePosition.Left => TableMoveType.ToLeftWhileScanning,
            NeutralTablePosition.Right => TableMoveType.ToRightWhileScanning,
            _ => TableMoveType.ToLeftWhileScanning
        };
    }
}
