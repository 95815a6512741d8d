/*
 * Holds the player's coin balance and consumable items, rebuilt from PlayFab data on every load. A
 * load starts on login, after a store purchase, through Reload, or two seconds after
 * ReloadOnLevelUp. Each load snapshots the previous item dictionary and asks PlayFabManager to
 * refresh. When that finishes, UpdateInventory reads coins and items, compares them with the
 * snapshot to list newly appeared item ids, raises OnInventoryLoaded and posts
 * UpdatedNotification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zalnorel.Backgammon
{
    public class PlayerInventory : MonoBehaviour
    {
        public Dictionary<string, ConsumableItem> ConsumableItems { get; private set; }
        public uint Coins { get; private set; }
        public bool loaded;
        public bool HasNewItens;
        public List<string> newItemsID;
        private Dictionary<string, ConsumableItem> lastUpdateItems;
        public const string UpdatedNotification = "PlayerInventory.UpdatedNotification";

        public event EventHandler OnInventoryLoaded;

        private void Awake()
        {
            ConsumableItems = new Dictionary<string, ConsumableItem>();
        }

        private void Start()
        {
            StoreCheckout.PurchaseSuccedded += Reload;
            User.Instance.OnLoggedIn(LoadInventory);
        }

        public void Restart()
        {
            ConsumableItems = new Dictionary<string, ConsumableItem>();
        }

        public void Reload()
        {
            LoadInventory(null, null);
        }

        void OnDisable()
        {
            StoreCheckout.PurchaseSuccedded -= Reload;
            User.Instance.RemoveLoggedInEvent(LoadInventory);
        }

        public void UpdateInventory()
        {
            LoadCoins();
            LoadItems();
            CheckNewLocations();
            // The event fires before loaded is set, so its handlers still see the earlier loaded
            // value, while UpdatedNotification observers see true.
            if(OnInventoryLoaded != null)
                OnInventoryLoaded(this, null);
            loaded = true;
            NotificationManager.PostNotification(UpdatedNotification);
        }

        public ConsumableItem GetConsumableById(string id)
        {
            if (ConsumableItems.ContainsKey(id))
                return ConsumableItems[id];
            return null;
        }

        public void LoadInventory(object sender, EventArgs arg)
        {
            newItemsID = new List<string>();
            // Keeps the old dictionary object as the comparison baseline, and it stays intact
            // because LoadItems assigns a new dictionary instead of clearing this one.
            lastUpdateItems = ConsumableItems;
            PlayFabManager.ReloadInventory(text =>
            {
                UpdateInventory();
            });
        }

        private void LoadCoins()
        {
            Coins = (uint)PlayFabManager.GetCurrencyBalance("CO");
        }

        private void LoadItems()
        {
            ConsumableItems = new Dictionary<string, ConsumableItem>();
            foreach (var item in PlayFab.PlayFabDataStore.inventory)
            {
                // Entries with bundle contents are not kept, and each one has a single use
                // consumed right away through ConsumableItem.Consume with no callback.
                if (item.BundleContents != null)
                {
                    ConsumableItem consumable = new ConsumableItem(item);
                    consumable.Consume();
                    continue;
                }
                // Items are keyed by ItemId, so Dictionary.Add throws if two inventory entries
                // share an ItemId.
                ConsumableItems.Add(item.ItemId, new ConsumableItem(item));
            }
        }

        internal bool HasItem(string Id)
        {
            foreach (var inventoryItem in ConsumableItems)
            {
                if (inventoryItem.Key == Id)
                    return true;
            }
            return false;
        }

        internal void ReloadOnLevelUp(int newLevel)
        {
            // Invoke looks up Reload by name after two seconds, so renaming Reload stops this call
            // from running.
            Invoke("Reload", 2);
        }

        private void CheckNewLocations()
        {
            HasNewItens = false;
            // On the first load the baseline is empty, so nothing is flagged new. With baseline
            // {A, B} and current items {A, B, C}, newItemsID becomes [C] and HasNewItens becomes
            // true.
            if (lastUpdateItems.Count == 0) return;
            foreach (var consumableItem in ConsumableItems)
            {
                var isNew = true;
                foreach (var lastLocation in lastUpdateItems)
                {
                    if (lastLocation.Key == consumableItem.Key)
                    {
                        isNew = false;
                        break;
                    }
                }

                if (isNew)
                {
                    HasNewItens = true;
                    newItemsID.Add(consumableItem.Key);
                }
            }
        }
    }

}
