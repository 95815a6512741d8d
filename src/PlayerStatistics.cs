/*
 * Caches player statistics read through PlayFabManager and sends single-statistic updates back to
 * PlayFab. The cache starts empty in Start and Restart, is filled with eight named statistics on
 * the first GetStatistics call, and is then returned as a read-only view. UpdateUserStatistic does
 * not touch the cache, so later reads keep returning the cached values until Restart clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections.ObjectModel;
using PlayFab.ClientModels;
using PlayFab;

/// <summary>
/// Player Statistics manager.
/// Basically a wrapper between what game app does and PlayFab.
/// </summary>
public class PlayerStatistics : MonoBehaviour
{
    public const string LEVEL_STATS_KEY = "Level";
    public const string XP_STATS_KEY = "XP";
    public const string TOTAL_WON_STATS_KEY = "TotalWonGames";
    public const string TOTAL_LOST_STATS_KEY = "TotalLossGames";
    public const string GAMES_PLAYED_STATS_KEY = "TotalGamesPlayed";
    public const string TIME_PLAYED_STATS_KEY = "TotalTimePlayed";
    public const string TOTAL_SCORE_KEY = "TotalScore";
    public const string TOTAL_POINTS_FORFEITED = "PointsForfeited";
    public const string LOCATION_AB_TEST = "LocationABTest";

    private List<StatisticValue> statistics;

    private void Start()
    {
        statistics = new List<StatisticValue>();
    }

    public void Restart()
    {
        statistics = new List<StatisticValue>();
    }

    private void GetStatsFromPlayFab()
    {
        AddStatsToList(LEVEL_STATS_KEY);
        AddStatsToList(XP_STATS_KEY);
        AddStatsToList(TOTAL_WON_STATS_KEY);
        AddStatsToList(TOTAL_LOST_STATS_KEY);
        AddStatsToList(TIME_PLAYED_STATS_KEY);
        AddStatsToList(TOTAL_SCORE_KEY);
        AddStatsToList(TOTAL_POINTS_FORFEITED);
        AddStatsToList(LOCATION_AB_TEST);
    }

    private void AddStatsToList(string key)
    {
        // Each value is read from PlayFabManager.GetStatistic at call time, and the list is only
        // filled while it is empty, so keys are not added twice.
        statistics.Add(new StatisticValue
        {
            StatisticName = key,
            Value = PlayFabManager.GetStatistic(key)
        });
    }

    public ReadOnlyCollection<StatisticValue> GetStatistics()
    {
        if (statistics.Count == 0)
        {
            GetStatsFromPlayFab();
        }

        if (statistics.Count == 0)
        {
            return null;
        }

        // AsReadOnly wraps the current list, so after Restart assigns a new list, a view returned
        // earlier keeps showing the old values.
        return statistics.AsReadOnly();
    }

    public void UpdateUserStatistic(string key, int value)
    {
        var request = new StatisticUpdate();
        request.StatisticName = key;
        request.Value = value;

        var updates = new List<StatisticUpdate>();
        updates.Add(request);

        PlayFabManager.UpdateUserStatistics(updates, (UpdatePlayerStatisticsResult result, PlayFabError error) =>
        {
            // Failures are only logged, and the caller gets no result either way.
            if (error != null)
                Debug.Log(error);
        });
    }
}
