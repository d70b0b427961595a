/*
 * Picks a CultureInfo from the operating-system language Unity reports and exposes it read-only
 * through CurrentCulture. ConvertLanguageToCulture maps eleven languages to a fixed
 * language-region culture name and builds a new CultureInfo from it.
 */
using UnityEngine;
using System.Globalization;

public static class GameCultureInfo
{
    /// <summary>
    /// This runs once, when the class is first used. The culture reflects the language reported at
    /// that moment and does not change afterwards.
    /// </summary>
    private static CultureInfo currentCulture = ConvertLanguageToCulture(Application.systemLanguage);
    public static CultureInfo CurrentCulture
    {
        get { return currentCulture; }
    }

    private static CultureInfo ConvertLanguageToCulture(SystemLanguage l)
    {
        switch (l)
        {
            case SystemLanguage.Belarusian:
                return new CultureInfo("be-BY");
            case SystemLanguage.Bulgarian:
                return new CultureInfo("bg-BG");
            case SystemLanguage.Czech:
                return new CultureInfo("cs-CZ");
            case SystemLanguage.Danish:
                return new CultureInfo("da-DK");
            case SystemLanguage.Dutch:
                return new CultureInfo("nl-BE");
            case SystemLanguage.English:
                return new CultureInfo("en-US");
            case SystemLanguage.Finnish:
                return new CultureInfo("fi-FI");
            case SystemLanguage.French:
                return new CultureInfo("fr-FR");
            case SystemLanguage.German:
                return new CultureInfo("de-DE");
            case SystemLanguage.Slovak:
                return new CultureInfo("sk-SK");
            case SystemLanguage.Polish:
                return new CultureInfo("pl-PL");
        }

        // Every language without a case above, including SystemLanguage.Unknown, ends up here and
        // gets en-US.
        return new CultureInfo("en-US");
    }
}
