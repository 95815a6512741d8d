/*
 * Turns the end of a match into rewards and records for the white player. WinMatch and LostMatch
 * first classify the result as normal, gammon or backgammon from the board. They then award XP
 * through CalcTotalXP, update the win or loss counters, advance daily goals and log analytics. The
 * result's base value (1, 2 or 3) is kept in baseVictoryValue and multiplied by the doubling
 * cube's value to give the points scored or forfeited. While the tutorial runs offline,
 * FilterOfflineFTUE cuts both paths short and saves only the result as JSON plus the match stats.
 */
using Zalnorel.Backgammon;
using UnityEngine;
using Zalnorel.Backgammon.UI;
using Zalnorel.Backgammon.Persistence;
using Zalnorel.Backgammon.LevelingSystem;

public class MatchExperience : MonoBehaviour
{
    [SerializeField]
    private Board board;
    [SerializeField]
    private Player whitePlayer;
    [SerializeField]
    private Player blackPlayer;
    [SerializeField]
    private DoublingCube doublingCube;

    /// <summary>
    /// Base points of the result: 1 for a normal win, 2 for a gammon, 3 for a backgammon.
    /// CalculateDoubleCubePoints multiplies it by the cube value.
    /// </summary>
    private int baseVictoryValue = 1;
    /// <summary>
    /// When set, CalcTotalXP doubles the XP of the result it computes. Within this class, only
    /// ActivateDoubleXP sets it.
    /// </summary>
    private bool doubleXPActive;


    public void ActivateDoubleXP()
    {
        doubleXPActive = true;
    }


    public void LostMatch()
    {
        // During an offline tutorial the result is only stored locally, so XP, counters, daily
        // goals and analytics are all skipped.
        if (FilterOfflineFTUE(false))
            return;

        LevelConfig levelConfig = PlayFabManager.TitleData.levelConfig;
        // A loss earns the flat defeat XP whatever its size; only the points forfeited depend on
        // gammon or backgammon.
        float earnedXP = levelConfig.xpPerDefeat;
        CalcTotalXP(earnedXP);
        LevelingController.Instance.win_Type = WinType.LOST;
        User.Instance.IncrementLosses();

        // With no checkers in white's home the loss scores 2, or 3 if black meets the backgammon
        // condition. Example: a backgammon with the cube on 4 forfeits 3 × 4 = 12 points.
        if (board.GetHome(Player.PlayerColor.WHITE).NumOfCheckers == 0)
        {
            baseVictoryValue = 2;
            if (board.CheckBackgammonCondition(Player.PlayerColor.BLACK))
                baseVictoryValue = 3;
        }

        CheckDailyGoals(false);
        User.Instance.AddToTotalPointsForfeited(CalculateDoubleCubePoints(baseVictoryValue));

        GatherDataForAnalytics(false);
    }


    public void WinMatch()
    {
        if (FilterOfflineFTUE(true))
            return;

        User.Instance.IncrementWins();

        LevelConfig levelConfig = PlayFabManager.TitleData.levelConfig;

        // Starts as a normal win and is raised below; the win type, XP amount and base value
        // change together.
        WinType typeOfVictory = WinType.NORMAL;
        float earnedXP = levelConfig.xpPerNormalVictory;


        if (board.GetHome(Player.PlayerColor.BLACK).NumOfCheckers == 0)
        {
            typeOfVictory = WinType.GAMMON;
            earnedXP = levelConfig.xpPerGammonVictory;
            baseVictoryValue = 2;
            if (board.CheckBackgammonCondition(Player.PlayerColor.WHITE))
            {
                typeOfVictory = WinType.BACKGAMMON;
                earnedXP = levelConfig.xpPerBackgammonVictory;
                baseVictoryValue = 3;
            }
        }

        LevelingController.Instance.win_Type = typeOfVictory;
        CalcTotalXP(earnedXP);
        CheckDailyGoals(true);
        // Example: a gammon (2) with the cube on 8 adds 16 to the total score.
        User.Instance.AddToTotalScore(CalculateDoubleCubePoints(baseVictoryValue));
        GatherDataForAnalytics(true);
    }

