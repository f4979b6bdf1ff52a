/*
 * Stands in for Unity's UI (UnityEngine.UI) and TextMeshPro (TMPro): the canvas's text elements
 * and the name input field only keep their text; the example prints it.
 */
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }
}
