/*
 * Popup that shows one power-up's icon and count. Populate sets both from an id string, and
 * ChangeAmount rewrites the count and fires the increment event. Show and Hide only raise their
 * UnityEvents and leave the visuals to whatever is wired to them in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using Zalnorel.Backgammon.PowerUps;

public class PowerUpAmountPopup : MonoBehaviour
{
    [Header("Power Up Scriptables")]
    [SerializeField] private PowerUp wildDice;
    [SerializeField] private PowerUp doubleSix;
    [SerializeField] private PowerUp reroll;
    [SerializeField] private PowerUp doubleXP;

    [Header("References")]
    [SerializeField] private Image powerUpIcon;
    [SerializeField] private TextMeshProUGUI textAmount;

    [Header("Events")]
    [SerializeField] private UnityEvent OnShow;
    [SerializeField] private UnityEvent OnHide;
    [SerializeField] private UnityEvent OnIncrementAmount;

    public void Populate(string id, int amount)
    {     
        // An id outside these four keeps the previous icon, but the amount below is still written.
        switch (id)
        {
            case "double_6":
                powerUpIcon.sprite = doubleSix.image;
                break;
            case "wild_dice":
                powerUpIcon.sprite = wildDice.image;
                break;
            case "re_roll":
                powerUpIcon.sprite = reroll.image;
                break;
            case "double_xp":
                powerUpIcon.sprite = doubleXP.image;
                break;
        }

        textAmount.text = amount.ToString();
    }

    public void Show()
    {
        OnShow.Invoke();
    }
    public void ChangeAmount(int amount)
    {
        textAmount.text = amount.ToString();
        OnIncrementAmount.Invoke();
    }
    public void Hide()
    {
        OnHide.Invoke();
    }
}