    /// <summary>
    /// Win and safe-play goals count only on a win, with safe play read from the white player. Play
    /// and mastered-location goals count on every finished match, and the goal progress is then
    /// saved.
    /// </summary>
    void CheckDailyGoals(bool win)
    {
        if (win)
        {
            DailyGoalsManager.Instance.CompleteDailyGoalTask(GoalType.win, 1);

            if (whitePlayer.SafePlay)
            {
                DailyGoalsManager.Instance.CompleteDailyGoalTask(GoalType.safePlays, 1);
            }
        }

        DailyGoalsManager.Instance.CompleteDailyGoalTask(GoalType.play, 1);

        if (LocationGoalManager.Instance.GetSelectedLocation().Mastered)
        {
            DailyGoalsManager.Instance.CompleteDailyGoalTask(GoalType.playMastered, 1);
        }

        DailyGoalsManager.Instance.SaveDailyGoalsData();
    }

    /// <summary>
    /// Advances the hit goal by the blots white hit and the block goal by the moves black had
    /// blocked, both taken from this match's status.
    /// </summary>
    void CheckAdditionalDailyGoals(PlayerMatchStatus whitePlayerStatus)
    {
        DailyGoalsManager.Instance.CompleteDailyGoalTask(GoalType.hit, whitePlayerStatus.blotHit);
        DailyGoalsManager.Instance.CompleteDailyGoalTask(GoalType.block, blackPlayer.MatchStatus().movesBlocked);
    }

    /// <summary>
    /// Double XP doubles the base amount and records that it was used; the tutorial then overrides
    /// everything with xpPerFTUEGame, or 100 when that config is 0. Example: a base of 45 with
    /// double XP gives 90, but inside the tutorial the FTUE amount is used instead. The result is
    /// floored into LevelingController, and the leveling screen is flagged to show.
    /// </summary>
    void CalcTotalXP(float initialValue)
    {
        PlayerMatchStatus whitePlayerStatus = whitePlayer.MatchStatus();
        PlayerMatchStatus blackPlayerStatus = blackPlayer.MatchStatus();

        LevelConfig levelConfig = PlayFabManager.TitleData.levelConfig;
        float totalEarnedXP = initialValue;

        if (doubleXPActive)
        {
            totalEarnedXP = totalEarnedXP * 2;
            LocalUserSettings.usedDoubleXPLastGame = true;
        }
        else
        {
            LocalUserSettings.usedDoubleXPLastGame = false;
        }

        if (LocalUserSettings.isRunningFTUE)
        {
            if (levelConfig.xpPerFTUEGame == 0)
                totalEarnedXP = 100;
            else
                totalEarnedXP = levelConfig.xpPerFTUEGame;
        }

        // Stats and the extra hit and block goals are recorded here, so both the win and the loss
        // path get them.
        SetStats(whitePlayerStatus, blackPlayerStatus);
        CheckAdditionalDailyGoals(whitePlayerStatus);


        LevelingController.Instance.EarnedXP = Mathf.FloorToInt(totalEarnedXP);
        LevelingScreenDirector.NeedToShow = true;

    }

    /// <summary>
    /// Base value times the cube value, e.g. a normal win (1) with the cube on 2 gives 2.
    /// </summary>
    int CalculateDoubleCubePoints(int baseValue)
    {
        return baseValue * doublingCube.doublingCubeValue;
    }

