// Stand-in for TextMesh Pro's maxVisibleCharacters (how many characters of the text show).
namespace TMPro
{
    public partial class TMP_Text
    {
        public int maxVisibleCharacters { get; set; } = 99999;
    }
}
