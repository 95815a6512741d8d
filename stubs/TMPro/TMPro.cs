// Stand-in for TextMesh Pro (namespace TMPro): the text components keep their text, font and size
// so the host can print them; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.Events;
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

        public void SetText(string sourceText) => text = sourceText;
    }

    /// <summary>TextMesh Pro text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>TextMesh Pro text in the world (mesh renderer).</summary>
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>True from ActivateInputField until the edit ends.</summary>
        public bool isFocused { get; private set; }

        /// <summary>The typed text; a change raises onValueChanged.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value)
                    return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
                isFocused = true;
        }

        /// <summary>Typing from the host: sets the text and ends the edit as the keyboard's done key does.</summary>
        public bool Type(string value)
        {
            if (!IsActive() || !IsInteractable())
                return false;
            text = value;
            isFocused = false;
            m_OnEndEdit.Invoke(m_Text);
            return true;
        }
    }
}
