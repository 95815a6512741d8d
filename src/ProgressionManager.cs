/*
 * Exposes the player's level and XP progress as static members backed by one persistent component
 * instance. Level and XP are read from the PlayFab currency balances "LV" and "XP", while costs,
 * progress, rewards and unlocked leagues come from an unlock table that Load builds. Load runs a
 * coroutine that fetches the store items and then the "Experience" catalog, making up to three
 * attempts. LevelUp hands the purchase to the table and posts the XP and level notifications when
 * it succeeds. The members that read the table depend on Load having completed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PlayFab.ClientModels;
using PlayFab;

/// The progression manager lets you access the Unlock Table interface
public class ProgressionManager : MonoBehaviour
{
	public const string LevelUpdatedNotification = "ProgressionManager.LevelUpdatedNotification";
	public const string XpUpdatedNotification = "ProgressionManager.XpUpdatedNotification";

	private const string ExperienceCatalogId = "Experience";
	private const string BuyInsCatalogId = "Buyins";

	private Progression.UnlockTable unlockTable;

	/// <summary>
	/// Set by the first Awake and cleared in OnDestroy; every static member reaches the table
	/// through it.
	/// </summary>
	private static ProgressionManager sharedManager;

	public static int Level
	{
		get
		{
			return PlayFabManager.GetCurrencyBalance("LV");
		}
	}

	public static int XP
	{
		get
		{
			return PlayFabManager.GetCurrencyBalance("XP");
		}
	}

	public static int NextLevelXP
	{
		get
		{
			// CostToLevelUp clamps Level+1 to the table size, so with 10 levels and Level 10 this
			// returns level 10's XP price again.
			return sharedManager.unlockTable.CostToLevelUp(Level);
		}
	}

	public static int RemainingNextLevelXP
	{
		get
		{
			// Goes negative once XP passes the cost: a cost of 500 with 650 XP gives -150.
			return NextLevelXP - XP;
		}
	}

	public static bool IsReadyToLevelUp
	{
		get
		{
			return XP >= NextLevelXP;
		}
	}

	public static float CurrentLevelProgress
	{
		get
		{
			// Capped at 1 when ready to level: 250 of 500 gives 0.5, and 600 of 500 gives 1.
			return Mathf.Min(1.0f, (float)XP / (float)NextLevelXP);
		}
	}

	public static string[] UnlockedLeagues
	{
		get
		{
			return sharedManager.unlockTable.UnlockedLeagues(Level);
		}
	}

	/// Load the unlock table and calculate values based on server data
	public static void Load(Action<string> handler)
	{
		// Runs on the shared instance, so Awake must have run first.
		sharedManager.StartCoroutine(sharedManager.StartLoading(handler));
	}

	/// Level the current player up
	public static void LevelUp(Action<Rewards, string> handler)
	{
		var um = sharedManager.unlockTable;

		// Level and XP are read here, before the purchase. The table buys the level+1 item when XP
		// covers its price, or reports "Not enough XP" with null rewards.
		um.LevelUp(Level, XP, (rewards, error) => {
			if(error == null) {
				// It is expected that we've consumed XP if we level up successfully
				NotificationManager.PostNotification(XpUpdatedNotification);
				NotificationManager.PostNotification(LevelUpdatedNotification);
			}

			if(handler != null) {
				handler(rewards, error);
			}
		});
	}

	/// Get the rewards for level up
	public static Rewards LevelUpRewards
	{
		get
		{
			Rewards rewards = null;
			rewards = sharedManager.unlockTable.RewardsToLevelUp(Level);
			return rewards;
		}
	}

	void Awake()		{
		if(sharedManager != null) {
			// A later instance removes itself, so one manager survives scene loads.
			Destroy(gameObject);
			return;
		}

		sharedManager = this;
		DontDestroyOnLoad(gameObject);

		// Setup the currency change notification
		NotificationManager.AddObserver("CurrencyUpdatedNotification", (n) => {
			CurrencyUpdatedNotification data = n.data as CurrencyUpdatedNotification;
			// Forwards XP balance changes as this manager's own notification, so listeners watch
			// one name.
			if(data.IsXP) {
				NotificationManager.PostNotification(XpUpdatedNotification);
			}
		});
	}

	void OnDestroy()
	{
		// Only the registered instance clears the reference, so destroying a duplicate leaves it
		// intact.
		if(sharedManager == this) {
			sharedManager = null;
		}
	}

	// MARK: - Loading

	IEnumerator StartLoading(Action<string> handler)
	{
		int count = 0;
		// Ends early once a table is built. After three failed attempts the handler gets the error
		// string.
		while(unlockTable == null && count < 3) {
			bool done = false;
			count++;

			LoadUnlockTable((Progression.UnlockTable table) => {
				// load unlock table from server
				if(table != null) {
					unlockTable = table;
				}

				// Set on both success and failure, so the wait loop below always ends.
				done = true;
			});

			// wait for load
			while(!done) {
				// Checks once per frame until the asynchronous load reports back.
				yield return null;
			}
		}

		// call the handler if we failed
		handler(unlockTable == null ? "Could not load the progression system" : null);
	}

	private static void LoadUnlockTable(System.Action<Progression.UnlockTable> handler)
	{
		var request = new GetStoreItemsRequest() {
			CatalogVersion = ExperienceCatalogId,
			StoreId = ABTestManager.GetUnlockTableIdentifier()
		};
		// The catalog is requested only after the store succeeds. An error at either step passes
		// null.
		PlayFabManager.GetStoreItems(request, (getStoreItemsResult, getStoreItemsError) => {
			if (getStoreItemsError != null)
			{
				Debug.LogError(getStoreItemsError.ErrorMessage);
				handler(null);
				return;
			}

			// Get the catalog table
			PlayFabManager.GetCatalogItems(ExperienceCatalogId, (getCatalogItemsResult, getCatalogItemsError) => {
				Progression.UnlockTable ut = null;
				if (getCatalogItemsError != null)
				{
					Debug.LogError(getCatalogItemsError.ErrorMessage);
				}
				else
				{
					ut = new Progression.UnlockTable(getStoreItemsResult, getCatalogItemsResult);
				}

				handler(ut);
				return;
			});
		});
	}
}
