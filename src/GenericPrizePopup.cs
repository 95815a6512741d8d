/*
 * Shows what a catalog item grants as a row of prize boxes, then plays a timed animation for each
 * box. PopulatePrizeBoxes looks up the item and, for a bundle, each bundled entry. It sums XP and
 * counts each of four power-up kinds, then makes one box per kind that has a non-zero total. Each
 * box starts its own coroutine: the XP box plays its animation after a delay, and the coin box
 * raises the money panel while the coin effect plays. Each power-up box shows the shared amount
 * popup, first with the count stored from the previous inventory read and then with the refreshed
 * count.
 */
using TMPro;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zalnorel.Backgammon;

public class GenericPrizePopup : MonoBehaviour
{
    [Header("Scene References")]
    [SerializeField] GameObject prizeBoxItemContainer = null;
    [SerializeField] GameObject moneyPanelTop = null;
    [SerializeField] PowerUpAmountPopup powerUpAmountPopup = null;

    [Header("Prefab References")]
    [SerializeField] GameObject prizeBoxItemPrefab = null;

    /// <summary>
    /// Last inventory counts per power-up. They start at 0 and only UpdateAllPowerUpAmounts writes
    /// them, so they hold whatever the latest inventory read returned.
    /// </summary>
    int doubleSixAmount, doubleXPAmount, wildDiceAmount, rerollAmount;

    /// <summary>
    /// Totals for the current PopulatePrizeBoxes call. They are zeroed at the start of every call,
    /// so boxes never carry amounts over from an earlier prize.
    /// </summary>
    int doubleSixAmountToGive, doubleXPAmountToGive, wildDiceAmountToGive, rerollAmountToGive, xpAmountToGive;

    /// <summary>
    /// These ids serve as the catalog id, the prize box id and the inventory key. Any other id adds
    /// nothing in AddPowerUpAmountToGive and reads as 0 in GetPowerUpAmount.
    /// </summary>
    const string doubleSixId = "double_6";
    const string doubleXPId = "double_xp";
    const string wildDiceId = "wild_dice";
    const string rerollId = "re_roll";

    [Header("Configuration Power Up")]
    [SerializeField] float powerUpShowInitialTiming = 2f;
    [SerializeField] float powerUpIncrementTiming = 2f;
    [SerializeField] float powerUpHideTiming = 2f;

    [Header("Configuration XP")]
    [SerializeField] float callXPAnimTiming = 3f;

    [Header("Configuration Coins")]
    [SerializeField] float coinFeedbackStartupTiming = 4f;
    [SerializeField] float coinFeedbackEndTiming = 3f;

    #region Populate Prize Boxes

    /// <summary>
    /// Only the first product returned is used; an empty lookup creates no boxes at all. Boxes are
    /// added under the container in a fixed order: XP, then power-ups, then coins.
    /// </summary>
    public void PopulatePrizeBoxes(string itemId)
    {
        ResetAmountToGive();

        List<ProductModel> models = PlayFabCatalog.Instance.GetProducts(new string[] { itemId });

        if (models.Count > 0)
        {
            //Analisa se o produto é um bundle ou um produto individual.
            if (models[0].isBundle)
            {
                //Analisa quais os produtos que compoem o bundle, e chama a função para populalos.
                if (models[0].CatalogRef.Bundle.BundledItems.Count > 0)
                {
                    // All XP entries in a bundle are summed into a single box, so entries worth 50
                    // and 100 XP give one box showing 150.
                    bool haveXP = false;
                    for (int i = 0; i < models[0].CatalogRef.Bundle.BundledItems.Count; i++)
                    {
                        // Each bundled id is looked up separately. A product tagged "XP" adds to
                        // the XP total; any other product counts as one power-up of its id.
                        List<ProductModel> secondModels = PlayFabCatalog.Instance.GetProducts(new string[] { models[0].CatalogRef.Bundle.BundledItems[i] });
                        for (int j = 0; j < secondModels.Count; j++)
                        {
                            if (secondModels[j].tags.Contains("XP"))
                            {
                                haveXP = true;
                                AddXPAmountToGive(secondModels, j);
                            }
                            else
                            {
                                Debug.Log("ADD POWER UP AMOUNT TO GIVE " + secondModels[j].id);
                                AddPowerUpAmountToGive(secondModels[j].id);
                            }
                        }
                    }
                    if (haveXP)
                        CreateXP();
                    // This runs even when the bundle held no power-ups; with every counter at 0 it
                    // creates nothing.
                    CheckAndCreatePowerUps();
                }
                // Coins are checked separately from BundledItems, so a bundle holding only
                // currency still gets its coin box.
                if(models[0].CatalogRef.Bundle.BundledVirtualCurrencies != null)
                {
                    if (models[0].CatalogRef.Bundle.BundledVirtualCurrencies.Count > 0)
                    {
                        CheckAndCreateCoins(models);
                    }
                }
            }
            else if (models[0].tags.Contains("XP"))
            {
                AddXPAmountToGive(models, 0);
                CreateXP();
            }
            else
            {
                // A single non-XP product counts as one unit of the requested id itself.
                AddPowerUpAmountToGive(itemId);
                CheckAndCreatePowerUps();
            }
        }
    }

