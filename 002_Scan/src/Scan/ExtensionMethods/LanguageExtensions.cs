/*
 * Describes each supported UI language in two ways: an IETF culture tag such as en-US, and a menu
 * label with the native name followed by the English name in parentheses. Both switches list the
 * same values, and each treats None as English. Unknown values are logged and fall back to
 * English, so callers still receive a usable culture name and label.
 */
using CtxLog;
using Scan.DataTypes.Enums;

namespace Scan.ExtensionMethods
{
    public static class LanguageExtensions
    {
        public static string IsoName(this LanguageType language)
        {
            switch (language)
            {
                case LanguageType.ChineseSimplified:
                    return "zh-CN";

                // None shares English's tag, so an unset language still yields a valid culture.
                case LanguageType.None:
                case LanguageType.English:
                    return "en-US";

                case LanguageType.French:
                    return "fr-FR";

                case LanguageType.German:
                    return "de-DE";

                case LanguageType.Italian:
                    return "it-IT";

                case LanguageType.Japanese:
                    return "ja-JP";

                case LanguageType.Korean:
                    return "ko-KR";

                case LanguageType.Polish:
                    return "pl-PL";

                // Portuguese uses the Portugal region tag pt-PT.
                case LanguageType.Portuguese:
                    return "pt-PT";

                case LanguageType.Russian:
                    return "ru-RU";

                case LanguageType.Spanish:
                    return "es-ES";

                case LanguageType.Turkish:
                    return "tr-TR";

                // This fallback matches the None and English case, which keeps the tag and the
                // Text label consistent for unknown values.
                default:
                    Log.Error($"Unknown language: {language}");
                    return "en-US";
            }
        }

        /// <summary>
        /// Mirrors the cases of IsoName, so a value added to one switch belongs in the other as
        /// well.
        /// </summary>
        public static string Text(this LanguageType language)
        {
            switch (language)
            {
                case LanguageType.ChineseSimplified:
                    return "中文 (Chinese)";

                case LanguageType.None:
                case LanguageType.English:
                    return "English (English)";

                case LanguageType.French:
                    return "Français (French)";

                case LanguageType.German:
                    return "Deutsch (German)";

                case LanguageType.Italian:
                    return "Italiano (Italian)";

                case LanguageType.Japanese:
                    return "日本語 (Japanese)";

                case LanguageType.Korean:
                    return "한국인 (Korean)";

                case LanguageType.Polish:
                    return "Polski (Polish)";

                case LanguageType.Portuguese:
                    return "Português (Portuguese)";

                case LanguageType.Russian:
                    return "Русский (Russian)";

                case LanguageType.Spanish:
                    return "Español (Spanish)";

                case LanguageType.Turkish:
                    return "Türkçe (Turkish)";

                // Unknown values get the same English label as None.
                default:
                    Log.Error($"Unknown language: {language}");
                    return "English (English)";
            }
        }
    }
}
