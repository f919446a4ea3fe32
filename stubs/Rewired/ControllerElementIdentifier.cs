// Stand-in for Rewired's controller element identifiers: one button or axis of a device, with its names.
namespace Rewired
{
    /// <summary>
    /// An axis also names its two halves ("Left Stick Left", "Left Stick Right"); an element map
    /// bound to one half reports that name.
    /// </summary>
    internal sealed class ControllerElementIdentifier
    {
        internal readonly int id;
        internal readonly string name;
        internal readonly string positiveName;
        internal readonly string negativeName;
        internal readonly ControllerElementType elementType;

        internal ControllerElementIdentifier(int id, string name, ControllerElementType elementType, string positiveName = null, string negativeName = null)
        {
            this.id = id;
            this.name = name;
            this.elementType = elementType;
            this.positiveName = positiveName ?? name;
            this.negativeName = negativeName ?? name;
        }

        internal string GetName(AxisRange range)
        {
            if (elementType == ControllerElementType.Button || range == AxisRange.Full)
            {
                return name;
            }
            return range == AxisRange.Positive ? positiveName : negativeName;
        }
    }
}
