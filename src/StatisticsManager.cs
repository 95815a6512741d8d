/*
 * Exposes player statistics as read-only static integers. Each property reads its value from
 * PlayFabManager on every access, by a fixed string key, so it reflects whatever PlayFabManager
 * holds at that moment.
 */
using UnityEngine.Events;
using UnityEngine;


public class StatisticsManager
{
    public StatisticsManager () {
    }
    /// <summary>
    /// Every property goes through this single call, so each key string must match the statistic
    /// name PlayFabManager uses.
    /// </summary>
    static int GetStatistic(string key) {
        return PlayFabManager.GetStatistic(key);
    }

    public static int TotalDollarsSpent {
        get {
            return GetStatistic ("TotalDollarsSpent");
        }
    }
    public static int GamesPlayed {
        get {
            return GetStatistic ("GamesPlayed");
        }
    }
    public static int Rank1Total {
        get {
            return GetStatistic ("Rank1Total");
        }
    }
    public static int Rank2Total {
        get {
            return GetStatistic ("Rank2Total");
        }
    }
    public static int Rank3Total {
        get {
            return GetStatistic ("Rank3Total");
        }
    }
    public static int HandsWonTotal {
        get {
            return GetStatistic ("HandsWonTotal");
        }
    }
    public static int ChipsWonMax {
        get {
            return GetStatistic ("ChipsWonMax");
        }
    }
    public static int ChipsWonTotal {
        get {
            return GetStatistic ("ChipsWonTotal");
        }
    }
    public static int BlackjacksTotal {
        get {
            return GetStatistic ("BlackjacksTotal");
        }
    }
    public static int HandsPlayedTotal {
        get {
            return GetStatistic ("HandsPlayedTotal");
        }
    }
    public static int PlayerLevel {
        get {
            return GetStatistic ("PlayerLevel");
        }
    }
    public static int SessionCount {
        get {
            return GetStatistic ("SessionCount");
        }
    }
    public static int PurchaseCount {
        get {
            return GetStatistic ("PurchaseCount");
        }
    }
    public static int TotalPlayTime {
        get {
            return GetStatistic ("TotalPlayTime");
        }
    }
}
