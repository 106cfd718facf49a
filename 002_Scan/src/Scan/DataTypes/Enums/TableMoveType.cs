/*
 * Values 0 to 3 are plain moves plus Stop; values 4 to 9 are WhileScanning variants, including two
 * step moves.
 */
namespace Scan.DataTypes.Enums
{
    public enum TableMoveType
    {
        ToLeft,
        ToMiddle,
        ToRight,
        Stop,
        ToLeftWhileScanning,
        ToMiddleWhileScanning,
        ToRightWhileScanning,
        StepLeftWhileScanning,
        StepRightWhileScanning,
        StopMoveWhileScanning,
    }
}
