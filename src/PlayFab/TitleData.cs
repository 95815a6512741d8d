/*
 * Builds a typed view of PlayFab title data, which arrives as a map from key to JSON text. Parse
 * stores the raw map and then runs one parser per section. Each parser reads a fixed key through
 * ParseNormalData. A missing key logs an error and a bad value logs a warning; either way that
 * section is left at null while the other sections still parse. The raw map stays on the instance
 * so that LoadVariants can later replace configuration with a variant chosen by ABTestManager.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace PlayFab
{
    public class TitleData
    {
        public Configuration configuration;
        public ABTest[] abTests;
        public DefaultSettings defaults;
        public CrossPromotionInfoArray crossPromotionInfo;
        public LevelConfig levelConfig;
        public List<Zalnorel.Backgammon.Goals.LocationInfo> locationsInfo;
        public List<Zalnorel.Backgammon.Goals.LocationGoalsInfo> locationsGoalsInfo;
        public Dictionary<string, bool> abTestToggle;
        public AIConfiguration[] aiConfig;
        public ContactUsInfo contactUsInfo;
        public DailyGoalsConfig dailyGoalsConfig;
        public DailyLoginBonusConfig dailyLoginBonusConfig;

        /// <summary>
        /// The raw key-to-JSON map kept after construction. Only LoadVariants reads it afterwards.
        /// </summary>
        private Dictionary<string, string> data;

        /// <summary>
        /// Private, so instances come only from GenerateNewTitleData or Parse.
        /// </summary>
        private TitleData() { }

        /// <summary>
        /// The parsers are independent: each reads the map on its own and none reads fields set
        /// earlier, so their order does not matter. For example, if "aiConfig" is absent, an error
        /// is logged, aiConfig stays null, and every other section still parses.
        /// </summary>
        public static TitleData Parse(Dictionary<string, string> data)
        {
            // Creating the instance here stores the raw map, which LoadVariants needs later.
            TitleData result = GenerateNewTitleData(data);

            result.configuration = ParseConfiguration(data);
            result.abTestToggle = ParseABToggles(data);
            result.abTests = ParseABTests(data);
            result.defaults = ParseDefaults(data);
            result.crossPromotionInfo = ParseCrossPromotion(data);
            result.levelConfig = ParseLevelConfig(data);
            result.locationsInfo = ParseLocations(data);
            result.locationsGoalsInfo = ParseLocationGoals(data);
            result.aiConfig = ParseAIConfig(data);
            result.contactUsInfo = ParseContactUsInfo(data);
            result.dailyLoginBonusConfig = ParseDailyLoginBonusConfig(data);
            result.dailyGoalsConfig = ParseDailyGoalsConfig(data);

            return result;
        }

        /// <summary>
        /// Returns an instance with only the raw map set. Every typed field stays null until Parse
        /// or LoadVariants fills it.
        /// </summary>
        public static TitleData GenerateNewTitleData(Dictionary<string, string> data)
        {
            return new TitleData
            {
                data = data
            };
        }

        /// <summary>
        /// The shared reader behind every section parser; it deserializes data[key] as T. For the
        /// class, array and collection types used here, default(T) is null. That null is returned
        /// when the key is missing or the text fails to convert, so every section may be null.
        /// </summary>
        public static T ParseNormalData<T>(Dictionary<string, string> data, string key)
        {
            if (CheckKey(key, data))
            {
                T t;
                // The catch takes any exception, so malformed text or a type mismatch logs a
                // warning with the key and raw text instead of throwing. A JSON literal null
                // deserializes to null without any warning.
                try
                {
                    t = JsonConvert.DeserializeObject<T>(data[key]);
                }
                catch
                {
                    Debug.LogWarning("Unable to convert JSON, using default value. Key: " + key + " Data: " + data[key]);
                    t = default(T);
                }
                return t;
            }
            return default(T);
        }

        public static Configuration ParseConfiguration(Dictionary<string, string> data)
        {
            return ParseNormalData<Configuration>(data, "configuration");
        }

        public static ABTest[] ParseABTests(Dictionary<string, string> data)
        {
            return ParseNormalData<ABTest[]>(data, "abTests");
        }

        public static DefaultSettings ParseDefaults(Dictionary<string, string> data)
        {
            return ParseNormalData<DefaultSettings>(data, "defaults");
        }

        public static CrossPromotionInfoArray ParseCrossPromotion(Dictionary<string, string> data)
        {
            // The key is "crossPromotion", which differs from the field name crossPromotionInfo.
            return ParseNormalData<CrossPromotionInfoArray>(data, "crossPromotion");
        }

        public static LevelConfig ParseLevelConfig(Dictionary<string, string> data)
        {
            return ParseNormalData<LevelConfig>(data, "levelConfig");
        }

        public static List<Zalnorel.Backgammon.Goals.LocationInfo> ParseLocations(Dictionary<string, string> data)
        {
            // Reads the key "onlyLocations", not a key matching the field name.
            return ParseNormalData<List<Zalnorel.Backgammon.Goals.LocationInfo>>(data, "onlyLocations");
        }

        public static List<Zalnorel.Backgammon.Goals.LocationGoalsInfo> ParseLocationGoals(Dictionary<string, string> data)
        {
            return ParseNormalData<List<Zalnorel.Backgammon.Goals.LocationGoalsInfo>>(data, "locationGoals");
        }

        public static Dictionary<string, bool> ParseABToggles(Dictionary<string, string> data)
        {
            return ParseNormalData<Dictionary<string, bool>>(data, "abTestToggle");
        }

        public static DailyGoalsConfig ParseDailyGoalsConfig(Dictionary<string, string> data)
        {
            return ParseNormalData<DailyGoalsConfig>(data, "dailyGoalsConfig");
        }

        public static AIConfiguration[] ParseAIConfig(Dictionary<string, string> data)
        {
            return ParseNormalData<AIConfiguration[]>(data, "aiConfig");
        }

        public static ContactUsInfo ParseContactUsInfo(Dictionary<string, string> data)
        {
            return ParseNormalData<ContactUsInfo>(data, "contactUsInfo");
        }

        public static DailyLoginBonusConfig ParseDailyLoginBonusConfig(Dictionary<string, string> data)
        {
            return ParseNormalData<DailyLoginBonusConfig>(data, "dailyLoginBonusConfig");
        }

        /// <summary>
        /// Logs an error when the key is missing. A null map throws from ContainsKey instead.
        /// </summary>
        private static bool CheckKey(string key, Dictionary<string, string> data)
        {
            if (data.ContainsKey(key))
                return true;
            Debug.LogErrorFormat("Title Data missing key '{0}'", key);
            return false;
        }

        /// <summary>
        /// Must run after Parse or GenerateNewTitleData, because it reads the stored map. The key
        /// is "configuration" with ABTestManager.configVariant() appended; a variant "B" reads
        /// "configurationB". If that key is missing, an error is logged and configuration keeps its
        /// current value. Unlike ParseNormalData, malformed text here throws.
        /// </summary>
        public void LoadVariants()
        {
            string configVariant = ABTestManager.configVariant();

            if (CheckKey("configuration" + configVariant, data))
                configuration = JsonConvert.DeserializeObject<Configuration>(data["configuration" + configVariant]);
        }
    }
}
