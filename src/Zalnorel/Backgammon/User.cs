using System;
using System.Collections.ObjectModel;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Zalnorel.Backgammon.Goals;
using Zalnorel.Backgammon.LevelingSystem;

namespace Zalnorel.Backgammon
{
    /// <summary>
    /// The signed-in player. Persistent singleton that owns the player's inventory, location goals,
    /// level, statistics and power-up unlocks, loads them once LoginManager reports the login, and
    /// forwards to them.
    /// </summary>
    public class User : MonoBehaviour
    {
        public delegate void OnExperienceGained(int newLevel, float progression);
        public event OnExperienceGained onExperienceGained;

        public delegate void OnGoalUpdated(float progression, float oldProgression, string locationId);
        public event OnGoalUpdated onGoalUpdated;

        public delegate void OnCoinsGained(Vector3 origin, int amount);
        public event OnCoinsGained onCoinsGained;

        const string CreatedOnKey = "createdOn";
        const string FirstPurchaseKey = "hasMadeFirstPurchase";

        private static User instance;
        public static User Instance { get { return instance; } }

        private event EventHandler onLoggedIn;
        private bool loggedIn;

        private PlayerInventory inventory;
        private PlayerStatistics statistics;
        private PowerUpUnlock powerUpUnlock;
        [SerializeField] private PlayerLevel playerLevel = new PlayerLevel();
        private PlayerGoals locationGoals;

        private int totalWins;
        private int totalLosses;
        private int totalScore;
        private int totalPointsForfeited;
        private int totalTime;

        /// <summary>
        /// When the account was first seen; read from the account on login.
        /// </summary>
        public DateTime createdOn;

        public PlayerInventory Inventory { get { return inventory; } }
        public PlayerGoals LocationGoals { get { return locationGoals; } }

        /// <summary>
        /// Fraction of the current level completed.
        /// </summary>
        public float LevelProgression { get { return playerLevel.Progression; } }

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);

            // The parts live on this object; a scene may already have placed them.
            inventory = GetComponentInChildren<PlayerInventory>();
            if (inventory == null)
                inventory = gameObject.AddComponent<PlayerInventory>();
            statistics = GetComponentInChildren<PlayerStatistics>();
            if (statistics == null)
                statistics = gameObject.AddComponent<PlayerStatistics>();
            powerUpUnlock = GetComponentInChildren<PowerUpUnlock>();
            if (powerUpUnlock == null)
                powerUpUnlock = gameObject.AddComponent<PowerUpUnlock>();

            locationGoals = new PlayerGoals(this);
            playerLevel.onLevelChanged += inventory.ReloadOnLevelUp;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        #region Login

