/*
 * A Unity component that tracks unlocks for four power-ups. After the first frame it registers a
 * login callback that hooks the player level's prize event and sets up the tutorial data. Each
 * prize bundle id is then looked up in the catalog, and any bundled item matching a power-up's
 * unlock id turns that power-up on in powerUpData. CheckIfPowerUpUnlocked answers from the user's
 * inventory instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.PowerUps;
using Zalnorel.Backgammon.LevelingSystem;
using PlayFab;

public class PowerUpUnlock : MonoBehaviour
{            
    public PowerUp wildDice;
    public PowerUp doubleSix;
    public PowerUp reroll;
    public PowerUp doubleXP;

    private PlayerLevel playerLevel;

    public PowerUpTutorialData powerUpData;

    private void Start()
    {
        StartCoroutine(Initialize());
    }

    private IEnumerator Initialize()
    {
        // Resumes on the next frame, so the login callback is registered only after that frame's
        // Start calls have run.
        yield return null;
        // Each login callback subscribes again, so the handler is removed first to stay
        // subscribed once.
        User.Instance.OnLoggedIn((obj, sender) => {
            playerLevel = User.Instance.GetPlayerLevelObject();
            playerLevel.onPrizeGiven -= OnPrizeGiven;
            playerLevel.onPrizeGiven += OnPrizeGiven;
            powerUpData.Setup();
        });
    }

    private void OnDestroy()
    {
        // Unhooks on destroy so the player level event no longer holds this destroyed component.
        // The handler field stays null if login never happened.
        if (playerLevel != null)
            playerLevel.onPrizeGiven -= OnPrizeGiven;
    }

    /// <summary>
    /// The first lookup only guards against an empty result; the second fetches the same product
    /// again to reach its bundle. Only the first product is checked, and a product whose catalog
    /// item has no bundle throws. Because of the else-if chain, each bundled item enables at most
    /// one power-up.
    /// </summary>
    private void OnPrizeGiven(string prizeBundleID) {
        var result = PlayFabCatalog.Instance.GetProducts(new string[] { prizeBundleID });
        if(result.Count > 0) {
            var bundles = PlayFabCatalog.Instance.GetProducts(new string[] { prizeBundleID })[0].CatalogRef.Bundle.BundledItems;
            for(int i = 0; i < bundles.Count; i++){
                if(bundles[i] == wildDice.unlockID) {
                    powerUpData.SetWildDice(true);
                } else if(bundles[i] == doubleSix.unlockID) {
                    powerUpData.SetDoubleSix(true);
                } else if(bundles[i] == reroll.unlockID) {
                    powerUpData.SetReroll(true);
                } else if(bundles[i] == doubleXP.unlockID) {
                    powerUpData.SetDoubleXP(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when id names one of the four power-ups and the inventory holds that
    /// power-up's unlock item. Unknown ids give false. For example, id equal to reroll.id with
    /// reroll.unlockID in the inventory returns true.
    /// </summary>
    public bool CheckIfPowerUpUnlocked(string id) {
        if(id == wildDice.id && User.Instance.Inventory.HasItem(wildDice.unlockID)) {
            return true;
        } else if(id == doubleSix.id && User.Instance.Inventory.HasItem(doubleSix.unlockID)) {
            return true;
        } else if(id == reroll.id && User.Instance.Inventory.HasItem(reroll.unlockID)) {
            return true;
        } else if(id == doubleXP.id && User.Instance.Inventory.HasItem(doubleXP.unlockID)) {
            return true;
        }
        return false;
    }
}
