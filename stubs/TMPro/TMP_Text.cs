// Stand-in for TextMeshPro's text components (TextMeshPro is a Unity package not available here): they keep the text and colours set.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        Left = 513,
        Center = 514,
        Right = 516,
        BottomLeft = 1025,
        Bottom = 1026,
        BottomRight = 1028
    }

    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        UpperCase = 16
    }

    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        public VertexGradient(Color color)
        {
            topLeft = color;
            topRight = color;
            bottomLeft = color;
            bottomRight = color;
        }

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0;
            topRight = color1;
            bottomLeft = color2;
            bottomRight = color3;
        }
    }

    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string _text = string.Empty;
        [SerializeField] private float _fontSize = 36f;
        [SerializeField] private VertexGradient _colorGradient = new VertexGradient(Color.white);

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public float fontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public VertexGradient colorGradient
        {
            get { return _colorGradient; }
            set { _colorGradient = value; }
        }

        public bool enableVertexGradient { get; set; }

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        public FontStyles fontStyle { get; set; }

        public bool enableAutoSizing { get; set; }

        public bool richText { get; set; } = true;

        public float preferredWidth
        {
            get { return _text.Length * _fontSize * 0.5f; }
        }

        public float preferredHeight
        {
            get { return (_text.Split('\n').Length) * _fontSize * 1.2f; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void SetText(string sourceText, float arg0)
        {
            text = sourceText.Replace("{0}", arg0.ToString());
        }

        public void ForceMeshUpdate()
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
