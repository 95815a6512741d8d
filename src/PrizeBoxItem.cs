/*
 * Fills one prize entry from a reward type id. XP and coins use fixed sprites and show the amount
 * as text, while each power-up uses its scriptable's image and localized name. CheckVisual keeps
 * one of the two visual roots active, the XP root only for "xp". The two Play methods start clips
 * on animationRef using the names set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zalnorel.Backgammon.PowerUps;

public class PrizeBoxItem : MonoBehaviour
{
    [Header("Power Up Scriptables")]
    [SerializeField] private PowerUp wildDice;
    [SerializeField] private PowerUp doubleSix;
    [SerializeField] private PowerUp reroll;
    [SerializeField] private PowerUp doubleXP;

    [Header("Icon Refs")] 
    [SerializeField] private Sprite xpIcon;
    [SerializeField] private Sprite coinsIcon;

    [SerializeField] private Image itemImage;
    [SerializeField] private TextMeshProUGUI textAmount, textName, additionalXPText;

    [SerializeField] private Animation animationRef;

    [SerializeField] private GameObject objPowerUpAndCoinsVisual;
    [SerializeField] private GameObject objXPVisual;

    [Header("Configs")]
    [SerializeField] private string animationXPGiveName, animationPowerUpGiveName;


    public void Populate(string itemTypeId, int amount)
    {
        switch (itemTypeId)
        {
            case "xp":
                itemImage.sprite = xpIcon;

                // The XP amount is written twice: bare into additionalXPText, and with an " XP"
                // suffix into textAmount, so 50 becomes "50 XP".
                additionalXPText.text = amount.ToString();

                textAmount.text = amount.ToString();
                textAmount.text += " XP";
                CheckVisual(true);
                break;
            case "coins":
                itemImage.sprite = coinsIcon;

                textAmount.text = amount.ToString();

                CheckVisual();
                break;
            case "double_6":
                itemImage.sprite = doubleSix.image;

                // textName is switched on only in the power-up branches; the xp and coins branches
                // leave it as it was.
                textName.gameObject.SetActive(true);
                textName.text = LocalizationManager.GetLocalizedString(doubleSix.nameLocalizationKey);
                // An amount of 1 shows just the name, and larger amounts put the count in front,
                // so 3 gives "3 " followed by the localized name. The amount field is emptied in
                // every case.
                if (amount > 1) textName.text = amount.ToString() + " " + textName.text;
                textAmount.text = string.Empty;
                CheckVisual();
                break;
            case "wild_dice":
                itemImage.sprite = wildDice.image;

                textName.gameObject.SetActive(true);
                textName.text = LocalizationManager.GetLocalizedString(wildDice.nameLocalizationKey);
                if (amount > 1) textName.text = amount.ToString()+ " " + textName.text;
                textAmount.text = string.Empty;
                CheckVisual();
                break;
            case "re_roll":
                itemImage.sprite = reroll.image;

                textName.gameObject.SetActive(true);
                textName.text = LocalizationManager.GetLocalizedString(reroll.nameLocalizationKey);
                if (amount > 1) textName.text = amount.ToString() + " " + textName.text;
                textAmount.text = string.Empty;
                CheckVisual();
                break;
            case "double_xp":
                itemImage.sprite = doubleXP.image;

                textName.gameObject.SetActive(true);
                textName.text = LocalizationManager.GetLocalizedString(doubleXP.nameLocalizationKey);
                if (amount > 1) textName.text = amount.ToString() + " " + textName.text;
                textAmount.text = string.Empty;
                CheckVisual();
                break;
        }
           
    }

    /// <summary>
    /// Sets the two visual roots as a pair so that only one of them is shown.
    /// </summary>
    private void CheckVisual(bool xp = false)
    {
        objXPVisual.SetActive(xp);
        objPowerUpAndCoinsVisual.SetActive(!xp);
    }

    public void PlayXPAnim()
    {
        // The clip name comes from the inspector and must match a clip on animationRef.
        animationRef.Play(animationXPGiveName);
    }

    public void PlayPowerUpAnim()
    {
        animationRef.Play(animationPowerUpGiveName);
    }
}
