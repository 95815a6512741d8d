/*
 * Fills a purchase-success popup. UpdateImage records the store panel type and picks the image;
 * the image is the matching imageID from the PlayFab catalog's store config, or else a sprite for
 * that type. Collect plays a coin gain for coin or bundle panels. CheckIfHide hides the screen
 * when hideAfter is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.UI;

public class SuccessPopupSupport : MonoBehaviour
{
    public Image imageRef;
    public Sprite wildDice;
    public Sprite reRoll;
    public Sprite doubleSix;
    public Sprite doubleXP;
    public Sprite[] bundleSprites;
    public Sprite[] coinSprites;
    public bool hideAfter;
    public ScreenManager screenManager;
    private StorePanelType lastPanelType;

    public void Collect()
    {
        // Uses the type saved by the latest UpdateImage; before any call it holds the enum's
        // default value.
        if(lastPanelType == StorePanelType.Coins || lastPanelType == StorePanelType.Bundle)
        {
            User.Instance.CallCoinsGained(Vector3.zero, 40);
        }
        
    }
    public void UpdateImage(StorePanelType type, string imageID)
    {
        lastPanelType = type;
        PopulateImage(imageID, type);
    }

    private void PopulateImage(string imageID, StorePanelType type)
    {
        StoreConfigData storeConfig = PlayFabCatalog.Instance.storeConfigData;
        for (int i = 0; i < storeConfig.itemImages.Length; i++)
        {
            if(storeConfig.itemImages[i].imageID == imageID)
            {
                imageRef.sprite = storeConfig.itemImages[i].sprite;
                // The first matching id wins.
                return;
            }
        }
        
        Debug.LogWarning("No equivalent imageID found in the storeConfig for " + imageID);
        // Coins, Bundle and any other type fall to default, so the sprite already shown stays.
        switch (type)
        {
            case StorePanelType.Reroll:
                imageRef.sprite = reRoll;
                break;
            case StorePanelType.WildDice:
                imageRef.sprite = wildDice;
                break;
            case StorePanelType.DoubleSix:
                imageRef.sprite = doubleSix;
                break;
            case StorePanelType.DoubleXP:
                imageRef.sprite = doubleXP;
                break;
            default:
                break;
        }
    }
    public void CheckIfHide()
    {
        if(screenManager == null)
        {
            return;
        }
        if (hideAfter)
        {
            screenManager.Hide();
        }
    }
}
