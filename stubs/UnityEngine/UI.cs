// Stand-in for Unity's UnityEngine.UI (Graphic, Text, Image, Selectable, Button, Toggle, Slider, InputField, ColorBlock): only the members the game's scripts call; Text measures itself by a plain rule, no renderer.
using System;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        // Unity gives every Graphic a RectTransform; one is added here on first use if the object lacks it.
        public RectTransform rectTransform
        {
            get
            {
                var rt = transform as RectTransform;
                return rt != null ? rt : gameObject.AddComponent<RectTransform>();
            }
        }

        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    /// <summary>
    /// Text keeps its settings and measures itself by a plain, deterministic rule (no font renderer):
    /// - rich-text tags (b, i, color, size, material, quad, e.g. "&lt;color=green&gt;", "&lt;/i&gt;") are removed
    ///   first when supportRichText is on; a size tag does not change the measure;
    /// - lines are split at "\r\n" and "\n"; there is no word wrap, whatever the rect's width;
    /// - a character above U+2E80 (CJK and full-width forms) is fontSize wide, a control character
    ///   (e.g. a stray '\r') is 0 wide, any other character is fontSize * 0.5 wide;
    /// - preferredWidth = the widest line's width; preferredHeight = line count * fontSize * 1.2;
    ///   both are 0 when the text (after removing tags) is empty. The font is ignored.
    /// </summary>
    public class Text : MaskableGraphic
    {
        static readonly Regex RichTextTag = new Regex(@"</?(?:b|i|size|color|material|quad)(?:[= ][^<>]*)?>");

        [SerializeField] Font m_Font;
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] int m_ResizeTextMaxSize = 40;
        [SerializeField] bool m_RichText = true;

        public Font font { get { return m_Font; } set { m_Font = value; } }
        public virtual string text { get { return m_Text ?? string.Empty; } set { m_Text = value ?? string.Empty; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public int resizeTextMaxSize { get { return m_ResizeTextMaxSize; } set { m_ResizeTextMaxSize = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }

        string[] VisibleLines()
        {
            string s = supportRichText ? RichTextTag.Replace(text, string.Empty) : text;
            return s.Length == 0 ? new string[0] : s.Replace("\r\n", "\n").Split('\n');
        }

        public virtual float preferredWidth
        {
            get
            {
                float widest = 0;
                foreach (var line in VisibleLines())
                {
                    float w = 0;
                    foreach (char c in line) w += c < ' ' ? 0f : c > '\u2E80' ? 1f : 0.5f;
                    if (w > widest) widest = w;
                }
                return widest * fontSize;
            }
        }

        public virtual float preferredHeight { get { return VisibleLines().Length * fontSize * 1.2f; } }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = value < 0f ? 0f : value > 1f ? 1f : value; } }

        // As Unity with a sprite of 100 pixels per unit on a canvas of 100 reference pixels per unit:
        // the rect's size becomes the sprite's pixel size, and its anchors collapse to anchorMin.
        public override void SetNativeSize()
        {
            if (m_Sprite == null) return;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] Color m_NormalColor, m_HighlightedColor, m_PressedColor, m_SelectedColor, m_DisabledColor;
        [SerializeField] float m_ColorMultiplier, m_FadeDuration;

        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
        public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
        public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
        public Color selectedColor { get { return m_SelectedColor; } set { m_SelectedColor = value; } }
        public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }
        public float colorMultiplier { get { return m_ColorMultiplier; } set { m_ColorMultiplier = value; } }
        public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    m_NormalColor = new Color(1f, 1f, 1f, 1f),
                    m_HighlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
                    m_PressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
                    m_SelectedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
                    m_DisabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f),
                    m_ColorMultiplier = 1f,
                    m_FadeDuration = 0.1f,
                };
            }
        }
    }

    /// <summary>
    /// Keeps the selection state from the pointer and selection events the host delivers with
    /// ExecuteEvents.Execute: a left-button pointer down makes it Pressed until the pointer up; then it is
    /// Highlighted while the pointer is inside (enter .. exit), else Selected while selected
    /// (select .. deselect), else Normal. Not interactable (itself, or a CanvasGroup on it or a parent
    /// with interactable off) is Disabled. Being disabled or deactivated clears the pointer and selection.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        // Runtime state, not copied by Instantiate (as Unity does not serialize it).
        [NonSerialized] bool isPointerInside, isPointerDown, hasSelection;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown) return SelectionState.Pressed;
                if (isPointerInside) return SelectionState.Highlighted;
                if (hasSelection) return SelectionState.Selected;
                return SelectionState.Normal;
            }
        }

        protected virtual void OnDisable() { isPointerInside = isPointerDown = hasSelection = false; }

        public virtual void OnPointerDown(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = true; }
        public virtual void OnPointerUp(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); } set { m_OnClick = value; } }

        // A left click invokes onClick only while the button is active, enabled and interactable.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent()); } set { m_OnValueChanged = value; } }

        // Setting isOn raises onValueChanged when the value changes.
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }

        // A left click flips isOn while the toggle is active, enabled and interactable.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new SliderEvent()); } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }

        // The value is clamped to [minValue, maxValue]; onValueChanged is raised when it changes.
        public float value { get { return m_Value; } set { Set(value); } }

        void Set(float input)
        {
            float v = input < m_MinValue ? m_MinValue : input > m_MaxValue ? m_MaxValue : input;
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    /// <summary>
    /// Setting text raises onValueChanged when the value changes and shows it in textComponent.
    /// The host focuses the field with ActivateInputField() (or by delivering a left click or a select
    /// event); isFocused is then true at once. DeactivateInputField() (or a deselect, or disabling the
    /// field) clears it and raises onEndEdit with the text. A field that is not active, enabled and
    /// interactable does not take focus. There is no keyboard: the host types by setting text.
    /// </summary>
    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] Text m_TextComponent;
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [NonSerialized] bool m_Focused;

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; if (value != null) value.text = text; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent()); } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit ?? (m_OnEndEdit = new SubmitEvent()); } set { m_OnEndEdit = value; } }
        public bool isFocused { get { return m_Focused; } }

        public string text
        {
            get { return m_Text ?? string.Empty; }
            set
            {
                value = value ?? string.Empty;
                if (text == value) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_Focused = true;
        }

        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            onEndEdit.Invoke(text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        protected override void OnDisable() { DeactivateInputField(); base.OnDisable(); }
    }
}
