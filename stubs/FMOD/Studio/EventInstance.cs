// Stand-in for FMOD's FMOD.Studio.EventInstance: keeps its playback state, paused flag, parameters, volume, 3D attributes and timeline position, and plays nothing. The timeline runs on the engine's unscaled clock while the instance plays unpaused; an event with a length stops by itself at its end.
using System.Collections.Generic;

namespace FMOD.Studio
{
    public class EventInstance
    {
        private readonly EventDescription description;
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        private bool isReleased;
        private bool isPlaying;
        private bool isPaused;
        private float volume = 1f;
        private ATTRIBUTES_3D attributes;
        /// <summary>The timeline position, in milliseconds, at the clock time clockMark.</summary>
        private double position;
        private double clockMark;

        internal EventInstance(EventDescription description)
        {
            this.description = description;
            clockMark = Clock();
        }

        /// <summary>
        /// Starts the event from its timeline position (0 unless it was set since the event last
        /// stopped); an event that is playing already starts over from 0.
        /// </summary>
        public RESULT start()
        {
            if (isReleased)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            Settle();
            if (isPlaying)
            {
                position = 0;
            }
            isPlaying = true;
            return RESULT.OK;
        }

        /// <summary>Both modes stop at once: there are no authored fade-outs. The timeline goes back to 0.</summary>
        public RESULT stop(STOP_MODE mode)
        {
            if (isReleased)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            Settle();
            isPlaying = false;
            position = 0;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            Settle();
            state = isPlaying ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return isReleased ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            if (isReleased)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            Settle();
            isPaused = paused;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            if (isReleased)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            this.volume = volume;
            return RESULT.OK;
        }

        /// <summary>Any name is taken: there is no event data to check it against.</summary>
        public RESULT setParameterValue(string name, float value)
        {
            if (isReleased)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            parameters[name] = value;
            return RESULT.OK;
        }

        /// <summary>A parameter never set reads 0, with ERR_EVENT_NOTFOUND.</summary>
        public RESULT getParameterValue(string name, out float value, out float finalvalue)
        {
            bool isSet = parameters.TryGetValue(name, out value);
            finalvalue = value;
            if (isReleased)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            return isSet ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        /// <summary>In milliseconds; a negative position is taken as 0.</summary>
        public RESULT setTimelinePosition(int position)
        {
            if (isReleased)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            Settle();
            this.position = position < 0 ? 0 : position;
            return RESULT.OK;
        }

        public RESULT getTimelinePosition(out int position)
        {
            Settle();
            // To the nearest millisecond, as the clock is kept in float seconds.
            position = (int)(this.position + 0.5);
            return isReleased ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (isReleased)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            this.attributes = attributes;
            return RESULT.OK;
        }

        /// <summary>The instance stops and its handle is no longer valid.</summary>
        public RESULT release()
        {
            if (isReleased)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            Settle();
            isPlaying = false;
            isReleased = true;
            return RESULT.OK;
        }

        private static double Clock()
        {
            return UnityEngine.Time.unscaledTime;
        }

        /// <summary>Moves the timeline on by the clock time passed since it was last looked at.</summary>
        private void Settle()
        {
            double now = Clock();
            if (isPlaying && !isPaused && now > clockMark)
            {
                position += (now - clockMark) * 1000.0;
                int length = description.Length;
                if (length > 0 && position >= length)
                {
                    isPlaying = false;
                    position = 0;
                }
            }
            clockMark = now;
        }
    }
}
