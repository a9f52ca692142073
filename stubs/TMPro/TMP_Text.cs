// Stand-in for TextMeshPro's text components (TextMeshPro is a Unity package not available here): they keep the text and colours set.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct VertexGradient
    {
    }

    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string _text = string.Empty;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
