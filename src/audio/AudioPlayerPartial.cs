namespace audio
{
    /// <summary>
    /// Plays its event in parts: it holds (pauses) once it reaches the stop time, and Play goes on
    /// from there instead of starting over, e.g. one pump stroke's stretch of a pumping sound at a
    /// time. Reset ends the sound, so the next Play starts from the beginning.
    /// </summary>
    public class AudioPlayerPartial : AudioPlayer
    {
        private float stopTimeNormalized = 1f;
        private bool isHeldAtStopTime;

        protected override bool IsHeld
        {
            get { return isHeldAtStopTime; }
        }

        /// <summary>
        /// The fraction of the event's length (0..1) where playing holds, e.g. 0.5 holds halfway.
        /// An event of unknown length never holds.
        /// </summary>
        public void SetStopTimeNormalized(float stopTimeNormalized)
        {
            this.stopTimeNormalized = stopTimeNormalized;
        }

        /// <summary>
        /// Starts the event when it is not playing; otherwise goes on from where it is held, as
        /// long as that is before the stop time.
        /// </summary>
        public override void Play(float fadeInTime = 0f)
        {
            if (!IsPlaying)
            {
                isHeldAtStopTime = false;
                base.Play(fadeInTime);
                return;
            }
            int position;
            audioEventInstance.getTimelinePosition(out position);
            if (!HasReachedStopTime(position))
            {
                isHeldAtStopTime = false;
                ApplyHold();
            }
        }

        public void Reset()
        {
            isHeldAtStopTime = false;
            Stop(true);
        }

        public override void LateUpdate()
        {
            if (audioEventInstance != null && IsPlaying && !isHeldAtStopTime)
            {
                int position;
                audioEventInstance.getTimelinePosition(out position);
                if (HasReachedStopTime(position))
                {
                    // Holds exactly at the stop time, even when the frame ran past it.
                    audioEventInstance.setTimelinePosition(StopTimeMilliseconds());
                    isHeldAtStopTime = true;
                }
            }
            base.LateUpdate();
        }

        private bool HasReachedStopTime(int position)
        {
            return LengthMilliseconds > 0 && position >= StopTimeMilliseconds();
        }

        private int StopTimeMilliseconds()
        {
            return UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.Clamp01(stopTimeNormalized) * LengthMilliseconds);
        }
    }
}
