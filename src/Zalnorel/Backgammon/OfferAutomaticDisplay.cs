/*
 * Fires onShow once per offerId for as long as the static set of shown offers lives. The offer is
 * shown in Start if the store is already initialized and no leveling screen is due. Otherwise the
 * check is repeated when the purchaser reports initialization.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zalnorel.Backgammon.Store;
using Zalnorel.Backgammon.UI;

namespace Zalnorel.Backgammon
{
    public class OfferAutomaticDisplay : MonoBehaviour
    {
        [Header("Configuration")]
        [SerializeField] string offerId = "Backgammon.Cupom.bundle_Npo";

        [Header("Scene References")]
        [SerializeField] StoreCheckout store;

        User user;

        public UnityEvent onShow;

        /// <summary>
        /// The set is static, so it is shared by every instance and kept across scene loads. An
        /// offerId recorded here is never shown again.
        /// </summary>
        private static HashSet<string> offersExhibited;
        private static HashSet<string> OffersExhibited
        {
            get
            {
                if (offersExhibited == null)
                {
                    offersExhibited = new HashSet<string>();
                }
                return offersExhibited;
            }
        }

        bool showingEndGame = false;
        private void Awake()
        {
            showingEndGame = LevelingScreenDirector.NeedToShow;
        }

        private void Start()
        {
            if (ShouldDisplay())
            {
                if (CanDisplay())
                {
                    ShowStore();
                }
                else
                {
                    // If the check fails now, it is retried once when the purchaser is
                    // initialized.
                    Purchaser.PurchaserInitialized += VerifyIfCanDisplay;
                }
            }
        }
        private void OnDestroy()
        {
            Purchaser.PurchaserInitialized -= VerifyIfCanDisplay;
        }

        private bool ShouldDisplay()
        {
            if (OffersExhibited.Contains(offerId))
            {
                return false;
            }

            return true;
        }
 
        private bool CanDisplay()
        {
            if (showingEndGame)
                return false;

            // Returns false until the store is initialized, so display waits for the purchaser
            // event.
            if (!store.IsInitialized)
                return false;

            return true;
        }
        
        private void VerifyIfCanDisplay()
        {
            if (CanDisplay())
            {
                ShowStore();
            }
        }

        private void ShowStore()
        {
            // The id is recorded before onShow runs, so listeners that reload the scene or create
            // another instance will not show the same offer again.
            OffersExhibited.Add(offerId);
            onShow.Invoke();
        }
    }
}
