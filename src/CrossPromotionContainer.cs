/*
 * Shows a randomly chosen cross-promotion entry in a UI image, or hands a random entry to the
 * sibling StoreOpener. The entry list comes from PlayFabManager.TitleData and is fetched lazily by
 * GetDependencies, so OpenPanel and SetInfo both work even before Awake has run. OpenPanel and
 * SetInfo each make their own random draw.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(StoreOpener))]
public class CrossPromotionContainer : MonoBehaviour
{
    //Attributes
    [SerializeField] private Image imageRef;
    [SerializeField] private Sprite defaultImage;

    private StoreOpener opener;
    private CrossPromotionInfoArray promotions;

    private void Awake()
    {
        GetDependencies();
    }

    public void OpenPanel()
    {
        gameObject.SetActive(true);
        GetDependencies();
        DisplayInfo(RandomPromotion());
    }

    private CrossPromotionInfo RandomPromotion()
    {
        // Random.Range with int bounds excludes the upper bound, so the index is 0..Count-1; the
        // list must hold at least one entry.
        return promotions.info[Random.Range(0, promotions.info.Count)];
    }

    private void DisplayInfo(CrossPromotionInfo info)
    {
        //Test if the game assets are already in device
        //The image should be in Assets/Resources/CrossPromotion
        Sprite appImage = Resources.Load<Sprite>("CrossPromotion/" + info.ImageName);
        // A missing resource loads as null, so a promotion with no bundled image shows
        // defaultImage.
        if(appImage == null)
        {
            imageRef.sprite = defaultImage;
        }
        else
        {
            imageRef.sprite = appImage;
        }
    }

    public void SetInfo()
    {
        if (promotions == null)
        {
            GetDependencies();
        }
        opener.SetInfo(RandomPromotion());
    }

    private void GetDependencies()
    {
        if (opener == null)
        {
            opener = GetComponent<StoreOpener>();
        }

        if (promotions == null)
        {
            promotions = PlayFabManager.TitleData.crossPromotionInfo;
        }
    }
}
