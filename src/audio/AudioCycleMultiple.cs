using System.Collections.Generic;
using core;
using UnityEngine;

namespace audio
{
    /// <summary>
    /// Plays its music events one after another in a shuffled order, going round again after the
    /// last. How far the cycle has got (seconds into it) and the seed of its order are written to
    /// the save's flags when this is destroyed, and read back by CheckForPlaybackFlag, so the
    /// music goes on where it was after a minigame. A flag below 0 means no cycle is under way.
    /// The music pauses while the game is paused (time scale 0), unless ForceIgnoreTimeScale.
    /// </summary>
    public class AudioCycleMultiple : AudioPlayer
    {
        private const string playbackFlagTime_c = "AudioCycle_PlaybackTime";
        private const string playbackFlagSeed_c = "AudioCycle_PlaybackSeed";

        [SerializeField]
        [Tooltip("Paths of the FMOD events to cycle through.")]
        private List<string> audioEventPaths = new List<string>();

        private bool hasPlaybackState;
        private int seed = -1;
        private List<int> order = new List<int>();
        private int orderIndex;
        /// <summary>Seconds into the cycle at which the current event began.</summary>
        private float eventStartTime;
        /// <summary>Seconds into the cycle, as last seen.</summary>
        private float cycleTime;
        private bool isCycling;

        private bool forceIgnoreTimeScale;

        /// <summary>
        /// While true, the music plays on when the game is paused. Takes effect at once.
        /// </summary>
        public bool ForceIgnoreTimeScale
        {
            get { return forceIgnoreTimeScale; }
            set
            {
                forceIgnoreTimeScale = value;
                ApplyHold();
            }
        }

        /// <summary>
        /// Name of the save flag that holds the seconds into the cycle.
        /// </summary>
        public string PlaybackFlagTime
        {
            get { return playbackFlagTime_c; }
        }

        /// <summary>
        /// Name of the save flag that holds the seed of the cycle's order.
        /// </summary>
        public string PlaybackFlagSeed
        {
            get { return playbackFlagSeed_c; }
        }

        protected override bool IsHeld
        {
            get { return !ForceIgnoreTimeScale && time.Time.IsPaused(); }
        }

        /// <summary>
        /// Takes the cycle's seed and time from the save's flags; when there are none (or they are
        /// below 0), a new cycle with a new seed starts at 0. What is taken is what gets written
        /// back when this is destroyed.
        /// </summary>
        public void CheckForPlaybackFlag()
        {
            double? savedSeed = null;
            double? savedTime = null;
            shared.Save save = GetSave();
            if (save != null)
            {
                savedSeed = save.TryGetFlag(PlaybackFlagSeed);
                savedTime = save.TryGetFlag(PlaybackFlagTime);
            }
            if (savedSeed.HasValue && savedSeed.Value >= 0)
            {
                StartCycle((int)savedSeed.Value, savedTime.HasValue && savedTime.Value > 0 ? (float)savedTime.Value : 0f);
            }
            else
            {
                StartCycle(UnityEngine.Random.Range(0, int.MaxValue), 0f);
            }
        }

        public override void Initialize()
        {
            if (!hasPlaybackState)
            {
                CheckForPlaybackFlag();
            }
            if (order.Count == 0)
            {
                return;
            }
            AudioEventPath = audioEventPaths[order[orderIndex]];
            base.Initialize();
        }

        /// <summary>
        /// Goes on with the cycle from where it is.
        /// </summary>
        public override void Play(float fadeInTime = 0f)
        {
            Play(false, fadeInTime);
        }

        /// <summary>
        /// With shouldStartOver, a new cycle with a new order starts; otherwise the cycle goes on
        /// from where it is (as read from the save's flags when it has not been read yet).
        /// </summary>
        public void Play(bool shouldStartOver)
        {
            Play(shouldStartOver, 0f);
        }

