// Stand-in for TextMeshPro's UI label, with only the members the game uses (text, color).
// Written for this project; not TextMeshPro's code.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text = "";
    }
}
