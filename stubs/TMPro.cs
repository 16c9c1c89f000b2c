// Stand-in for TextMesh Pro (TMPro), a text renderer: plain, it keeps the text, colour and alignment.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { Midline, MidlineRight }

    public class TextMeshPro : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
        public TextAlignmentOptions alignment;
    }
}
