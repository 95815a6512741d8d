/*
 * Builds a prize box screen from a catalog bundle id. Each stackable bundled item sets the
 * power-up image and localized name and adds to a count, and the bundle's "CO" currency amount
 * goes into the second prize label. The chosen power-up id is kept in prize1id, so
 * PopulatePrizeBox has to run before PopulateUnlockedPowerUp, which opens the matching unlock
 * panel and copies the count. FinishPrizeBoxScreen hands control back to the leveling screen
 * director after a short delay.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zalnorel.Backgammon.PowerUps;
using Zalnorel.Backgammon.UI;

public class PrizeBoxScreen : MonoBehaviour
{
    [Header("Leveling Screen Director")]
    [SerializeField] private LevelingScreenDirector levelingScreenDirector;

    [Header("Power Up Scriptables")]
    [SerializeField] private PowerUp wildDice;
    [SerializeField] private PowerUp doubleSix;
    [SerializeField] private PowerUp reroll;
    [SerializeField] private PowerUp doubleXP;

    [Header("Prize Box Refs")] [SerializeField] private LocalizedText prize1Name;
    [SerializeField] private TextMeshProUGUI prize1Amount;
    [SerializeField] private Image prize1Image;
    [SerializeField] private TextMeshProUGUI prize2Name;

    [Header("Unlock PowerUp Refs")]
    [SerializeField] private GameObject rerollUnlockPanel;
    [SerializeField] private GameObject doubleSixUnlockPanel;
    [SerializeField] private GameObject wildDiceUnlockPanel;
    [SerializeField] private GameObject doubleXPUnlockPanel;
    [SerializeField] private TextMeshProUGUI unlockNumberCollected;

    private string prize1id;

    public void PopulatePrizeBox(string prizeBundleID)
    {
        var product = PlayFabCatalog.Instance.GetProducts(new [] { prizeBundleID });

        // A bundle id with no catalog product leaves the screen unchanged.
        if (product.Count > 0)
        {
            // A bundle without items yields an empty list, so the item pass writes a count of 0.
            var items = product[0].CatalogRef.Bundle.BundledItems ?? new System.Collections.Generic.List<string>();
            var curs = product[0].CatalogRef.Bundle.BundledVirtualCurrencies;
           
            PopulateBundledItem(items);
            PopulateBundledCurrency(curs);
        }
    }

    private void PopulateBundledItem(System.Collections.Generic.List<string> bundledItems)
    {
        int itemCount = 0;

        for (int i = 0; i < bundledItems.Count; i++)
        {
            var item = PlayFabCatalog.Instance.GetProducts(new string[1] { bundledItems[i] });

            if (item.Count > 0)
            {
                // Only stackable items are counted. When several match, the last one decides the
                // image, name and prize1id; two re-roll entries give a count of 2 and the re-roll
                // icon.
                if (item[0].CatalogRef.IsStackable)
                {
                    itemCount++;
                    SetPowerUpInfos(item[0].id);
                }
            }
        }

        prize1Amount.text = itemCount.ToString();
    }

    private void PopulateBundledCurrency(System.Collections.Generic.Dictionary<string, uint> bundledCurrencies)
    {
        //Checking if there is a reward for Currencies
        if (bundledCurrencies == null)
            return;

        for (int i = 0; i < bundledCurrencies.Count; i++)
        {
            // The label always shows the "CO" entry, whatever other currencies the bundle holds.
            prize2Name.text = bundledCurrencies["CO"].ToString();
        }
    }

    private void SetPowerUpInfos(string id)
    {
		// The id is stored before matching, so an id outside the four power-ups is kept too but
		// changes no image or name.
		prize1id = id;

		if (id == wildDice.id)
		{
            prize1Image.sprite = wildDice.image;
            prize1Name.SetKey(wildDice.nameLocalizationKey);
        }
        else if (id == doubleSix.id)
        {
            prize1Image.sprite = doubleSix.image;
            prize1Name.SetKey(doubleSix.nameLocalizationKey);
        }
        else if (id == reroll.id)
        {
            prize1Image.sprite = reroll.image;
            prize1Name.SetKey(reroll.nameLocalizationKey);
        }
        else if (id == doubleXP.id)
        {
            prize1Image.sprite = doubleXP.image;
            prize1Name.SetKey(doubleXP.nameLocalizationKey);
        }

    }

    public void FinishPrizeBoxScreen()
    {
        // Invoke finds the method by its name string, so the string must stay in step with
        // DelayedFinish.
        Invoke("DelayedFinish", 0.1f);
    }

    void DelayedFinish()
    {
        if (levelingScreenDirector != null)
        {
            levelingScreenDirector.ExecuteNextEventOnFlow();
        }
        else
        {
            Debug.LogError("Missing Leveling Screen Director reference in PrizeBoxScreen");
        }
    }

    public void PopulateUnlockedPowerUp()
    {
        if (prize1id == wildDice.id)
        {
            if (wildDiceUnlockPanel)
            {
                wildDiceUnlockPanel.SetActive(true);
            }                
        }
        else if (prize1id == doubleSix.id)
        {
			if (doubleSixUnlockPanel)
            {
                doubleSixUnlockPanel.SetActive(true);
            }
        }
        else if (prize1id == reroll.id)
        {
            if (rerollUnlockPanel)
            {
                rerollUnlockPanel.SetActive(true);
            }
        }
        else if (prize1id == doubleXP.id)
        {            
            if (doubleXPUnlockPanel)
            {
                doubleXPUnlockPanel.SetActive(true);
            }
        }

        if (unlockNumberCollected != null)
        {
            // Copies the count text already written by PopulateBundledItem rather than counting
            // the items again.
            unlockNumberCollected.text = prize1Amount.text;
        }            
    }
}
