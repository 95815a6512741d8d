using UnityEngine;
using Zalnorel.Backgammon.UI;

/// <summary>
/// Popup shown after the player's first real-money purchase. StoreCheckout sets hideAfter, so the
/// popup closes its screen when dismissed only where the store asked for it.
/// </summary>
public class FirstPurchaseGift : MonoBehaviour
{
    public bool hideAfter;
    public ScreenManager screenManager;

    /// <summary>
    /// Hides the screen only when hideAfter is set and a screen manager is assigned.
    /// </summary>
    public void CheckIfHide()
    {
        if (screenManager == null)
        {
            return;
        }
        if (hideAfter)
        {
            screenManager.Hide();
        }
    }
}
