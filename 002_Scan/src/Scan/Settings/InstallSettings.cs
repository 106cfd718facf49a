/*
 * Holds install-wide values read once from Language.ini in the program folder: an OEM code and a
 * language. The OEM code chooses the skin and the registry module, and that module supplies the
 * brand, product, version and build strings. Until Initialize succeeds, OEM stays 0 and Language
 * stays English.
 */
using AMS.Profile;
using CtxLog;
using Scan.DataTypes.Enums;
using Scan.Helpers;
using System;
using System.IO;

namespace Scan.Settings
{
    public static class InstallSettings
    {
        private static int OEM { get; set; }

        public static SkinType Skin
        {
            get
            {
                // OEM 0 selects the first skin; every other value, including codes the ini does
                // not know, selects the second.
                switch (OEM)
                {
                    case 0: return SkinType.Belmetor;
                    default: return SkinType.Lorbevik;
                }
            }
        }

        public static VelnoTia.VelnoTiaProduct RegistryModule
        {
            get
            {
                // Only OEM 10 selects the alternate module; every other code gets the other one.
                switch (OEM)
                {
                    case 10: return VelnoTia.VelnoTiaModule.SmartWorksIvo;
                    default: return VelnoTia.VelnoTiaModule.NextimageTorriro;
                }
            }
        }

        public static string Brand => RegistryModule.Brand;

        public static string Product => RegistryModule.Product;

        public static string Version => RegistryModule.Version;

        public static string Build => RegistryModule.InstallBuild;

        public static LanguageType Language { get; private set; } = LanguageType.English;

        public static void Initialize(int oemOverwrite)
        {
            try
            {
                // The Ini is built before ParseSettings runs. If opening it throws, the exception
                // is logged and even a non-negative override is not applied, so OEM and Language
                // keep their earlier values.
                ParseSettings(new Ini(Path.Combine(PathHelper.ProgramPath(), "Language.ini")), oemOverwrite);
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
        }

        private static void ParseSettings(IReadOnlyProfile profile, int oemOverwrite)
        {
            // A negative override means the ini decides. For example, -1 reads Main/OEM with 0 as
            // the fallback, while 3 sets OEM to 3 whatever the file says.
            OEM = oemOverwrite >= 0 ? oemOverwrite : profile.GetValue("Main", "OEM", 0);

            Language = ParseLanguageType(profile.GetValue("Main", "Code", ""));
        }

        private static LanguageType ParseLanguageType(string language)
        {
            // The value is lower-cased first, so "DE-DE" matches. A null value gives a null switch
            // subject and falls to the default, as any unlisted code does.
            switch (language?.ToLower(TELSALIA.Logic.OS.Culture.NeutralCulture))
            {
                case "de-de": return LanguageType.German;
                case "en-us": return LanguageType.English;
                case "es-es": return LanguageType.Spanish;
                case "fr-fr": return LanguageType.French;
                case "it-it": return LanguageType.Italian;
                case "ja-jp": return LanguageType.Japanese;
                case "ko-kr": return LanguageType.Korean;
                case "pl-pl": return LanguageType.Polish;
                case "pt-pt": return LanguageType.Portuguese;
                case "ru-ru": return LanguageType.Russian;
                case "tr-tr": return LanguageType.Turkish;
                case "zh-cn": return LanguageType.ChineseSimplified;
                default: return LanguageType.English;
            }
        }
    }
}
