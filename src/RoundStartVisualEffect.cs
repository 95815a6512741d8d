/*
 * Shows a localized round-start caption. roundNumber is read in Start, so the caller must set it
 * before the effect's first frame.
 */
using UnityEngine;
using TMPro;

public class RoundStartVisualEffect : VisualEffect
{
    [SerializeField]
    TMP_Text label;

    [System.NonSerialized]
    public int roundNumber;

    void Start()
    {
        if(label != null)
        {
            label.text = LocalizationManager.GetLocalizedString("STRING_GAME_ROUND_START", roundNumber);
        }
    }
}
