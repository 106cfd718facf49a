/*
 * Two skins: Lorbevik (0, the default) and Belmetor (1).
 */
namespace Scan.DataTypes.Enums
{
    public enum SkinType
    {
        Lorbevik,
        Belmetor
    }
}
