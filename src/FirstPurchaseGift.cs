using UnityEngine;

/// <summary>
/// Popup shown after the player's first real-money purchase. StoreCheckout sets hideAfter, where
/// the store asks for the popup's screen to close once it is dismissed.
/// </summary>
public class FirstPurchaseGift : MonoBehaviour
{
    public bool hideAfter;
}
