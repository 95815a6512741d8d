/*
 * Swaps a SpriteRenderer's sprite for the localized asset named by its key. This happens on
 * enable, when SetKey changes the key, and on every locale change while enabled, in the editor as
 * well.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[ExecuteInEditMode]
public class LocalizedSpriteRenderer : MonoBehaviour
{
    [SerializeField]
    private string key;

    [SerializeField]
    private SpriteRenderer spriteRenderer;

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
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        // Paired with the removal in OnDisable, so only enabled renderers react to locale changes.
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

        // A missing or non-Sprite asset keeps the renderer's existing sprite.
        if (localizedSprite != null)
        {
            spriteRenderer.sprite = localizedSprite;
        }
    }

    void OnValidate()
    {
        // Upper-cases the key as it is edited, then refreshes the preview.
        key = key.ToUpper();
        Localize();
    }
}
