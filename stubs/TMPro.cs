// Stand-in for TextMesh Pro: its UI text.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.MaskableGraphic
    {
        public string text = "";
        public void SetText(string value) { text = value; }
    }
}
