// Stand-in for Unity's UnityEngine.UI.VerticalLayoutGroup: a column layout; lays nothing out.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
