/*
 * Maps the language Unity reports for the device to a LanguageCode. GetDeviceLanguage reads
 * Application.systemLanguage and GetLanguageCode translates any SystemLanguage, so chaining the
 * two gives the device's localization code.
 */
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    /// <summary>
    /// The device language and the localization code that stands for it.
    /// </summary>
    public static class LanguageUtil
    {
        public static SystemLanguage GetDeviceLanguage()
        {
            return Application.systemLanguage;
        }

        public static LanguageCode GetLanguageCode(SystemLanguage language)
        {
            switch (language)
            {
                case SystemLanguage.Spanish: return LanguageCode.ES;
                case SystemLanguage.French: return LanguageCode.FR;
                case SystemLanguage.German: return LanguageCode.DE;
                case SystemLanguage.Italian: return LanguageCode.IT;
                case SystemLanguage.Portuguese: return LanguageCode.PT;
                case SystemLanguage.Russian: return LanguageCode.RU;
                case SystemLanguage.Japanese: return LanguageCode.JA;
                case SystemLanguage.Korean: return LanguageCode.KO;
                // All three Chinese entries, including the generic one, share ZH, so simplified
                // and traditional are not told apart.
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional: return LanguageCode.ZH;
                case SystemLanguage.Turkish: return LanguageCode.TR;
                case SystemLanguage.Dutch: return LanguageCode.NL;
                case SystemLanguage.Polish: return LanguageCode.PL;
                case SystemLanguage.Swedish: return LanguageCode.SV;
                case SystemLanguage.Arabic: return LanguageCode.AR;
                // Any language not listed above, including English and SystemLanguage.Unknown,
                // falls back to EN; for example, Greek gives EN.
                default: return LanguageCode.EN;
            }
        }
    }
}
