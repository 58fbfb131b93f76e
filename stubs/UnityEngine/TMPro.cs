// Plain stand-in for TextMeshPro's text components so that the game's scripts run without the engine; the text is kept, not drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";

        public float fontSize = 36f;

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }

        public float alpha
        {
            get => color.a;
            set => color.a = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
