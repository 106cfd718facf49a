/*
 * Thirteen values, None (0) first, so an unset language reads as None; English (1) and the other
 * languages follow.
 */
namespace Scan.DataTypes.Enums
{
    public enum LanguageType
    {
        None,
        English,
        German,
        French,
        Italian,
        Spanish,
        Portuguese,
        Polish,
        Turkish,
        Russian,
        Korean,
        ChineseSimplified,
        Japanese
    }
}
