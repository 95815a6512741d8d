/*
 * Keeps an Image's sprite set to the localized asset for its key. It refreshes on enable, on key
 * changes and on every locale change, in the editor as well.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[ExecuteInEditMode]
public class LocalizedImage : MonoBehaviour
{
    [SerializeField]
    private string key;

    [SerializeField]
    private Image Image;

    public void SetKey(string newKey)
    {
        if (key != newKey)
        {
            key = newKey;
            Localize();
        }
    }
	
    private void OnEnable()
    {
        if (Image == null)
        {
            Image = GetComponent<Image>();
        }

        // Subscribed only while enabled and removed in OnDisable, so disabled or destroyed images
        // are not updated.
        LocalizationManager.OnLocaleChanged += Localize;
        Localize();
    }

    private void OnDisable()
    {
        LocalizationManager.OnLocaleChanged -= Localize;
    }

    void Localize()
    {
        Sprite localizedSprite = LocalizationManager.GetLocalizedAsset(key) as Sprite;

        // A null result, or an asset that is not a Sprite, leaves the current sprite in place.
        if (localizedSprite != null)
        {
            Image.sprite = localizedSprite;
        }
    }

    void OnValidate()
    {
        // Keeps the inspector key upper-case and previews the result immediately.
        key = key.ToUpper();
        Localize();
    }
}
