/*
 * Wraps a PlayFab ItemInstance to expose its remaining uses and dates, and consumes one use
 * through PlayFabManager. It keeps a local Count that is decremented only after the server call
 * reports success.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;

public class ConsumableItem
{
    private ItemInstance item;

    public ConsumableItem(ItemInstance item)
    {
        Count = item.RemainingUses;
        this.item = item;
    }

    public int? Count { get; private set; }

    public DateTime? PurchaseDate
    {
        get { return item.PurchaseDate; }
    }

    public DateTime? ExpirationDate
    {
        get { return item.Expiration; }
    }

    public bool CanConsume()
    {
        // A null Count or a Count of zero gives false, while a Count of 3 gives true.
        return Count.HasValue && Count > 0;
    }

    public void Consume()
    {
        Consume(null);
    }

    public void Consume(Action<bool> callback)
    {
        PlayFabManager.ConsumeItem(new ConsumeItemRequest {ConsumeCount = 1, ItemInstanceId = item.ItemInstanceId},
            (ConsumeItemResult result, PlayFabError error) =>
            {
                if (error != null)
                {
                    UnityEngine.Debug.Log(error);
                    if (callback != null)
                        callback(false);
                }
                else
                {
                    // This runs only on success, and a null Count stays null after this lifted
                    // subtraction.
                    Count -= 1;
                    if (callback != null)
                        callback(true);
                }
            });
    }
}
