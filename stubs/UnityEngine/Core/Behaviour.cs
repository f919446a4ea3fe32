// Stand-in for Unity's UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                Engine.Refresh(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && !isDestroyed && gameObjectRef != null && gameObjectRef.IsLive; }
        }
    }
}
