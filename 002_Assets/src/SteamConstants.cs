/*
 * Maps Steam client language names to uppercase ISO 639-1 two-letter codes through a dictionary
 * filled once in the static constructor. TryGetISO6391Language is the only way to read it, and it
 * returns false for an unknown name.
 */
using System.Collections.Generic;

public static class SteamConstants
{
    public const uint APP_ID = 0u;

    private static readonly Dictionary<string, string> STEAM_LANG_TO_ISO_639_1_LANG;

    static SteamConstants()
    {
        // Several names share one code: schinese and tchinese both give ZH, and portuguese and
        // brazilian both give PT, so the map cannot be reversed to find the Steam name. Add throws
        // on a duplicate key, so each Steam name must appear once.
        Dictionary<string, string> languageCodeByLanguageName = new Dictionary<string, string>();
        languageCodeByLanguageName.Add("english", "EN");
        languageCodeByLanguageName.Add("german", "DE");
        languageCodeByLanguageName.Add("french", "FR");
        languageCodeByLanguageName.Add("italian", "IT");
        languageCodeByLanguageName.Add("koreana", "KO");
        languageCodeByLanguageName.Add("spanish", "ES");
        languageCodeByLanguageName.Add("schinese", "ZH");
        languageCodeByLanguageName.Add("tchinese", "ZH");
        languageCodeByLanguageName.Add("russian", "RU");
        languageCodeByLanguageName.Add("thai", "TH");
        languageCodeByLanguageName.Add("japanese", "JA");
        languageCodeByLanguageName.Add("portuguese", "PT");
        languageCodeByLanguageName.Add("polish", "PL");
        languageCodeByLanguageName.Add("danish", "DA");
        languageCodeByLanguageName.Add("dutch", "NL");
        languageCodeByLanguageName.Add("finnish", "FI");
        languageCodeByLanguageName.Add("norwegian", "NO");
        languageCodeByLanguageName.Add("swedish", "SV");
        languageCodeByLanguageName.Add("hungarian", "HU");
        languageCodeByLanguageName.Add("czech", "CS");
        languageCodeByLanguageName.Add("romanian", "RO");
        languageCodeByLanguageName.Add("turkish", "TR");
        languageCodeByLanguageName.Add("arabic", "AR");
        languageCodeByLanguageName.Add("brazilian", "PT");
        languageCodeByLanguageName.Add("bulgarian", "BG");
        languageCodeByLanguageName.Add("greek", "EL");
        languageCodeByLanguageName.Add("ukrainian", "UK");
        STEAM_LANG_TO_ISO_639_1_LANG = languageCodeByLanguageName;
    }

    public static bool TryGetISO6391Language(string steamLanguage, out string isoLanguage)
    {
        // The dictionary uses the default ordinal comparer, so the lookup is case-sensitive and
        // "English" fails where "english" succeeds. A null key throws ArgumentNullException.
        return STEAM_LANG_TO_ISO_639_1_LANG.TryGetValue(steamLanguage, out isoLanguage);
    }
}
