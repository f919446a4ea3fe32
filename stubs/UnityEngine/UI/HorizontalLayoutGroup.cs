// Stand-in for Unity's UnityEngine.UI.HorizontalLayoutGroup: a row layout; lays nothing out.
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
