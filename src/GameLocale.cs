/*
 * A Unity asset holding one locale's data: a CSV string table, a key-to-asset table and font
 * replacements, which Load turns into three lookup dictionaries. The StringTable, AssetTable and
 * FontTable getters call Load on first use and then return the cached dictionaries. A later call
 * to Load rebuilds all three from scratch. String keys are stored upper-cased, so callers must
 * upper-case keys before lookup. Duplicate keys are logged, and the first entry wins.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName = "New Locale", menuName = "Game Locale")]
public class GameLocale : ScriptableObject
{
    [SerializeField]
    private SystemLanguage language = SystemLanguage.Unknown;

    [SerializeField]
    private string cultureCode = string.Empty;

    [SerializeField]
    private TextAsset stringTable;

    [SerializeField]
    private AssetEntry[] assetTable;

    [SerializeField]
    private FontEntry[] replacementFonts;

    /// <summary>
    /// Filled only by Load and null until then, which is why each table getter checks loaded first.
    /// </summary>
    private Dictionary<string, string> stringDictionary;
    private Dictionary<string, UnityEngine.Object> assetDictionary;
    private Dictionary<string, TMP_FontAsset> fontDictionary;
    private bool loaded = false;

    public SystemLanguage Language
    {
        get { return language; }
    }

    public string RawStringTable
    {
        get { return stringTable.text; }
    }

    public Dictionary<string, string> StringTable
    {
        get
        {
            if (!loaded)
            {
                Load();
            }

            return stringDictionary;
        }
    }

    public Dictionary<string, UnityEngine.Object> AssetTable
    {
        get
        {
            if (!loaded)
            {
                Load();
            }

            return assetDictionary;
        }
    }

    public Dictionary<string, TMP_FontAsset> FontTable
    {
        get
        {
            if (!loaded)
            {
                Load();
            }

            return fontDictionary;
        }
    }

    public string CultureCode
    {
        get { return cultureCode; }
    }

    private static void DebugLog(string s)
    {
    }

	public void Load()
	{
        stringDictionary = new Dictionary<string, string>();
        assetDictionary = new Dictionary<string, UnityEngine.Object>();
        fontDictionary = new Dictionary<string, TMP_FontAsset>();

        if (stringTable != null)
        {
            DebugLog("opening string table: " + RawStringTable);
            // Splits on any of the three line-ending styles, so a table saved with Windows, old
            // Mac or Unix endings parses the same way.
            string[] lines = Regex.Split(RawStringTable, "\r\n|\r|\n");

            DebugLog(string.Format("Found {0} lines", lines.Length));

            if (lines.Length > 0)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    if (string.IsNullOrEmpty(line))
                    {
                        continue;
                    }

                    // Only the first comma separates key from value, so values may contain commas
                    // but keys cannot; the value is not parsed further as CSV.
                    int separatorIdx = line.IndexOf(',');
                    if (separatorIdx == -1)
                    {
                        Debug.LogWarning("Non-empty CSV line found missing ','");
                        continue;
                    }

                    string key = line.Substring(0, separatorIdx);
                    string value = line.Substring(separatorIdx + 1);

                    // A line that is just "," is skipped silently, while a blank key that has a
                    // value is reported as an error below.
                    if (string.IsNullOrEmpty(key) && string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(key))
                    {
                        Debug.LogErrorFormat("String Table: blank key on line {0} : '{1}'\n in file {2}", i, line, stringTable.name);
                        continue;
                    }

                    // Keys are upper-cased so lookups ignore case, as long as the caller
                    // upper-cases too, as LocalizationManager does.
                    key = key.ToUpper();

                    //remove one set of double-quotes from the beginning and end of the string, if they're there.
                    value = Regex.Replace(value, "^\"", string.Empty);
                    // Trace: the value "Say ""hi""\nnow" loses its outer quotes. Then each ""
                    // becomes " and each backslash-n pair becomes a newline, giving Say "hi" on
                    // one line and now on the next.
                    value = Regex.Replace(value, "\"$", string.Empty);

                    //replace double-double-quotes with double-quotes, which is what it refers to
                    value = value.Replace("\"\"", "\"");

                    //replace double-backslash-n with newline
                    value = value.Replace("\\n", "\n");

                    try
                    {
                        DebugLog(string.Format("Adding string {0} : {1}", key, value));
                        // Normalize composes characters to Unicode form C so equal text has one
                        // representation. A duplicate key makes Add throw ArgumentException, which
                        // is caught, so the first value is kept.
                        stringDictionary.Add(key, value.Normalize());
                    }
                    catch (System.ArgumentException)
                    {
                        Debug.LogErrorFormat("Failed to add key '{0}', already exists with value '{1}'", key, stringDictionary[key]);
                    }
                }
            }
        }

        // Null entries are skipped. Asset keys are stored as written, without upper-casing, while
        // LocalizationManager upper-cases the key it looks up, so an entry only matches if its key
        // is already upper-case.
        for (int i = 0; i < assetTable.Length; i++)
        {
            if (assetTable[i] != null)
            {
                try
                {
                    assetDictionary.Add(assetTable[i].key, assetTable[i].asset);
                }
                catch (System.ArgumentException)
                {
                    Debug.LogErrorFormat("Failed to add asset key '{0}', already exists with value '{1}'", assetTable[i].key, assetDictionary[assetTable[i].key].name);
                }
            }
        }

        for (int i = 0; i < replacementFonts.Length; i++)
        {
            // An entry is used only when both fonts are set. It is keyed by the original font's
            // asset name, so two different fonts with the same name collide.
            if (replacementFonts[i] != null && replacementFonts[i].original != null && replacementFonts[i].replacement != null)
            {
                try
                {
                    fontDictionary.Add(replacementFonts[i].original.name, replacementFonts[i].replacement);
                }
                catch (System.ArgumentException)
                {
                    Debug.LogErrorFormat("Failed to add font key '{0}', already exists with value '{1}'", replacementFonts[i].original.name, fontDictionary[replacementFonts[i].original.name].name);
                }
            }
        }

        // Set last, so the getters keep calling Load until one full pass has finished.
        loaded = true;
	}

    /// <summary>
    /// Serializable so Unity can show and save the asset table rows in the inspector.
    /// </summary>
    [System.Serializable]
    public class AssetEntry
    {
        public string key;
        public Object asset;
    }

    [System.Serializable]
    public class FontEntry
    {
        public TMP_FontAsset original;

        public TMP_FontAsset replacement;
    }
}
