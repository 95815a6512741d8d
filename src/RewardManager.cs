/*
 * Lists and redeems reward containers held in the cached PlayFab inventory. RewardManager filters
 * PlayFabDataStore.inventory by ItemClass into CollectableReward wrappers. A wrapper can preview
 * its contents from the catalog, or be collected by unlocking the container. A successful collect
 * also drops the item from the cached inventory.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class RewardManager : MonoBehaviour 
{
	/// <summary>
	/// Builds a fresh array on each read from the current cached inventory.
	/// </summary>
	public static CollectableReward[] Rewards
	{
		get
		{
			var items = new List<CollectableReward>();
			foreach (var item in PlayFabDataStore.inventory)
			{
				if (item.ItemClass == "Reward")
				{
					items.Add((new CollectableReward(item)));
				}
			}
			return items.ToArray();
		}
	}

	public static CollectableReward[] FtueRewards
	{
		get
		{
			var items = new List<CollectableReward>();
			foreach (var item in PlayFabDataStore.inventory)
			{
				if (item.ItemClass == "FtueGift")
				{
					items.Add((new CollectableReward(item)));
				}
			}
			return items.ToArray();
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}

public class CollectableReward
{
	ItemInstance item;
	
	public CollectableReward(ItemInstance item)
	{
		this.item = item;
	}
	
	/// <summary>
	/// Preview only: the rewards are parsed from the catalog entry and the inventory is left
	/// unchanged.
	/// </summary>
	public void GetRewards(System.Action<Rewards> handler)
	{
		PlayFabManager.GetCatalogItem(item.ItemId, (PlayFab.ClientModels.CatalogItem catalogItem)=>
		                              {
			handler(Rewards.Parse(catalogItem));
		}
		                              );
	}
	
	public void Collect(System.Action<Rewards> handler)
	{
		var req = new PlayFab.ClientModels.UnlockContainerItemRequest();
		req.CatalogVersion = item.CatalogVersion;
		req.ContainerItemId = item.ItemId;
		Debug.Log(Newtonsoft.Json.JsonConvert.SerializeObject(req));
		// On error the handler gets null and the cached inventory is left as is.
		PlayFabManager.UnlockContainerItem(req, (result, error) => {
			Rewards rewards = null;
			if (error != null)
			{
				Debug.LogError(error.ErrorMessage);
			}
			else
			{
				// Only "Reward" items from the "Buyins" catalog are logged, and only when SC was
				// granted.
				if (item.ItemClass == "Reward" && item.CatalogVersion == "Buyins") // Log buy-in rewards only (not level-up reward)
				{
					if (result.VirtualCurrency != null && result.VirtualCurrency.ContainsKey("SC"))
					{
						PlayFabManager.LogEvent ("GameRewardCollected", new Dictionary<string, object> () { { "SC", result.VirtualCurrency ["SC"] } });
					}
				}

				// The inventory is an array, so a copy is edited and assigned back. Remove drops
				// the first entry equal to the held instance.
				var copy = new List<ItemInstance>(PlayFabDataStore.inventory);
				copy.Remove(item);
				PlayFabDataStore.inventory = copy.ToArray();
				rewards = result.GetRewards();
			}
			
			handler(rewards);
		});
	}
}
