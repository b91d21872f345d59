// Stand-in for TMPro.TextMeshProUGUI (TextMesh Pro): the UI text component.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
