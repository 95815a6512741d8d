using PlayFab.ClientModels;

namespace PlayFab
{
    /// <summary>
    /// The player's inventory as last loaded by PlayFabManager.ReloadInventory; empty before the
    /// first load.
    /// </summary>
    public static class PlayFabDataStore
    {
        public static ItemInstance[] inventory = new ItemInstance[0];

        /// <summary>
        /// Returns the first instance of the item, or null when the player holds none.
        /// </summary>
        public static ItemInstance InventoryItemForId(string itemId)
        {
            foreach (var item in inventory)
            {
                if (item.ItemId == itemId)
                    return item;
            }
            return null;
        }
    }
}
