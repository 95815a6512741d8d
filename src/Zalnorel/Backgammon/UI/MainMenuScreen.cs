/*
 * Builds the main menu's location buttons after the user's inventory has loaded, then raises
 * OnMenuCreated and calls SpecialOfferManager.ShowIfSessionThresholdAllows. Start subscribes
 * SetMainMenu to the inventory-loaded event and plays the theme. SetMainMenu unsubscribes itself
 * and starts CreateLocations, which instantiates one button per entry in
 * LocationGoalManager.allLocations. UpdateMenu and UnlockLocation walk the grid's children and
 * read locationManager. Both need CreateLocations to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Zalnorel.Backgammon.Audio;

namespace Zalnorel.Backgammon.UI
{
    public class MainMenuScreen : BaseScreen
    {
        [Header("Main Menu")]
        public GameObject locationButtonPrefab;
        public GameObject locationGrid;

        [Space]
        public bool CheckLocationsOnPlayfabInventory=false;

        LocationGoalManager locationManager;
        AudioManager audioManager;
        /// <summary>
        /// Stops a later CreateLocations run from building the buttons twice. The menu event and
        /// the offer check still run on every call.
        /// </summary>
        bool locationsSet=false;

        public static EventHandler OnMenuCreated;

        void Start()
        {
            User.Instance.AddListenerToOnInventoryLoaded(SetMainMenu);

            audioManager = AudioManager.Instance;
            audioManager.PlayTheme();
        }

        void OnDestroy()
        {
            // Checks User.Instance for null before unsubscribing.
            if(User.Instance!=null)
                User.Instance.RemoveListenerToOnInventoryLoaded(SetMainMenu);
        }

        void SetMainMenu(object s, EventArgs args)
        {
            // Unsubscribing at once means a later inventory load does not rebuild this menu.
            User.Instance.RemoveListenerToOnInventoryLoaded(SetMainMenu);
            StartCoroutine(CreateLocations());
        }

        public void UpdateMenu()
        {
            List<Location> allLocations= locationManager.allLocations;
            for (int i = 0; i < locationGrid.transform.childCount; i++)
            {
                GameObject go = locationGrid.transform.GetChild(i).gameObject;
                var locMenu=go.GetComponent<LocationMenu>();
                // Pairs the i-th grid child with the i-th location, so the children must stay in
                // the order of allLocations.
                locMenu.SetupDisplayInfo(i, allLocations[i]);
            }
        }

        IEnumerator CreateLocations()
        {
            // Waits 0.05 seconds of real time, not affected by time scale, before reading
            // LocationGoalManager.Instance.
            yield return new WaitForSecondsRealtime(0.05f);

            locationManager=LocationGoalManager.Instance;


            if(!locationsSet)
            {
                List<Location> allLocations= locationManager.allLocations;
                int playerLevel= User.Instance.GetPlayerLevel();
                for (int i = 0; i < allLocations.Count; i++)
                {
                    // Every button starts locked. The state is taken from comparing UnlockLevel
                    // with the player level only when CheckLocationsOnPlayfabInventory is set.
                    bool locked = true;
                    Location loc=allLocations[i];
                    GameObject go = Instantiate(locationButtonPrefab, locationGrid.transform);
                    LocationMenu locMenu=go.GetComponent<LocationMenu>();

                    if(CheckLocationsOnPlayfabInventory)
                    {
                        locked = (loc.UnlockLevel<=playerLevel);
                    }

                    locMenu.SetLocation(loc);
                    locMenu.ChangeLockState(locked);
                    locMenu.SetupDisplayInfo(i,loc);
                }
                locationsSet=true;
            }
            
            if(OnMenuCreated!=null) OnMenuCreated(this, null);
            SpecialOfferManager.ShowIfSessionThresholdAllows();
        }

        public void UnlockLocation( string id)
        {
            List<Location> allLocations= locationManager.allLocations;
            for (int i = 0; i < locationGrid.transform.childCount; i++)
            {
                GameObject go = locationGrid.transform.GetChild(i).gameObject;
                var locMenu=go.GetComponent<LocationMenu>();
                // Checks every child, so every button sharing that id is unlocked.
                if(locMenu.LocationId==id)
                    locMenu.Unlock(true);
            }
        }

    }
}
