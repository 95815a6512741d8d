using UnityEngine;
using System.Collections.Generic;
using System;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.SharedModels;

namespace Progression
{
	/**
	 * This is where all the unlock heavy properties and helper methods are.
	 * This class is used internally by the Progression Manager to compute the unlock values.
	 */
	internal class UnlockTable
	{
		/// <summary>
		/// The level, league and buy-in lookups are keyed by each store item's custom data, and a
		/// later store item with the same level, league or buy-in replaces an earlier one.
		/// </summary>
		private GetStoreItemsResult store;
		private Dictionary<string, CatalogItem> catalogItemLookupTable = new Dictionary<string, CatalogItem>();
		private Dictionary<string, StoreItem> storeItemLookupTable = new Dictionary<string, StoreItem>();
		private Dictionary<int, StoreItem> levelLookupTable = new Dictionary<int, StoreItem>();
		private Dictionary<string, StoreItem> leagueLookupTable = new Dictionary<string, StoreItem>();
		private Dictionary<string, StoreItem> buyinLookupTable = new Dictionary<string, StoreItem>();

		/// Construct new Unlock Table and perform all the needed lookups
		public UnlockTable(GetStoreItemsResult store, PlayFabResultCommon catalog){
			this.store = store;

			// Iterate through all the catalog items
			List<CatalogItem> catalogItems = ((GetCatalogItemsResult)catalog).Catalog;
			for(int i = 0; i < catalogItems.Count; i++){
				catalogItemLookupTable[catalogItems[i].ItemId] = catalogItems[i];
			}

			for(int i = 0; i < store.Store.Count; i++) {
				StoreItem storeItem = store.Store[i];
				storeItemLookupTable[storeItem.ItemId] = storeItem;

				UnlockCustomData unlockData = storeItem.UnlockCustomData();
				levelLookupTable[unlockData.level] = storeItem;

				if (unlockData.rewards != null && unlockData.rewards.buyin != null) {
					buyinLookupTable[unlockData.rewards.buyin] = storeItem;
				}

				if (unlockData.rewards != null && unlockData.rewards.league != null) {
					leagueLookupTable[unlockData.rewards.league] = storeItem;
				}
			}
		}

		/// Total number of level unlocks in the table
		public int TotalLevels {
			get {
				// This counts catalog items, not store items. BuyinsForLeague walks levels up to
				// this count, so every level from 1 to TotalLevels must have a store item.
				return catalogItemLookupTable.Count;
			}
		}

		public string LeagueForLevel(int level) {
			// Look for the a rewards in a lower level
			string league = null;
			// Walks down from level to 1 and returns the first league found, which is the highest
			// league unlocked at or below level. Returns null if none is found or if level is 0 or
			// less. Every level in the range must be in the table, or the indexer throws.
			for(int findLevel = level; findLevel > 0; findLevel--) {
				var storeItem = levelLookupTable[findLevel];
				var unlockData = storeItem.UnlockCustomData();
				if (unlockData.rewards != null && unlockData.rewards.league != null) {
					league = unlockData.rewards.league;
					break;
				}
			}

			return league;
		}

		/// Level up to the next unlock and retrieve associated rewards
		public void LevelUp(int currentLevel, int currentXP, System.Action<Rewards, string> handler) {
			// Retrieve the rewards
			var storeItem = levelLookupTable[currentLevel+1];
			var unlockData = storeItem.UnlockCustomData();
			var rewards = new Rewards();
			if(unlockData.rewards != null) {
				rewards = unlockData.rewards;
			}

			// Check XP
			int xpCost = (int)storeItem.VirtualCurrencyPrices["XP"];
			if(currentXP >= xpCost) {
				// Purchase the level up item
				PlayFabManager.PurchaseItem(storeItem.ItemId, store.StoreId, VirtualCurrencyPrice.GetXP(xpCost), (items, error) => {
					string purchaseError = null;

					if(error != null) {
						Debug.LogError(error);
						purchaseError = error.ErrorMessage;
					}

					// SC bonuses are moved to level up bundle for the unlock table
					if (catalogItemLookupTable.ContainsKey(storeItem.ItemId))
					{
						var catalogItem = catalogItemLookupTable[storeItem.ItemId];
						// The SC amount comes from the catalog bundle and overwrites any SC in the
						// custom data rewards. This runs even when the purchase failed, so the
						// handler can get rewards together with an error message.
						rewards.SC = catalogItem.Bundle.BundledVirtualCurrencies["SC"];
					}
					else
					{
						Debug.LogErrorFormat("Item {0} does not exist in Experience catalog", storeItem.ItemId);
					}

					handler(rewards, purchaseError);
				});
			} else {
				// On this branch the handler runs synchronously. On the purchase branch it runs
				// later, from the callback.
				handler(null, "Not enough XP");
			}
		}

