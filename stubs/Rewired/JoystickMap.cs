// Stand-in for Rewired's JoystickMap: a controller map of a joystick's buttons and axes.
namespace Rewired
{
    public sealed class JoystickMap : ControllerMap
    {
        internal JoystickMap(Joystick joystick, int categoryId, int layoutId)
            : base(joystick, categoryId, layoutId)
        {
        }

        /// <summary>A copy with the same controller, category, layout and element maps, under a new map id.</summary>
        public JoystickMap(JoystickMap source)
            : base(source)
        {
        }
    }
}
