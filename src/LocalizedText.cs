/*
 * Replaces a TextMeshPro text's content and font with the current locale's string and font for its
 * key. It repeats this on every locale change while enabled.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TMP_Text))]
public class LocalizedText : MonoBehaviour
{
    [SerializeField]
    private string key;

    [SerializeField]
    private TMP_Text textMesh;

    public void SetKey(string newKey)
    {
        if (key != newKey)
        {
            key = newKey;
            Localize();
        }
    }

    /// <summary>
    /// Unlike SetKey, this re-localizes even when the key is unchanged.
    /// </summary>
    public void ChangeKey(string newKey)
    {
        key = newKey;
        Localize();
    }

    private void OnEnable()
    {
        if (textMesh == null)
        {
            textMesh = GetComponent<TMP_Text>();
        }

        // With no key set, the text already typed into the component is taken as the key.
        if (string.IsNullOrEmpty(key))
        {
            key = textMesh.text;
        }

        LocalizationManager.OnLocaleChanged += Localize;
        Localize();
    }

    private void OnDisable()
    {
        LocalizationManager.OnLocaleChanged -= Localize;
    }

    void Localize()
    {
        textMesh.text = LocalizationManager.GetLocalizedString(key);
        // The font is mapped through the locale's replacement table by the currently assigned
        // font's name.
        textMesh.font = LocalizationManager.GetLocalizedFont(textMesh.font);
    }

    void OnValidate()
    {
        if (textMesh == null)
        {
            textMesh = GetComponent<TMP_Text>();
        }

        // Only upper-cases the key; unlike the sprite components, this does not localize in the
        // editor.
        key = key.ToUpper();
    }
}