    /// <summary>
    /// store the match stats in prefs.
    /// </summary>
    private void SetStats(PlayerMatchStatus whitePlayerStatus, PlayerMatchStatus blackPlayerStatus)
    {
        PlayerPrefs.SetInt("move", whitePlayerStatus.checkersMoved);
        PlayerPrefs.SetInt("hit", whitePlayerStatus.blotHit);
        PlayerPrefs.SetInt("recover", whitePlayerStatus.checkersRecovered);
        // The blocked count comes from the black player's status, unlike the other three keys.
        PlayerPrefs.SetInt("block", blackPlayerStatus.movesBlocked);
        PlayerPrefs.SetString("LastLocation", LocationGoalManager.Instance.GetSelectedLocation().levelID);
    }

    /// <summary>
    /// Logs the result with a signed pip score: on a win, black's remaining pip count; on a loss,
    /// white's pip count negated. The brain id reported comes from blackPlayer.
    /// </summary>
    void GatherDataForAnalytics(bool win)
    {
        string result;

        if (win)
        {
            result = "Win";
        }
        else
        {
            result = "Loss";
        }
        string location = LocationGoalManager.Instance.GetSelectedLocation().locationName;


        int pipScore;
        if (win)
        {

            pipScore = board.GetPipCount(Player.PlayerColor.BLACK);

        }
        else
        {
            pipScore = -board.GetPipCount(Player.PlayerColor.WHITE);
        }

        string whiteBrain = blackPlayer.GetBrainId().ToString();
        float matchDuration = GetTimeSinceStartMatch(board.GetMatchStartTime());

        global::AnalyticsManager.Log_GameOver(result, location, whiteBrain, pipScore, matchDuration);
        global::AnalyticsManager.Log_GameStats(whitePlayer.MatchStatus().blotHit, blackPlayer.MatchStatus().blotHit);
    }

    /// <summary>
    /// Seconds since matchStartTime rounded to one decimal: 12.34 s gives RoundToInt(123.4) = 123,
    /// then 12.3.
    /// </summary>
    private static float GetTimeSinceStartMatch(float matchStartTime)
    {
        var currentTime = Time.time;
        float timeSinceStart = currentTime - matchStartTime;
        float roundValue = Mathf.RoundToInt(timeSinceStart * 10f) / 10f;

        return roundValue;
    }

    /// <summary>
    /// Acts only when the tutorial is running and the user is not logged in. In that case it stores
    /// the outcome as OfflineFTUE JSON plus the match stats and returns true. Otherwise it returns
    /// false and the caller carries on. The classification repeats the one in WinMatch and
    /// LostMatch.
    /// </summary>
    private bool FilterOfflineFTUE(bool victory)
    {
        if (LocalUserSettings.isRunningFTUE && !PlayFabManager.IsLoggedIn)
        {
            if (victory)
            {
                WinType typeOfVictory = WinType.NORMAL;
                // Reset to a normal win before the gammon and backgammon checks raise it.
                baseVictoryValue = 1;
                if (board.GetHome(Player.PlayerColor.BLACK).NumOfCheckers == 0)
                {
                    typeOfVictory = WinType.GAMMON;
                    baseVictoryValue = 2;
                    if (board.CheckBackgammonCondition(Player.PlayerColor.WHITE))
                    {
                        typeOfVictory = WinType.BACKGAMMON;
                        baseVictoryValue = 3;
                    }
                }

                OfflineFTUE info = new OfflineFTUE() { winType = typeOfVictory, baseVictoryValue = baseVictoryValue };

                LocalUserSettings.OfflineFTUE = JsonUtility.ToJson(info);

            }
            else
            {
                if (board.GetHome(Player.PlayerColor.WHITE).NumOfCheckers == 0)
                {
                    baseVictoryValue = 2;
                    if (board.CheckBackgammonCondition(Player.PlayerColor.BLACK))
                        baseVictoryValue = 3;
                }
                OfflineFTUE info = new OfflineFTUE() { winType = WinType.LOST, baseVictoryValue = baseVictoryValue };
                LocalUserSettings.OfflineFTUE = JsonUtility.ToJson(info);
            }

            SetStats(whitePlayer.MatchStatus(), blackPlayer.MatchStatus());

            return true;
        }
        return false;
    }
}
