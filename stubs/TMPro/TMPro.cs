// Stand-in for TextMesh Pro (namespace TMPro): the text components keep their text, font and size
// so the host can print them; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }

        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }

        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
    }

    /// <summary>TextMesh Pro text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>TextMesh Pro text in the world (mesh renderer).</summary>
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        /// <summary>There is no on-screen keyboard here, so focusing the field changes nothing.</summary>
        public void ActivateInputField()
        {
        }
    }
}
