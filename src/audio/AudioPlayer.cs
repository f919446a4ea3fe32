using FMOD.Studio;
using UnityEngine;

namespace audio
{
    /// <summary>
    /// Plays one FMOD event. Its volume is its own volume, times the fade in progress, times the
    /// current audio master's volume for its category; that last is read again on Initialize, Play
    /// and ForceVolumeRefresh only. Fades run on unscaled time. The event instance is made on first
    /// need (Initialize, or any call that needs it) and is let go when this is destroyed, which
    /// ends the sound.
    /// </summary>
    public class AudioPlayer : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Path of the FMOD event, such as \"event:/Voice/Ashe\".")]
        private string audioEventPath;
        [SerializeField]
        [Tooltip("Picks which of the player's volume settings applies to this sound.")]
        private CurrentAudioMaster.Category category;
        [SerializeField, Range(0f, 1f)]
        [Tooltip("This sound's own volume, before the player's settings.")]
        private float volume = 1f;

        private static FMOD.Studio.System studioSystem;

        private bool isInitialized;
        private string initializedEventPath;
        private int lengthMilliseconds;
        private float masterVolume = 1f;
        private float fadeVolume = 1f;
        private float fadeStartVolume;
        private float fadeTargetVolume;
        private float fadeDuration;
        private float fadeElapsed;
        private bool isFading;
        private bool shouldStopAtFadeEnd;
        private bool hasSourcePosition;
        private Vector3 sourcePosition;

        /// <summary>
        /// The FMOD event played; null until Initialize, and when the path names no event.
        /// </summary>
        public EventInstance audioEventInstance { get; private set; }

        /// <summary>
        /// Setting a different path takes effect at the next Initialize (or Play): the old
        /// event's instance is stopped and let go then.
        /// </summary>
        public string AudioEventPath
        {
            get { return audioEventPath; }
            set { audioEventPath = value; }
        }

        /// <summary>
        /// The event's length in seconds (0 when it has none, or there is no such event); null
        /// until Initialize.
        /// </summary>
        public float? AudioDuration { get; private set; }

        /// <summary>
        /// True while the event plays, also while it fades out or is held paused.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                if (audioEventInstance == null)
                {
                    return false;
                }
                PLAYBACK_STATE state;
                audioEventInstance.getPlaybackState(out state);
                return state == PLAYBACK_STATE.PLAYING;
            }
        }

        /// <summary>
        /// The event's length in milliseconds, for subclasses (0 when unknown).
        /// </summary>
        protected int LengthMilliseconds
        {
            get { return lengthMilliseconds; }
        }

        /// <summary>
        /// While true, the event is paused where it is. Applied on Play and every LateUpdate.
        /// </summary>
        protected virtual bool IsHeld
        {
            get { return false; }
        }

        private static FMOD.Studio.System StudioSystem
        {
            get
            {
                if (studioSystem == null)
                {
                    FMOD.Studio.System.create(out studioSystem);
                }
                return studioSystem;
            }
        }

        /// <summary>
        /// Makes the event instance for the current path and reads the volume settings. Calling it
        /// again with the same path does nothing.
        /// </summary>
        public virtual void Initialize()
        {
            if (isInitialized && initializedEventPath == audioEventPath)
            {
                return;
            }
            ReleaseInstance();
            isInitialized = true;
            initializedEventPath = audioEventPath;

            EventDescription description;
            if (StudioSystem.getEvent(audioEventPath, out description) != FMOD.RESULT.OK)
            {
                lengthMilliseconds = 0;
                AudioDuration = 0f;
                core.Logger.Warning("No audio event \"" + audioEventPath + "\" for " + name + "; it will stay silent.");
                return;
            }
            description.getLength(out lengthMilliseconds);
            AudioDuration = lengthMilliseconds / 1000f;

            EventInstance instance;
            description.createInstance(out instance);
            audioEventInstance = instance;
            masterVolume = ReadMasterVolume();
            ApplyVolume();
            ApplyPosition();
        }

        /// <summary>
        /// Starts the event from its beginning, also when it is already playing or fading out.
        /// With a fade-in time, the volume rises from silence over that many seconds.
        /// </summary>
        public virtual void Play(float fadeInTime = 0f)
        {
            Initialize();
            if (audioEventInstance == null)
            {
                return;
            }
            masterVolume = ReadMasterVolume();
            if (fadeInTime > 0f)
            {
                fadeVolume = 0f;
                StartFade(1f, fadeInTime, false);
            }
            else
            {
                isFading = false;
                shouldStopAtFadeEnd = false;
                fadeVolume = 1f;
            }
            ApplyVolume();
            ApplyPosition();
            audioEventInstance.start();
            ApplyHold();
        }

        /// <summary>
        /// Plays unless the event is playing already; one that is fading out to stop counts as not
        /// playing, and starts over.
        /// </summary>
        public void PlayIfNotAlready(float fadeInTime = 0f)
        {
            if (IsPlaying && !(isFading && shouldStopAtFadeEnd))
            {
                return;
            }
            Play(fadeInTime);
        }

        /// <summary>
        /// With immediate, the sound ends at once and the fade time is not used. Otherwise it fades
        /// to silence over fadeOutTime seconds and then ends; with no fade time it ends at once.
        /// </summary>
        public virtual void Stop(bool immediate = false, float fadeOutTime = 0f)
        {
            if (audioEventInstance == null)
            {
                return;
            }
            if (immediate || fadeOutTime <= 0f || !IsPlaying)
            {
                isFading = false;
                shouldStopAtFadeEnd = false;
                audioEventInstance.stop(immediate ? STOP_MODE.IMMEDIATE : STOP_MODE.ALLOWFADEOUT);
                return;
            }
            StartFade(0f, fadeOutTime, true);
        }

        /// <summary>
        /// Sets an FMOD parameter of the event, e.g. "Voice Index" to pick a line.
        /// </summary>
        public void SetParameter(string parameterName, float value)
        {
            Initialize();
            if (audioEventInstance != null)
            {
                audioEventInstance.setParameterValue(parameterName, value);
            }
        }

        /// <summary>
        /// Moves the event to this fraction of its length (clamped to 0..1), e.g. 0.5 of a 2
        /// second event is 1 second in. An event of unknown length goes to its start.
        /// </summary>
        public void SetPlaybackPosition(float normalizedPosition)
        {
            Initialize();
            if (audioEventInstance != null)
            {
                audioEventInstance.setTimelinePosition(Mathf.RoundToInt(Mathf.Clamp01(normalizedPosition) * lengthMilliseconds));
            }
        }

        /// <summary>
        /// The sound comes from this world position from now on, instead of following this
        /// object.
        /// </summary>
        public void SetSourcePosition(Vector3 position)
        {
            hasSourcePosition = true;
            sourcePosition = position;
            ApplyPosition();
        }

        /// <summary>
        /// Reads the volume settings again and applies them at once, e.g. while a setting is being
        /// changed.
        /// </summary>
        public void ForceVolumeRefresh()
        {
            masterVolume = ReadMasterVolume();
            ApplyVolume();
        }

        public virtual void LateUpdate()
        {
            if (audioEventInstance == null)
            {
                return;
            }
            bool isHeld = IsHeld;
            if (isFading)
            {
                if (!IsPlaying)
                {
                    isFading = false;
                    shouldStopAtFadeEnd = false;
                }
                else if (!isHeld)
                {
                    fadeElapsed += Time.unscaledDeltaTime;
                    float progress = fadeDuration > 0f ? Mathf.Clamp01(fadeElapsed / fadeDuration) : 1f;
                    fadeVolume = Mathf.Lerp(fadeStartVolume, fadeTargetVolume, progress);
                    if (progress >= 1f)
                    {
                        isFading = false;
                        if (shouldStopAtFadeEnd)
                        {
                            shouldStopAtFadeEnd = false;
                            audioEventInstance.stop(STOP_MODE.IMMEDIATE);
                        }
                    }
                }
            }
            ApplyVolume();
            ApplyPosition();
            ApplyHold();
        }

        protected virtual void OnDestroy()
        {
            ReleaseInstance();
        }

        /// <summary>
        /// The length in seconds of the event at this path, 0 when it has none or there is no
        /// such event.
        /// </summary>
        protected static float GetEventDuration(string eventPath)
        {
            EventDescription description;
            if (StudioSystem.getEvent(eventPath, out description) != FMOD.RESULT.OK)
            {
                return 0f;
            }
            int length;
            description.getLength(out length);
            return length / 1000f;
        }

        /// <summary>
        /// Pauses or unpauses the event at once as IsHeld says, without waiting for LateUpdate.
        /// </summary>
        protected void ApplyHold()
        {
            if (audioEventInstance != null)
            {
                audioEventInstance.setPaused(IsHeld);
            }
        }

        private void StartFade(float targetVolume, float duration, bool shouldStop)
        {
            fadeStartVolume = fadeVolume;
            fadeTargetVolume = targetVolume;
            fadeDuration = duration;
            fadeElapsed = 0f;
            isFading = true;
            shouldStopAtFadeEnd = shouldStop;
        }

        private float ReadMasterVolume()
        {
            return CurrentAudioMaster.Current.GetVolume(category);
        }

        private void ApplyVolume()
        {
            if (audioEventInstance != null)
            {
                audioEventInstance.setVolume(volume * fadeVolume * masterVolume);
            }
        }

        private void ApplyPosition()
        {
            if (audioEventInstance == null)
            {
                return;
            }
            FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
            attributes.position = ToFmod(hasSourcePosition ? sourcePosition : transform.position);
            attributes.forward = ToFmod(transform.forward);
            attributes.up = ToFmod(transform.up);
            audioEventInstance.set3DAttributes(attributes);
        }

        private static FMOD.VECTOR ToFmod(Vector3 vector)
        {
            FMOD.VECTOR result = new FMOD.VECTOR();
            result.x = vector.x;
            result.y = vector.y;
            result.z = vector.z;
            return result;
        }

        private void ReleaseInstance()
        {
            if (audioEventInstance != null)
            {
                audioEventInstance.stop(STOP_MODE.IMMEDIATE);
                audioEventInstance.release();
                audioEventInstance = null;
            }
            isFading = false;
            shouldStopAtFadeEnd = false;
        }
    }
}
