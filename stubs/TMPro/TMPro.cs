// Stand-in for TextMesh Pro: text components that hold their text (nothing is drawn).
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, Center = 514, Left = 513, Right = 516, Midline = 4610 }

    public partial class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        private string _text = "";
        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
        public float fontSize { get; set; } = 36f;
        public bool enableAutoSizing { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public bool richText { get; set; } = true;
        public float alpha { get { return color.a; } set { color = new Color(color.r, color.g, color.b, value); } }
        public Color32 faceColor { get; set; }
        public TMP_FontAsset font { get; set; }
        public void SetText(string value) { text = value; }
        public void SetText(string format, float arg0) { text = string.Format(format.Replace("{0}", "{0:0.##}"), arg0); }
        public void ForceMeshUpdate() { }
        /// <summary>
        /// Width is a flat estimate of half the font size per character, so "abcd" at 36 gives 72
        /// by 36, where TextMesh Pro measures the font's glyphs.
        /// </summary>
        public Vector2 GetPreferredValues() { return new Vector2(text.Length * fontSize * 0.5f, fontSize); }
    }

    public partial class TextMeshProUGUI : TMP_Text { }

    public partial class TextMeshPro : TMP_Text { }

    public partial class TMP_FontAsset : Object { }

    public partial class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEngine.Events.UnityEvent<int> { }

        public System.Collections.Generic.List<OptionData> options { get; set; } = new System.Collections.Generic.List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        private int _value;
        /// <summary>
        /// The value is not clamped to the option range here, unlike TextMesh Pro's dropdown.
        /// </summary>
        public int value { get { return _value; } set { if (_value == value) return; _value = value; onValueChanged.Invoke(value); } }
        public void ClearOptions() { options.Clear(); }
        public void AddOptions(System.Collections.Generic.List<string> values) { foreach (string v in values) options.Add(new OptionData(v)); }
        public void RefreshShownValue() { }
    }
}
