// Stand-in for FMOD's FMOD.Studio.EventDescription: an event's length (as the host set it) and the making of its instances.
namespace FMOD.Studio
{
    public class EventDescription
    {
        private readonly string path;

        internal EventDescription(string path)
        {
            this.path = path;
        }

        /// <summary>In milliseconds; 0 when the host set none.</summary>
        internal int Length
        {
            get { return HostEvents.LengthOf(path); }
        }

        public RESULT getLength(out int length)
        {
            length = Length;
            return RESULT.OK;
        }

        public RESULT createInstance(out EventInstance instance)
        {
            instance = new EventInstance(this);
            return RESULT.OK;
        }
    }
}