    #endregion

    #region Methods for XP

    void ResetAmountToGive()
    {
        doubleSixAmountToGive = 0;
        doubleXPAmountToGive = 0;
        wildDiceAmountToGive = 0;
        rerollAmountToGive = 0;
        xpAmountToGive = 0;
    }

    /// <summary>
    /// The xp value is parsed from the product's CustomData JSON. Missing custom data, or an xp of
    /// zero or below, adds 0 to the total.
    /// </summary>
    void AddXPAmountToGive(List<ProductModel> prods, int index)
    {
        int amount = 0;
        if (prods[index].CatalogRef.CustomData != null)
        {
            PlayFabCatalog.ItemCustomData customDataObject = JsonUtility.FromJson<PlayFabCatalog.ItemCustomData>(prods[index].CatalogRef.CustomData.ToString());

            if (customDataObject.xp > 0)
            {
                amount = customDataObject.xp;
            }
        }
        xpAmountToGive += amount;
    }

    void CreateXP()
    {
        var initializeItem = Instantiate(prizeBoxItemPrefab, prizeBoxItemContainer.transform);
        initializeItem.name = "Panel_Prize_Item";
        var prizeBoxItem = initializeItem.GetComponent<PrizeBoxItem>();
        prizeBoxItem.Populate("xp", xpAmountToGive);
        StartCoroutine(DelayedXPAnim(prizeBoxItem));
    }

    IEnumerator DelayedXPAnim(PrizeBoxItem prizeBoxItem)
    {
        yield return new WaitForSeconds(callXPAnimTiming);
        prizeBoxItem.PlayXPAnim();
    }
    
    #endregion

    #region Methods for Coins

    void CheckAndCreateCoins(List<ProductModel> prods)
    {
        var initializeItem = Instantiate(prizeBoxItemPrefab, prizeBoxItemContainer.transform);
        initializeItem.name = "Panel_Prize_Item";
        // The coin amount is the "CO" entry of the first product's bundled currencies, cast to
        // int.
        initializeItem.GetComponent<PrizeBoxItem>().Populate("coins", (int)prods[0].CatalogRef.Bundle.BundledVirtualCurrencies["CO"]);
        StartCoroutine(DelayedCoinFeedback());
    }

    /// <summary>
    /// With the default timings the sequence is: wait 4 s, lift the money panel to sorting order 50
    /// and block its input, trigger the coin effect, wait 3 s, then restore the panel.
    /// </summary>
    IEnumerator DelayedCoinFeedback()
    {
        yield return new WaitForSeconds(coinFeedbackStartupTiming);
        var originalSortingOrder = 0;
        Canvas moneyCanvas = null;
        CanvasGroup moneyGroup = null;

        if (moneyPanelTop)
        {
            moneyCanvas = moneyPanelTop.GetComponent<Canvas>();
            // The old sorting order is saved so that the end of the coroutine can put it back.
            originalSortingOrder = moneyCanvas.sortingOrder;
            moneyCanvas.sortingOrder = 50;
            moneyGroup = moneyPanelTop.GetComponent<CanvasGroup>();
            moneyGroup.interactable = false;
        }
        if (User.Instance != null)
        {
            User.Instance.CallCoinsGained(Vector3.zero, 10);
        }

        yield return new WaitForSeconds(coinFeedbackEndTiming);
        
        // The panel is checked again because it may have been destroyed during the wait. Unity's
        // bool conversion of a destroyed object is false, so the restore is then skipped.
        if (moneyPanelTop)
        {
            moneyCanvas.sortingOrder = originalSortingOrder;
            moneyGroup.interactable = true;
        }
    }

    #endregion

    #region Methods for Power Ups

    /// <summary>
    /// Each call adds one, so a bundle that lists the same power-up twice gives a count of 2.
    /// </summary>
    void AddPowerUpAmountToGive(string itemId)
    {
        if (itemId == doubleSixId)
        {
            doubleSixAmountToGive++;
        }
        else if (itemId == doubleXPId)
        {
            doubleXPAmountToGive++;
        }
        else if (itemId == rerollId)
        {
            rerollAmountToGive++;
        }
        else if (itemId == wildDiceId)
        {
            wildDiceAmountToGive++;
        }
    }