        /// <summary>
        /// Notes how far the cycle has got, then stops as an AudioPlayer does. Play goes on from
        /// there.
        /// </summary>
        public override void Stop(bool immediate = false, float fadeOutTime = 0f)
        {
            if (isCycling)
            {
                NoteCycleTime();
                isCycling = false;
            }
            base.Stop(immediate, fadeOutTime);
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            if (!isCycling || audioEventInstance == null)
            {
                return;
            }
            if (IsPlaying)
            {
                NoteCycleTime();
            }
            else
            {
                // The event ended by itself: the next one starts.
                cycleTime = eventStartTime + GetEventDuration(AudioEventPath);
                PlayFromCycleTime(0f);
            }
        }

        protected override void OnDestroy()
        {
            if (hasPlaybackState)
            {
                if (isCycling)
                {
                    NoteCycleTime();
                }
                shared.Save save = GetSave();
                if (save != null)
                {
                    save.SetFlag(PlaybackFlagTime, cycleTime);
                    save.SetFlag(PlaybackFlagSeed, seed);
                }
            }
            base.OnDestroy();
        }

        private void Play(bool shouldStartOver, float fadeInTime)
        {
            if (!hasPlaybackState)
            {
                CheckForPlaybackFlag();
            }
            if (shouldStartOver)
            {
                StartCycle(UnityEngine.Random.Range(0, int.MaxValue), 0f);
            }
            PlayFromCycleTime(fadeInTime);
        }

        private void StartCycle(int seed, float cycleTime)
        {
            this.seed = seed;
            this.cycleTime = cycleTime;
            hasPlaybackState = true;
            order = new List<int>();
            for (int i = 0; i < audioEventPaths.Count; ++i)
            {
                order.Add(i);
            }
            // A Fisher-Yates shuffle, so the same seed always gives the same order.
            System.Random random = new System.Random(seed);
            for (int i = order.Count - 1; i > 0; --i)
            {
                int j = random.Next(i + 1);
                int swapped = order[i];
                order[i] = order[j];
                order[j] = swapped;
            }
            orderIndex = 0;
            eventStartTime = 0f;
        }

        /// <summary>
        /// Starts the event that cycleTime falls in, at its place in that event.
        /// </summary>
        private void PlayFromCycleTime(float fadeInTime)
        {
            if (order.Count == 0)
            {
                return;
            }
            float positionInEvent = FindEventAtCycleTime();
            Initialize();
            base.Play(fadeInTime);
            if (audioEventInstance != null)
            {
                audioEventInstance.setTimelinePosition(Mathf.RoundToInt(positionInEvent * 1000f));
            }
            isCycling = true;
        }

        /// <summary>
        /// Sets orderIndex and eventStartTime to the event that cycleTime falls in, and gives the
        /// seconds into that event. A time past the whole cycle goes round again; an event of
        /// unknown length (0) takes all the time that is left.
        /// </summary>
        private float FindEventAtCycleTime()
        {
            float total = 0f;
            bool areAllLengthsKnown = true;
            for (int i = 0; i < order.Count; ++i)
            {
                float duration = GetEventDuration(audioEventPaths[order[i]]);
                areAllLengthsKnown &= duration > 0f;
                total += duration;
            }
            if (areAllLengthsKnown && cycleTime >= total)
            {
                cycleTime %= total;
            }

            float remaining = cycleTime;
            for (int i = 0; i < order.Count; ++i)
            {
                float duration = GetEventDuration(audioEventPaths[order[i]]);
                if (duration <= 0f || remaining < duration || i == order.Count - 1)
                {
                    orderIndex = i;
                    eventStartTime = cycleTime - remaining;
                    return remaining;
                }
                remaining -= duration;
            }
            return 0f;
        }

        private void NoteCycleTime()
        {
            if (IsPlaying)
            {
                int position;
                audioEventInstance.getTimelinePosition(out position);
                cycleTime = eventStartTime + position / 1000f;
            }
        }

        private static shared.Save GetSave()
        {
            IGame game = Game.Instance;
            // A destroyed game object still referenced as the instance counts as no game.
            if (game == null || (game is UnityEngine.Object && (UnityEngine.Object)game == null))
            {
                return null;
            }
            shared.Save save = game.Save;
            return save != null && save.saveData != null ? save : null;
        }
    }
}
