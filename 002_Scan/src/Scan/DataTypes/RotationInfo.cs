using Scan.DataTypes.Enums;

namespace Scan.DataTypes;

/// <summary>
/// Clockwise rotation by <see cref="Rotation"/>, followed by a horizontal mirror if <see cref="Mirror"/>.
/// </summary>
public class RotationInfo
{
    public RotationType Rotation { get; set; }

    public bool Mirror { get; set; }

    public int DegreesRotation => (int)Rotation;

    public bool HasRotation => Rotation != RotationType.None || Mirror;

    public void FlipHorizontally() => Mirror = !Mirror;

    public void FlipVertically()
    {
        Mirror = !Mirror;
        // A vertical flip is a mirror plus a half turn, e.g. 90 → 270, and 270 → 450 % 360 = 90.
        Rotation = (RotationType)(((int)Rotation + 180) % 360);
    }
}
