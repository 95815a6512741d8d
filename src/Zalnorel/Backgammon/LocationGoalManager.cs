/*
 * A persistent singleton that owns the list of locations and the currently selected one. Awake
 * keeps the first instance alive across scenes and destroys any later copy. After PlayFab login,
 * GetLocationsUnlockLevel copies unlock levels from the title data onto the matching Location
 * assets and sorts the list by unlock level. HighestUnlockedLocation depends on that order. The
 * visual components read GetSelectedLocation in their Start, so a location should be selected
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zalnorel.Backgammon.Goals;

namespace Zalnorel.Backgammon
{
    public class LocationGoalManager : MonoBehaviour
    {
        private static LocationGoalManager _instance;
        public static LocationGoalManager Instance { get { return _instance; } }
        
        [HideInInspector]public bool resumed;
        [SerializeField] private Location _selectedLocation;
        public List<Location> allLocations = new List<Location>();


        /// <summary>
        /// Accessing the Highest unlocked location
        /// </summary>
        public static Location HighestUnlockedLocation
        {
            // The scan runs from the end, so after the login sort this returns the unlocked
            // location with the highest UnlockLevel. It throws if the list is empty or every
            // location is locked.
            get
            {                
                List<Location> allLocations = Instance.allLocations;                
                for (int i = (allLocations.Count-1); i >= 0; i--)
                {
                    Location currentLocation = allLocations[i];
                    if (!currentLocation.Locked) return currentLocation;
                }
                
                throw new System.Exception("Something really wrong happened here");
            }
        }
        

        /// <summary>
        /// Before destroying the manager we set the static instance to null
        /// </summary>
        void OnDestroy()
        {
            // Only the registered instance clears the static, so destroying a duplicate leaves the
            // live manager in place.
            if (_instance == this)
            {
                _instance = null;
            }
        }


        private void Awake()
        {
            if (_instance != null)
            {
                // The whole duplicate GameObject is destroyed, not just this component.
                Destroy(this.gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

        void Start()
        {
            // Unlock levels are applied on every login event.
            PlayFabManager.onLogin += GetLocationsUnlockLevel;
        }


        /// <summary>
        /// When PlayFab retrieves the unlock level of the locations we sort them.
        /// </summary>
        void GetLocationsUnlockLevel()
        {
            var playerLocationsInfo = PlayFabManager.TitleData.locationsInfo;
            // This sorts the title data list ascending by level, using LocationInfo.CompareTo.
            playerLocationsInfo.Sort();
            foreach (LocationInfo info in playerLocationsInfo)
            {
                var currentLocationID = info.locationID;
                foreach (Location location in allLocations)
                {
                    // Only the first Location with a matching levelID is updated. A location with
                    // no entry keeps its current UnlockLevel.
                    if (location.levelID == currentLocationID)
                    {
                        location.UnlockLevel = info.level;
                        break;
                    }
                }
            }
            // This orders allLocations by UnlockLevel, as HighestUnlockedLocation expects.
            allLocations.Sort();
        }


        #region Public Methods

        public Location GetSelectedLocation()
        {
            return _selectedLocation;
        }

        public Location GetLocation(string id)
        {
            foreach (Location location in allLocations)
            {
                if (location.levelID == id)
                {
                    return location;
                }
            }
            // Returns null when no location has this ID.
            return null;
        }

        public void SetSelectedLocation(Location location)
        {
            _selectedLocation = location;
        }

        /// <summary>
        /// If no location matches, the current selection stays as it was.
        /// </summary>
        public void SetSelectedLocation(string id)
        {
            foreach (Location location in allLocations)
            {
                if (location.levelID == id)
                {
                    _selectedLocation = location;
                    break;
                }
            }
        }


        #endregion
    }
}
