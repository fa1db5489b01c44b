// Stand-in for TextMeshPro: its text components behave like UnityEngine.UI.Text (state only).
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Text
    {
        public void SetText(string value) => text = value;
    }
    public class TextMeshProUGUI : TMP_Text { }
}
