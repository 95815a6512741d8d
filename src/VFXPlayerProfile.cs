/*
 * Fills a player profile widget with the formatted bankroll, the name and the picture. Each
 * unassigned UI field is skipped, and a null picture leaves the current sprite in place.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VFXPlayerProfile : MonoBehaviour
{
    [SerializeField]
    Image profileImage;
    [SerializeField]
    TextMeshProUGUI balanceText;
    [SerializeField]
    TextMeshProUGUI nameText;

    public void Init(int bankroll, Sprite picture, string name="")
    {
        if(balanceText != null)
        {
            balanceText.text = bankroll.ToStringSIC();
        }

        if (nameText != null)
        {
            nameText.text = name;
        }

        if(profileImage != null && picture != null)
        {
            profileImage.sprite = picture;
        }
    }
}
