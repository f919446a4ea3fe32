// Stand-in for FMOD's FMOD.Studio.System: finds events by path. No banks are loaded: every "event:/" path names an event, whose length the host sets through HostEvents.
using System.Collections.Generic;

namespace FMOD.Studio
{
    public class System
    {
        private readonly Dictionary<string, EventDescription> events = new Dictionary<string, EventDescription>();

        private System()
        {
        }

        public static RESULT create(out System studioSystem)
        {
            studioSystem = new System();
            return RESULT.OK;
        }

        public RESULT getEvent(string path, out EventDescription _event)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith("event:/"))
            {
                _event = null;
                return RESULT.ERR_EVENT_NOTFOUND;
            }
            if (!events.TryGetValue(path, out _event))
            {
                _event = new EventDescription(path);
                events.Add(path, _event);
            }
            return RESULT.OK;
        }
    }
}