		/// Look up the StoreItem by level, makes sure the level is always valid (less then or equal to the total number of store items)
		private StoreItem LevelUpStoreItem(int level) {
			// Clamps only from above. For example, with 20 levels a request for 21 returns level
			// 20, so CostToLevelUp at max level gives the last level's cost. A level of 0 or less
			// is not clamped.
			if (level > levelLookupTable.Count) {
				level = levelLookupTable.Count;
			}
			return levelLookupTable[level];
		}

		/// Get the amount of XP needed to level up from the current level
		public int CostToLevelUp(int currentLevel) {
			var storeItem = LevelUpStoreItem(currentLevel+1);
			return (int)storeItem.VirtualCurrencyPrices["XP"];
		}

		/// Get the rewards from the next level up
		public Rewards RewardsToLevelUp(int currentLevel) {
			// There is no clamp, unlike CostToLevelUp, so at the top level this throws. The
			// catalog must contain the store item's id.
			var storeItem = levelLookupTable[currentLevel+1];
			var catalogItem = catalogItemLookupTable[storeItem.ItemId];
			return Rewards.Parse(catalogItem);
		}

		/// Get a list of unlock leagues from the players current level
		public string[] UnlockedLeagues(int level) {
			List<string> leagues = new List<string>();

			if (level > levelLookupTable.Count) {
				level = levelLookupTable.Count;
			}
				
			// Collects from high to low, then reverses. For example, leagues at levels 1, 5 and 9
			// with level 7 collect [5, 1] and return [1, 5].
			for(int findLevel = level; findLevel > 0; findLevel--) {
				StoreItem item = LevelUpStoreItem(findLevel);
				UnlockCustomData customData = item.UnlockCustomData();
				if (customData.rewards != null && customData.rewards.league != null) {
					leagues.Add(customData.rewards.league);
				}
			}

			// Put these in order of lowest to highest
			leagues.Reverse();

			return leagues.ToArray();
		}

		/// Get a list of unlocked buy-ins from the selected level, same logic as UnlockedLeagues
		public string[] UnlockedBuyins(int level) {
			List<string> buyins = new List<string>();

			if (level > levelLookupTable.Count) {
				level = levelLookupTable.Count;
			}

			for(int findLevel = level; findLevel > 0; findLevel--) {
				StoreItem item = levelLookupTable[findLevel];
				UnlockCustomData customData = item.UnlockCustomData();
				if (customData.rewards != null && customData.rewards.buyin != null) {
					buyins.Add(customData.rewards.buyin);
				}
			}

			// Put these in order of lowest to highest
			buyins.Reverse();

			return buyins.ToArray();
		}

		/// Get a list of buyins for a given league, used for locked levels
		public string[] BuyinsForLeague(string league) {
			string[] buyins = null;
			if (leagueLookupTable.ContainsKey(league)) {
				List<string> buyInsList = new List<string>();
				StoreItem storeItem = leagueLookupTable[league];
				int level = storeItem.UnlockCustomData().level;

				// Walks up from the league's unlock level and stops at the first level that grants
				// a different league. A level granting this same league does not stop the walk.
				// Buy-ins on a level that also grants a league are skipped.
				for (int findLevel = level; findLevel < TotalLevels + 1; findLevel++) {
					storeItem = levelLookupTable[findLevel];
					UnlockCustomData customData = storeItem.UnlockCustomData();
					if (customData.rewards != null) {
						// If the item has a league, then stop
						if (customData.rewards.league != null && customData.rewards.league != league) {
							break;
						} else if(customData.rewards.buyin != null) {
							buyInsList.Add(customData.rewards.buyin);
						}
					}
				}

				buyins = buyInsList.ToArray ();
			}
			// Returns null, not an empty array, for a league that no level grants.
			return buyins;
		}

		/// Retrieve the level for a given buy-in
		public int LevelForBuyin(string buyinId) {
			if(!buyinLookupTable.ContainsKey(buyinId)) {
				// An unknown buy-in reports int.MaxValue, so a "player level >= required level"
				// check never passes for it.
				return int.MaxValue;
			}

			StoreItem storeItem = buyinLookupTable[buyinId];
			UnlockCustomData customData = storeItem.UnlockCustomData();

			return customData.level;
		}
	}
}
