/*
 * Opens the new-player offer when the scene starts, but only if the account is still young and
 * below a set level. If the end-of-game leveling screen is due, it does nothing. If the store is
 * not yet initialized, the check waits for the store display's ready event.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Zalnorel.Backgammon.Store;
using Zalnorel.Backgammon.UI;

namespace Zalnorel.Backgammon
{
    public class NewPlayerOffer : MonoBehaviour
    {
        [Header("Configuration")]
        [SerializeField] int maxLevel;
        [SerializeField] double maxHoursAfterCreation;

        [Header("Scene References")]
        [SerializeField] StoreCheckout store;
        [SerializeField] GameObject crossPromotionDisplay;

        [Header("Components")]
        [SerializeField] Button panelNewOfferButton;

        [Header("Temporary solution")]
        public StaticStoreDisplay storeDisplay;

        User player;
        bool showingEndGame = false;
        private void Awake()
        {
            // This is read in Awake so the decision is made before Start.
            showingEndGame = LevelingScreenDirector.NeedToShow;
        }

        private void Start()
        {
            player = User.Instance;

            if (showingEndGame)
                return;

            if (store.IsInitialized)
                ShowNewPlayerOffer();
            else
                storeDisplay.DisplayReady += ShowNewPlayerOffer;
        }
        private void OnDestroy()
        {
            // Removing a handler that was never added does nothing, so this is fine even when
            // Start returned early.
            storeDisplay.DisplayReady -= ShowNewPlayerOffer;
        }

        private bool NeedToShowNewPlayerOffer()
        {
            // Both conditions must hold: an account created within maxHoursAfterCreation and a
            // level below maxLevel.
            return IsNewPlayer() && player.GetPlayerLevel() < maxLevel;
        }
        private bool IsNewPlayer()
        {
            // An account created 10 hours ago counts as new when maxHoursAfterCreation is 24. The
            // comparison uses local time.
            return player.createdOn.AddHours(maxHoursAfterCreation) >= DateTime.Now;
        }

        void ShowNewPlayerOffer()
        {
            if (NeedToShowNewPlayerOffer())
                panelNewOfferButton.onClick.Invoke();
        }
    }
}
