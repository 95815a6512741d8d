/*
 * Shows a two-player elimination result. Init fills the two profile widgets and picks a localized
 * message from the bankrolls. The Start coroutine then ends the effect through Finished after
 * displayDuration seconds.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class EliminationVisualEffect : VisualEffect
{
    [SerializeField]
    private VFXPlayerProfile firstPlaceProfile;
    [SerializeField]
    private VFXPlayerProfile secondPlaceProfile;
    [SerializeField]
    private TextMeshProUGUI message;
    [SerializeField]
    private float displayDuration = 1f;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(displayDuration);
        Finished();
    }

    public void Init(string firstPlaceName, string secondPlaceName, int firstPlaceBankroll, int secondPlaceBankroll, Sprite firstPlaceImage, Sprite secondPlaceImage)
    {
        firstPlaceProfile.Init(firstPlaceBankroll, firstPlaceImage, firstPlaceName);
        secondPlaceProfile.Init(secondPlaceBankroll, secondPlaceImage, secondPlaceName);

        // Only a strictly larger first bankroll gets the single-winner message. Equal bankrolls
        // such as 300 and 300, and every other case, fall through to the tie message that names
        // both players.
        if(firstPlaceBankroll > secondPlaceBankroll)
        {
            message.text = LocalizationManager.GetLocalizedString("STRING_ELIMINATION_VFX_MESSAGE", firstPlaceName);
        }
        else
        {
            message.text = LocalizationManager.GetLocalizedString("STRING_ELIMINATION_TIE_MESSAGE", firstPlaceName, secondPlaceName);
        }
    }
}