    /// <summary>
    /// Boxes are created in a fixed order: double six, double XP, re-roll, wild dice. Their
    /// coroutines all start in this frame and share the single powerUpAmountPopup.
    /// </summary>
    void CheckAndCreatePowerUps()
    {
        if (doubleSixAmountToGive > 0)
        {
            var initializeItem = Instantiate(prizeBoxItemPrefab, prizeBoxItemContainer.transform);
            initializeItem.name = "Panel_Prize_Item";
            initializeItem.GetComponent<PrizeBoxItem>().Populate(doubleSixId, doubleSixAmountToGive);
            // The count passed here is read now, before the coroutine refreshes the inventory. The
            // popup therefore shows this stored count first and the new count afterwards.
            StartCoroutine(ShowPowerUpAmount(doubleSixId, doubleSixAmount, initializeItem.GetComponent<PrizeBoxItem>()));
        }
        if (doubleXPAmountToGive > 0)
        {
            var initializeItem = Instantiate(prizeBoxItemPrefab, prizeBoxItemContainer.transform);
            initializeItem.name = "Panel_Prize_Item";
            initializeItem.GetComponent<PrizeBoxItem>().Populate(doubleXPId, doubleXPAmountToGive);
            StartCoroutine(ShowPowerUpAmount(doubleXPId, doubleXPAmount, initializeItem.GetComponent<PrizeBoxItem>()));
        }
        if (rerollAmountToGive > 0)
        {
            var initializeItem = Instantiate(prizeBoxItemPrefab, prizeBoxItemContainer.transform);
            initializeItem.name = "Panel_Prize_Item";
            initializeItem.GetComponent<PrizeBoxItem>().Populate(rerollId, rerollAmountToGive);
            StartCoroutine(ShowPowerUpAmount(rerollId, rerollAmount, initializeItem.GetComponent<PrizeBoxItem>()));
        }
        if (wildDiceAmountToGive > 0)
        {
            var initializeItem = Instantiate(prizeBoxItemPrefab, prizeBoxItemContainer.transform);
            initializeItem.name = "Panel_Prize_Item";
            initializeItem.GetComponent<PrizeBoxItem>().Populate(wildDiceId, wildDiceAmountToGive);
            StartCoroutine(ShowPowerUpAmount(wildDiceId, wildDiceAmount, initializeItem.GetComponent<PrizeBoxItem>()));
        }
    }

    /// <summary>
    /// With the default timings: fill the popup with the old count, wait 2 s, show it and play the
    /// box animation, wait 2 s, re-read the inventory and show the new count, wait 2 s, hide it.
    /// Without a popup, the box plays no power-up animation.
    /// </summary>
    IEnumerator ShowPowerUpAmount(string id, int originalAmount, PrizeBoxItem prizeBoxItem)
    {
        if(powerUpAmountPopup != null)
        {
            powerUpAmountPopup.Populate(id, originalAmount);

            yield return new WaitForSeconds(powerUpShowInitialTiming);

            powerUpAmountPopup.Show();

            prizeBoxItem.PlayPowerUpAnim();

            yield return new WaitForSeconds(powerUpIncrementTiming);

            UpdateAllPowerUpAmounts();

            powerUpAmountPopup.ChangeAmount(GetPowerUpAmount(id));

            yield return new WaitForSeconds(powerUpHideTiming);

            powerUpAmountPopup.Hide();
        }
        else
        {
            yield return null;
        }
    }

    int GetPowerUpAmount(string itemId)
    {
        if (itemId == doubleSixId)
        {
            return doubleSixAmount;
        }
        else if (itemId == doubleXPId)
        {
            return doubleXPAmount;
        }
        else if (itemId == rerollId)
        {
            return rerollAmount;
        }
        else if (itemId == wildDiceId)
        {
            return wildDiceAmount;
        }
        return 0;
    }

    /// <summary>
    /// This is public so a caller can store the current counts before boxes are made; the stored
    /// values become the old count each box shows.
    /// </summary>
    public void UpdateAllPowerUpAmounts()
    {
        UpdatePowerUpAmounts(doubleSixId, ref doubleSixAmount);
        UpdatePowerUpAmounts(doubleXPId, ref doubleXPAmount);
        UpdatePowerUpAmounts(wildDiceId, ref wildDiceAmount);
        UpdatePowerUpAmounts(rerollId, ref rerollAmount);
    }

    /// <summary>
    /// If the inventory is null, the amount stays as it was. An item id missing from the
    /// consumables counts as 0.
    /// </summary>
    private void UpdatePowerUpAmounts(string itemId, ref int amount)
    {
        PlayerInventory inventory = User.Instance.Inventory;
        if (inventory != null)
        {
            if (inventory.ConsumableItems.ContainsKey(itemId))
            {
                amount = inventory.ConsumableItems[itemId].Count.Value;
            }
            else
            {
                amount = 0;
            }
        }
    }

    #endregion

}
