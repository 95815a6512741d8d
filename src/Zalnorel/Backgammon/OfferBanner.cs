/*
 * Switches a side area between the offer button, cross-promotion banners and nothing at all. The
 * choice depends on whether the offer consumable can be used and on the player's level. It is
 * recomputed at start, on every experience gain and on every inventory update notification.
 */
using UnityEngine;
using Zalnorel.Backgammon.UI;

namespace Zalnorel.Backgammon
{
    public class OfferBanner : MonoBehaviour
    {
        [Header("Components")]
        [SerializeField] GameObject offerButton;
        [SerializeField] GameObject crossPromotionBanners;
        [SerializeField] GameObject SidePanel;
        [SerializeField] CrossPromotionContainer crossPromotionContainer;

        [Header("Configuration")]
        [SerializeField] string offerId = "Backgammon.Cupom.bundle_Npo";        
        [SerializeField] int minlevel = 3;


        User user;     

        private void Start()
        {
            // This must run before the subscription on the next line, because user is first
            // assigned inside UpdateInterface.
            UpdateInterface();
            user.onExperienceGained += reload;
            NotificationManager.AddObserver("PlayerInventory.UpdatedNotification", this.Handle_InventoryUpdatedNotification);
        }

        void Handle_InventoryUpdatedNotification(Notification n)
        {
            UpdateInterface();
        }

        private void OnDestroy()
        {
            if (user != null)
            {
                user.onExperienceGained -= reload;
            }

            // All notification observers registered by this component are removed at once.
            NotificationManager.RemoveObserver(this);
        }

        private void reload(int newLevel, float progression)
        {
            UpdateInterface();
        }

        /// <summary>
        /// The offer takes priority: while its consumable can be consumed, the offer is shown even
        /// if the level would also allow cross-promotion.
        /// </summary>
        void UpdateInterface()
        {
            user = User.Instance;
            var consumable = user.Inventory.GetConsumableById(offerId);
            if (consumable != null && consumable.CanConsume())
            {
                ShowOffer();
            }
            else if (canShowCrossPromotion())
            {
                ShowCrossPromotion();
            }
            else
            {
                HideBothScreens();
            }
        }

        bool canShowCrossPromotion()
        {
            // With minlevel 3, a level-3 player sees cross-promotion and a level-2 player sees
            // nothing.
            return (User.Instance.GetPlayerLevel() >= minlevel);
        }

        void ShowOffer()
        {
            offerButton.SetActive(true);
            crossPromotionBanners.SetActive(false);
            if (SidePanel != null)
            {
                SidePanel.SetActive(true);
            }
        }

        void ShowCrossPromotion()
        {
            offerButton.SetActive(false);
            crossPromotionContainer.SetInfo();
            crossPromotionContainer.OpenPanel();
            crossPromotionBanners.SetActive(true);
            if (SidePanel != null)
            {
                SidePanel.SetActive(true);
            }
        }

        void HideBothScreens()
        {
            offerButton.SetActive(false);
            crossPromotionBanners.SetActive(false);
            if (SidePanel != null)
            {
                SidePanel.SetActive(false);
            }
        }
    }
}
