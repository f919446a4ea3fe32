// Stand-in for Rewired's KeyboardMap: a controller map of keys.
namespace Rewired
{
    public sealed class KeyboardMap : ControllerMap
    {
        internal KeyboardMap(Keyboard keyboard, int categoryId, int layoutId)
            : base(keyboard, categoryId, layoutId)
        {
        }

        /// <summary>A copy with the same controller, category, layout and element maps, under a new map id.</summary>
        public KeyboardMap(KeyboardMap source)
            : base(source)
        {
        }
    }
}