        /// <summary>
        /// Called by LoginManager once the account, user data, catalog and store are loaded. Reads
        /// the level and statistics, starts loading the goals, and then tells the listeners.
        /// </summary>
        public void LoggedIn()
        {
            RefreshStats();
            LoadCreatedOn();
            locationGoals.GetGoals();

            loggedIn = true;
            if (onLoggedIn != null)
                onLoggedIn(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds a login listener; when the login already happened it is called at once.
        /// </summary>
        public void OnLoggedIn(EventHandler handler)
        {
            onLoggedIn += handler;
            if (loggedIn)
                handler(this, EventArgs.Empty);
        }

        public void RemoveLoggedInEvent(EventHandler handler)
        {
            onLoggedIn -= handler;
        }

        /// <summary>
        /// Forgets the session so the next login loads everything again, e.g. after linking to
        /// another account.
        /// </summary>
        public void Restart()
        {
            loggedIn = false;
            inventory.Restart();
            inventory.loaded = false;
            statistics.Restart();
        }

        private void LoadCreatedOn()
        {
            string created = PlayFabManager.GetStringValue(CreatedOnKey);
            DateTime value;
            if (string.IsNullOrEmpty(created) || !DateTime.TryParse(created, null, System.Globalization.DateTimeStyles.RoundtripKind, out value))
            {
                value = DateTime.Now;
                PlayFabManager.SetValue(CreatedOnKey, value.ToString("o"));
            }
            createdOn = value;
        }

        #endregion

        #region Inventory

        /// <summary>
        /// Adds an inventory listener; when the inventory is already loaded it is called at once.
        /// </summary>
        public void AddListenerToOnInventoryLoaded(EventHandler handler)
        {
            inventory.OnInventoryLoaded += handler;
            if (inventory.loaded)
                handler(inventory, EventArgs.Empty);
        }

        public void RemoveListenerToOnInventoryLoaded(EventHandler handler)
        {
            inventory.OnInventoryLoaded -= handler;
        }

        public int GetCoins()
        {
            return (int)inventory.Coins;
        }

        /// <summary>
        /// Tells the coin displays that coins were won at a screen position.
        /// </summary>
        public void CallCoinsGained(Vector3 origin, int amount)
        {
            if (onCoinsGained != null)
                onCoinsGained(origin, amount);
        }

        /// <summary>
        /// True only for the first real-money purchase of the account; the answer is remembered.
        /// </summary>
        public bool CheckFirstPurchase()
        {
            if (PlayFabManager.GetFlag(FirstPurchaseKey))
                return false;
            PlayFabManager.SetFlag(FirstPurchaseKey, true);
            return true;
        }

        public PowerUpUnlock GetPowerUpUnlock()
        {
            return powerUpUnlock;
        }

        #endregion

        #region Level and statistics

        public PlayerLevel GetPlayerLevelObject()
        {
            return playerLevel;
        }

        public int GetPlayerLevel()
        {
            return playerLevel.Level;
        }

        public int GetPlayerCurrentXp()
        {
            return playerLevel.CurrentExperience;
        }

        public int GetPlayerRequiredXp()
        {
            return playerLevel.RequiredExperience;
        }

        /// <summary>
        /// Grants experience, levelling up as far as it reaches, saves level and experience, and
        /// raises onExperienceGained with the new level and progression.
        /// </summary>
        public void AddExperience(int amount)
        {
            int oldLevel = playerLevel.Level;
            playerLevel.GrantExperience(amount);

            statistics.UpdateUserStatistic(PlayerStatistics.XP_STATS_KEY, playerLevel.CurrentExperience);
            if (playerLevel.Level != oldLevel)
                statistics.UpdateUserStatistic(PlayerStatistics.LEVEL_STATS_KEY, playerLevel.Level);

            if (onExperienceGained != null)
                onExperienceGained(playerLevel.Level, playerLevel.Progression);
        }

        /// <summary>
        /// Reads level, experience and the game totals again from the account's statistics, and
        /// hands the time played to PlayTimer.
        /// </summary>
        public void RefreshStats()
        {
            statistics.Restart();
            ReadOnlyCollection<StatisticValue> values = statistics.GetStatistics();
            if (values == null)
                return;

            int level = 0, experience = 0;
            foreach (StatisticValue stat in values)
            {
                switch (stat.StatisticName)
                {
                    case PlayerStatistics.LEVEL_STATS_KEY: level = stat.Value; break;
                    case PlayerStatistics.XP_STATS_KEY: experience = stat.Value; break;
                    case PlayerStatistics.TOTAL_WON_STATS_KEY: totalWins = stat.Value; break;
                    case PlayerStatistics.TOTAL_LOST_STATS_KEY: totalLosses = stat.Value; break;
                    case PlayerStatistics.TIME_PLAYED_STATS_KEY: totalTime = stat.Value; break;
                    case PlayerStatistics.TOTAL_SCORE_KEY: totalScore = stat.Value; break;
                    case PlayerStatistics.TOTAL_POINTS_FORFEITED: totalPointsForfeited = stat.Value; break;
                }
            }
            playerLevel.SetLevel(level);
            playerLevel.SetExperience(experience);
            if (PlayTimer.Instance != null)
                PlayTimer.Instance.SetPlayTime(totalTime);
        }

        public void IncrementWins()
        {
            totalWins++;
            statistics.UpdateUserStatistic(PlayerStatistics.TOTAL_WON_STATS_KEY, totalWins);
            statistics.UpdateUserStatistic(PlayerStatistics.GAMES_PLAYED_STATS_KEY, totalWins + totalLosses);
        }

        public void IncrementLosses()
        {
            totalLosses++;
            statistics.UpdateUserStatistic(PlayerStatistics.TOTAL_LOST_STATS_KEY, totalLosses);
            statistics.UpdateUserStatistic(PlayerStatistics.GAMES_PLAYED_STATS_KEY, totalWins + totalLosses);
        }

        public void AddToTotalScore(int points)
        {
            totalScore += points;
            statistics.UpdateUserStatistic(PlayerStatistics.TOTAL_SCORE_KEY, totalScore);
        }

        public void AddToTotalPointsForfeited(int points)
        {
            totalPointsForfeited += points;
            statistics.UpdateUserStatistic(PlayerStatistics.TOTAL_POINTS_FORFEITED, totalPointsForfeited);
        }

        /// <summary>
        /// Adds seconds played to the total time.
        /// </summary>
        public void AjustTotalTime(int seconds)
        {
            totalTime += seconds;
            statistics.UpdateUserStatistic(PlayerStatistics.TIME_PLAYED_STATS_KEY, totalTime);
        }

        public int GetTotalScore() { return totalScore; }
        public int GetPlayerTotalWins() { return totalWins; }
        public int GetPlayerTotalLosses() { return totalLosses; }
        public int GetTotalPointsForfeited() { return totalPointsForfeited; }

        #endregion

        #region Location goals

        /// <summary>
        /// Adds a goals listener; when the goals are already loaded it is called at once.
        /// </summary>
        public void OnGoalsLoaded(EventHandler handler)
        {
            locationGoals.OnGoalsLoaded += handler;
            if (locationGoals.GoalsLoaded)
                handler(locationGoals, EventArgs.Empty);
        }

        public void RemoveGoalsLoadedEvent(EventHandler handler)
        {
            locationGoals.OnGoalsLoaded -= handler;
        }

        /// <summary>
        /// Called by PlayerGoals once an update is saved.
        /// </summary>
        public void GoalUpdated(float progression, float oldProgression, string locationId)
        {
            if (onGoalUpdated != null)
                onGoalUpdated(progression, oldProgression, locationId);
        }

        public void UpdateGoals(string locationId, int moved, int hit, int recovered, int blocked, bool win)
        {
            locationGoals.Update(locationId, moved, hit, recovered, blocked, win);
        }

        public float ProgressionFor(string locationId)
        {
            return locationGoals.ProgressionFor(locationId);
        }

        /// <summary>
        /// Target of the location's current goal.
        /// </summary>
        public int TotalFor(string locationId)
        {
            return locationGoals.TargetedScoreForCurrentGoal(locationId);
        }

        /// <summary>
        /// Score reached so far on the location's current goal.
        /// </summary>
        public int ReachedOn(string locationId)
        {
            return locationGoals.CurrentGoalScore(locationId);
        }

        public string GetGoalKey(string locationId)
        {
            return locationGoals.GetCurrentGoalKey(locationId);
        }

        public bool MasteredLocation(string locationId)
        {
            return locationGoals.GetLocationMastered(locationId);
        }

        #endregion
    }
}
