// Stand-in for Unity's UnityEngine.UI controls (com.unity.ugui): Selectable, Button, Toggle,
// ToggleGroup, Slider, Dropdown and ScrollRect, keeping their state and raising their UnityEvents.
// There is no pointer raycasting: the host taps a control through Press().
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The tints of a control in its states (kept, not drawn).</summary>
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private ColorBlock m_Colors = new ColorBlock { normalColor = Color.white };

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }

        /// <summary>Interactable itself and not blocked by a non-interactable CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            foreach (var group in GetComponentsInParent<CanvasGroup>())
            {
                if (!group.interactable)
                    return false;
            }
            return true;
        }

        /// <summary>True when a tap would reach this control: active in the hierarchy, enabled and interactable.</summary>
        protected bool CanBePressed() => IsActive() && IsInteractable();
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>
        /// A tap: runs onClick when the button is active in the hierarchy, enabled and interactable.
        /// Returns whether it ran.
        /// </summary>
        public bool Press()
        {
            if (!CanBePressed())
                return false;
            m_OnClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        /// <summary>Raised with the new value whenever isOn changes.</summary>
        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null)
                    m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null)
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn)
                        m_Group.NotifyToggleOn(this);
                }
            }
        }

        public bool isOn { get => m_IsOn; set => Set(value); }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null)
                m_Group.RegisterToggle(this);
        }

        protected override void OnDisable()
        {
            if (m_Group != null)
                m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        void Set(bool value)
        {
            // In a group that does not allow switching off, the last toggle that is on stays on.
            if (!value && m_Group != null && !m_Group.AllowSwitchOff && m_IsOn && !m_Group.AnyOtherToggleOn(this))
                return;
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            if (value && m_Group != null)
                m_Group.NotifyToggleOn(this);
            m_OnValueChanged.Invoke(value);
        }

        /// <summary>A tap: flips isOn when the toggle can be pressed. Returns whether it did.</summary>
        public bool Press()
        {
            if (!CanBePressed())
                return false;
            isOn = !isOn;
            return true;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        readonly List<Toggle> toggles = new List<Toggle>();

        internal bool AllowSwitchOff => m_AllowSwitchOff;

        public void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
                toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);

        /// <summary>Turns every other toggle of the group off.</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in toggles.ToArray())
            {
                if (t == toggle || !t.isOn)
                    continue;
                t.isOn = false;
            }
        }

        internal bool AnyOtherToggleOn(Toggle toggle) => toggles.Exists(t => t != toggle && t.isOn);

    }

    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        /// <summary>Kept between the slider's minimum and maximum (0 and 1 unless the data sets them).</summary>
        public virtual float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp(value, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData(string text) { m_Text = text; }

            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>The selected index, kept within the options; a change raises onValueChanged.</summary>
        public int value { get => m_Value; set => Set(value); }

        void Set(int input)
        {
            int v = Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (v < 0)
                v = 0;
            if (m_Value == v)
                return;
            m_Value = v;
            RefreshShownValue();
            m_OnValueChanged.Invoke(v);
        }

        /// <summary>Writes the selected option's text into the caption.</summary>
        public void RefreshShownValue()
        {
            if (m_CaptionText != null)
                m_CaptionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
        }

        public void AddOptions(List<string> options)
        {
            foreach (var o in options)
                m_Options.Add(new OptionData(o));
            RefreshShownValue();
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        private Vector2 position;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }

        /// <summary>The horizontal scroll position, 0..1 (0 is left).</summary>
        public float horizontalNormalizedPosition
        {
            get => position.x;
            set => position = new Vector2(value, position.y);
        }

        /// <summary>There is no pointer here, so nothing starts a drag and a drag moves nothing.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
