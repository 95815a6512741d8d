/*
 * Keeps one lasting instance that holds the XP earned in a match, the win type and the last
 * location across scene loads, and passes game-over notices to subscribers. Awake keeps the first
 * instance and destroys any later copy. Start fills any unset LocationGoalManager or User
 * reference by searching the children of this object's parent, so the object needs a parent.
 * GetEarnedXP applies the double-XP flag, while the EarnedXP property returns the stored value.
 */
using UnityEngine;
using TMPro;

namespace Zalnorel.Backgammon.LevelingSystem
{
    public class LevelingController : MonoBehaviour
    {
        public delegate void OnGameOver(int xpAmount, WinType winType);
        public event OnGameOver onGameOver;

        /// <summary>
        /// Set by the first instance in Awake and cleared in OnDestroy only by that same instance.
        /// </summary>
        static LevelingController instance;
        [SerializeField] int earnedXP;
        WinType winType;

        public LocationGoalManager locationManager;
        public User player;

        [SerializeField] Location lastlocation;

        [Range(1, 10)]
        public int multiplierA;
        [Range(1, 10)]
        public int multiplierB;

        bool doubleXP;

        public int EarnedXP
        {
            get { return earnedXP; }
            set { earnedXP = value; }
        }

        public WinType win_Type
        {
            get { return winType; }
            set { winType = value; }
        }

        public static LevelingController Instance
        {
            get { return instance; }
        }

        private void Awake()
        {
            if (instance != null)
            {
                // The whole duplicate game object goes, so a second copy placed in a scene leaves
                // nothing behind.
                Destroy(this.gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(this);
        }

        void Start()
        {
            if (locationManager == null)
            {
                locationManager = transform.parent.GetComponentInChildren<LocationGoalManager>();
            }

            if (player == null)
            {
                player = transform.parent.GetComponentInChildren<User>();
            }
        }

        private void OnDestroy()
        {
            // Without this check, destroying a rejected duplicate would clear the live instance.
            if (instance == this)
            {
                instance = null;
            }
        }

        public void RaiseGameOverEvent(int xpAmount, WinType type)
        {
            if (onGameOver != null)
                onGameOver(xpAmount, type);
        }

        public void SetDoubleXP(bool toggle)
        {
            doubleXP = toggle;
        }

        public bool GetDoubleXP()
        {
            return doubleXP;
        }

        public void SetEarnedXP(int xp)
        {
            earnedXP = xp;
        }

        public int GetEarnedXP()
        {
            // The stored value is unchanged, so 150 XP reads as 300 while the flag is on and as
            // 150 again once it is turned off.
            if (doubleXP)
            {
                return earnedXP * 2;
            }
            else
            {
                return earnedXP;
            }
        }

        public void SetLocation(Location l)
        {
            lastlocation = l;
        }

        public Location GetLocation()
        {
            return lastlocation;
        }
    }
}
