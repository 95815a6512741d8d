/*
 * Keeps one persistent localization manager that picks a GameLocale for the chosen language and
 * answers string, font, asset and culture lookups from it. It raises OnLocaleChanged whenever the
 * language or pseudoloc level changes, so localized components refresh. When no locale matches the
 * language, the first locale in the list is used. The pseudoloc level then decides whether missing
 * keys, the fallback locale or all content are replaced by pseudolocalized text, a test sprite or
 * a test font. Start restores the saved language, or adopts the system language on first run. Most
 * lookups tolerate a missing manager, but Language and GetCultureInfo need both the manager and a
 * loaded locale.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationManager : MonoBehaviour
{
    /// <summary>
    /// Declared in increasing strength; the string and asset lookups compare with &gt;=, so each
    /// level includes the replacements of the levels before it.
    /// </summary>
    public enum PseudolocLevels
    {
        PSEUDOLOC_OFF,
        PSEUDOLOC_MISSING_LANGUAGES,
        PSEUDOLOC_MISSING_WORDS,
        PSEUDOLOC_ALL
    }

    public static event Action OnLocaleChanged;

    private static LocalizationManager sharedManager;

    [SerializeField]
    private SystemLanguage language = SystemLanguage.Unknown;

    [SerializeField]
    private LocalizationManager.PseudolocLevels pseudolocLevel;

    [Tooltip("The sprite that will replaces localized sprites when pseudoloc is on")]
    [SerializeField]
    private Sprite pseudolocSprite;

    [Tooltip("The font used when pseudolocing missing languages")]
    [SerializeField]
    private TMP_FontAsset pseudolocFont;

    [SerializeField]
    private GameLocale[] locales;

    private GameLocale currentLocale;

    private static Dictionary<string, SystemLanguage> supportedLanguages;

    /// <summary>
    /// The first locale doubles as the fallback, so locales must hold at least one entry.
    /// </summary>
    private GameLocale defaultLocale { get { return locales[0]; } }

    public static SystemLanguage Language
    {
        get { return sharedManager.language; }
        set
        {
            Debug.LogFormat("Set language to {0} from {1}", value, sharedManager.language);
            // Runs when the language changes, and also on the first assignment when no locale is
            // loaded yet, even if the language is the same.
            if (value != sharedManager.language || sharedManager.currentLocale == null)
            {
                // Analytics records a change only when a real previous language existed, so the
                // first assignment away from Unknown is not logged.
                if (value != sharedManager.language && sharedManager.language != SystemLanguage.Unknown)
                {
                    AnalyticsManager.Log_System_UserLanguageChanged(sharedManager.language, value);
                }

                sharedManager.language = value;
                LocalUserSettings.PreferredLanguage = value;
                // Array.Find returns null when no locale has this language, which triggers the
                // fallback below. After a fallback, currentLocale.Language differs from language,
                // which is what isMissingCurrentLanguage detects.
                sharedManager.currentLocale = Array.Find(sharedManager.locales, (L) => L.Language == value);

                if (sharedManager.currentLocale == null)
                {
                    Debug.LogFormat("No game locale found for language {0}", value);
                    sharedManager.currentLocale = sharedManager.defaultLocale;
                }
                    
                // Load rebuilds the locale's tables every time a language is applied, even if they
                // were loaded before.
                sharedManager.currentLocale.Load();

                if (OnLocaleChanged != null)
                {
                    OnLocaleChanged();
                }
            }
        }
    }

    public static PseudolocLevels PseudolocLevel
    {
        get { return sharedManager.pseudolocLevel; }
        set
        {
            if (value != sharedManager.pseudolocLevel)
            {
                sharedManager.pseudolocLevel = value;
                if (OnLocaleChanged != null)
                {
                    OnLocaleChanged();
                }
            }
        }
    }

    public static Dictionary<string, SystemLanguage> SupportedLanguages
    {
        get
        {
            // Built once, on the first access after the manager exists, then cached and keyed by
            // each locale's culture display name. Dictionary.Add throws if two locales share a
            // display name.
            if (supportedLanguages == null && sharedManager != null)
            {
                supportedLanguages = new Dictionary<string, SystemLanguage>();

                for (int i = 0; i < sharedManager.locales.Length; i++)
                {
                    supportedLanguages.Add(CultureInfo.GetCultureInfo(sharedManager.locales[i].CultureCode).DisplayName, sharedManager.locales[i].Language);
                }
            }

            return supportedLanguages;
        }
    }
    
    /// <summary>
    /// Uses the loaded locale's culture, so after a fallback it names the default locale's
    /// language, not the requested one.
    /// </summary>
    public static string LanguageName { get { return CultureInfo.GetCultureInfo(sharedManager.currentLocale.CultureCode).DisplayName; } }

    public static bool isMissingCurrentLanguage { get { return sharedManager.currentLocale.Language != sharedManager.language; } }

    public static string GetLocalizedString(string key, params object[] args)
    {
        // Returned if formatting throws, for example when args has fewer items than the string has
        // placeholders.
        string localizedString = "UNEXPECTED";

        try
        {
            localizedString = string.Format(GetLocalizedString(key), args);
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Exception processing key '{0}': {1}", key, e.Message);
        }

        return localizedString;
    }

    public static string GetLocalizedString(string key)
    {
        // Upper-cased to match GameLocale, which stores string keys upper-cased.
        key = key.ToUpper();

        if (sharedManager == null)
        {
            Debug.LogWarningFormat("Missing localizationManager, fail to localize key {0}", key);
            return string.Format("[{0}]", key);
        }

        // No locale yet: at MISSING_LANGUAGES or above the key itself is pseudolocalized;
        // otherwise it is returned in brackets.
        if (sharedManager.currentLocale == null)
        {
            if (sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_LANGUAGES)
            {
                return Pseudolocalizer.PseudolocalizeString(key);
            }
            else
            {
                return string.Format("[{0}]", key);
            }
        }

        // Example: a missing key coins returns [COINS] at PSEUDOLOC_OFF or MISSING_LANGUAGES, and
        // a pseudolocalized COINS at MISSING_WORDS or ALL.
        if (string.IsNullOrEmpty(key) || !sharedManager.currentLocale.StringTable.ContainsKey(key))
        {
            Debug.LogWarningFormat("Missing key '{0}' in language '{1}'", key, sharedManager.currentLocale.Language);

            if (sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_WORDS)
            {
                return Pseudolocalizer.PseudolocalizeString(key);
            }
            else
            {
                return string.Format("[{0}]", key);
            }
        }

        // Keys found in a fallback locale are pseudolocalized at MISSING_LANGUAGES and above,
        // which marks text shown in the wrong language.
        if (sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_LANGUAGES && sharedManager.currentLocale.Language != sharedManager.language)
        {
            return Pseudolocalizer.PseudolocalizeString(sharedManager.currentLocale.StringTable[key]);
        }

        if (sharedManager.pseudolocLevel == PseudolocLevels.PSEUDOLOC_ALL)
        {
            return Pseudolocalizer.PseudolocalizeString(sharedManager.currentLocale.StringTable[key]);
        }

        return sharedManager.currentLocale.StringTable[key];
    }
    
    public static TMP_FontAsset GetLocalizedFont(TMP_FontAsset originalFont)
    {
        if (sharedManager == null)
        {
            return originalFont;
        }

        if (sharedManager.currentLocale == null)
        {
            return originalFont;
        }

        // Unlike the string lookup, this tests for MISSING_LANGUAGES exactly, so at ALL a fallback
        // locale still goes through the font table.
        if (sharedManager.pseudolocLevel == LocalizationManager.PseudolocLevels.PSEUDOLOC_MISSING_LANGUAGES && isMissingCurrentLanguage)
        {
            return sharedManager.pseudolocFont;
        }

        Dictionary<string, TMP_FontAsset> table = sharedManager.currentLocale.FontTable;

        // When there are no replacement fonts, or below when this font's name has no entry, ALL
        // swaps in the pseudoloc font and every other level keeps the original.
        if (table == null || table.Count == 0)
        {
           
            if (sharedManager.pseudolocLevel == LocalizationManager.PseudolocLevels.PSEUDOLOC_ALL)
            {
                return sharedManager.pseudolocFont;
            }
            else
            {
                return originalFont;
            }
        }

        // Lookups are by font asset name, matching how GameLocale keys its font table.
        if (!table.ContainsKey(originalFont.name))
        {
            if (sharedManager.pseudolocLevel == LocalizationManager.PseudolocLevels.PSEUDOLOC_ALL)
            {
                return sharedManager.pseudolocFont;
            }
            else
            {
                return originalFont;
            }
        }

        return table[originalFont.name];
    }
    
    /// <summary>
    /// Follows the same steps as GetLocalizedString, returning the pseudoloc sprite instead of
    /// pseudolocalized text and null instead of a bracketed key. The localized sprite components
    /// treat null as a signal to keep their current sprite.
    /// </summary>
    public static UnityEngine.Object GetLocalizedAsset(string key)
    {
        key = key.ToUpper();

        if (sharedManager == null)
        {
            return null;
        }

        if (sharedManager.currentLocale == null)
        {
            if (sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_LANGUAGES)
            {
                return sharedManager.pseudolocSprite;
            }
            else
            {
                return null;
            }
        }

        if (string.IsNullOrEmpty(key) || !sharedManager.currentLocale.AssetTable.ContainsKey(key))
        {
            Debug.LogWarningFormat("Missing key '{0}' in language '{1}'", key, sharedManager.currentLocale.Language);

            if (sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_WORDS)
            {
                return sharedManager.pseudolocSprite;
            }
            else
            {
                return null;
            }
        }

        if (sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_LANGUAGES && isMissingCurrentLanguage)
        {
            return sharedManager.pseudolocSprite;
        }

        if (sharedManager.pseudolocLevel == LocalizationManager.PseudolocLevels.PSEUDOLOC_ALL)
        {
            return sharedManager.pseudolocSprite;
        }

        return sharedManager.currentLocale.AssetTable[key];
    }

    /// <summary>
    /// Needs the manager and a loaded locale; unlike the other lookups, it has no fallback.
    /// </summary>
    public static CultureInfo GetCultureInfo()
    {
        return CultureInfo.GetCultureInfo(sharedManager.currentLocale.CultureCode);
    }
    
    private void Awake()
    {
        // A second manager destroys its own GameObject, so the first one stays in charge.
        if (sharedManager != null)
        {
            Destroy(this.gameObject);
            return;
        }

        sharedManager = this;
        DontDestroyOnLoad(this.gameObject);

        // When DebugManager.IsDebug is false, the pseudoloc level set in the inspector is ignored.
        if (!DebugManager.IsDebug)
        {
            pseudolocLevel = PseudolocLevels.PSEUDOLOC_OFF;
        }
    }

    private void Start()
    {
        // First run with no saved preference: the device language is logged and adopted, and the
        // Language setter also stores it as the preference.
        if (LocalUserSettings.PreferredLanguage == SystemLanguage.Unknown)
        {
            AnalyticsManager.Log_System_UserLanguage(Application.systemLanguage);
            Language = Application.systemLanguage;
            LocalUserSettings.PreferredLanguage = Language;
        }
        else
        {
            Language = LocalUserSettings.PreferredLanguage;
        }

        // Raised again here after the setter, so listeners get at least one notification at
        // startup.
        if (OnLocaleChanged != null)
        {
            OnLocaleChanged();
        }

        Debug.LogFormat("Localization manager starting, system language is {0}, Pseudoloc level is {1}, string table is {2}", Language, pseudolocLevel, currentLocale.name);
    }

    private void OnDestroy()
    {
        // Only the active manager clears the static, so destroying a duplicate leaves the real
        // manager reachable.
        if (sharedManager == this)
        {
            sharedManager = null;
        }
    }
}
