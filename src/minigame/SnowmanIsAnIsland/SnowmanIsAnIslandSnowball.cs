/*
 * A snowball that grows with the distance it moves. While active, each frame adds the distance to
 * its mass, scales the object so its volume follows that mass, and makes the player's rigidbody
 * heavier, up to 25. It stays joined to the player's rigidbody until Detach, which stops growth,
 * removes the joint, its own Rigidbody and the roller, reports the release and fades the rolling
 * sound out. Scoring and release go back to the player through callbacks passed to Initialize, and
 * Crush destroys a snowball but leaves a resized particle burst in the world.
 */
using minigame.common;
using player;
using shared;
using shared.initialize;
using UnityEngine;
using time;

namespace minigame.SnowmanIsAnIsland
{
    public class SnowmanIsAnIslandSnowball : MonoBehaviour
    {
        public PlayerProfile ControllingPlayer { get; private set; }

        public float CurrentMass { get; private set; }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so this stays true for the rest of the
        /// frame in which Detach runs.
        /// </summary>
        public bool IsHeld { get { return jointToPlayer != null; } }

        public Transform Visual { get { return visualObject; } }

        public Transform GroundCenter { get { return groundCenter; } }

        public void Score(int score)
        {
            onScore.Invoke(score);
        }

        /// <summary>
        /// For example, a mass of 10 gives 0.4, and any mass of 25 or more gives 1.
        /// </summary>
        public float CurrentMassNormalized { get { return Mathf.Clamp01(CurrentMass / maxMass_c); } }

        public const float massIncreasePerDistance_c = 1f;
        public const float maxMass_c = 25f;

        public const float radiusMultiplierForMass_c = 0.75f;

        private Vector3 previousPosition;
        private Rigidbody controller;

        [SerializeField, Tooltip("This joint will connect to the player object on Initialize.")]
        private Joint jointToPlayer;

        [SerializeField, Tooltip("Particle effect that should play when this snowball is crushed.")]
        private ParticleSystem crushParticles;

        [SerializeField, Tooltip("\"Particles\" that oscillate around the snowball as though it is pushing snow aside. Disabled once off the ground.")]
        private GameObject rollParticles;

        [SerializeField, Tooltip("Plays back a rolling sound effect that gets deeper as the showball is larger.")]
        private audio.AudioPlayer rollingSFXPlayer; 
        
        [SerializeField, Tooltip("Plays back a rolling sound effect that gets deeper as the showball is larger.")]
        private audio.AudioPlayer crushSFXPlayer;

        [SerializeField, Tooltip("Plays back a rolling sound effect that gets deeper as the showball is larger.")]
        private audio.AudioPlayer placeSFXPlayer;

        private float rollingVolume = 0f;
        /// <summary>
        /// Seconds spent below 0.001 movement per frame; it stays at exactly 0 on any frame with
        /// movement, which is what the volume ramp checks.
        /// </summary>
        private float timeSinceStoppedRolling;

        [SerializeField]
        private Transform visualObject;
        [SerializeField]
        private Transform groundCenter;

        private core.Callbacks.VInt onScore;
        private core.Callbacks.Void onSnowballReleased;

        private core.Callbacks.Float getMoveSpeedNormalized;

        /// <summary>
        /// Cleared by Detach; after that, Update neither grows the snowball nor touches the
        /// player's rigidbody.
        /// </summary>
        private bool isActive = true;


        public void Initialize(player.PlayerProfile controllingPlayer, Rigidbody controller, core.Callbacks.Float getMoveSpeedNormalized, core.Callbacks.VInt onScore, core.Callbacks.Void onSnowballReleased)
        {
            // Starts from the current position so the first frame adds almost no mass. The rolling
            // sound starts silent and fades in once movement begins.
            previousPosition = transform.position;
            this.CurrentMass = 1f;
            this.ControllingPlayer = controllingPlayer;
            this.controller = controller;
            this.onScore = onScore;
            this.onSnowballReleased = onSnowballReleased;
            this.jointToPlayer.connectedBody = controller;
            this.getMoveSpeedNormalized = getMoveSpeedNormalized;

            this.rollingSFXPlayer.Play();
            this.rollingSFXPlayer.SetParameter("Volume", 0f);
        }

        public void Update()
        {
            if (!isActive)
            {
                return;
            }

            float delta = (transform.position - previousPosition).magnitude;
            previousPosition = transform.position;
            
            CurrentMass += delta * massIncreasePerDistance_c;
            // (6/π·m)^(1/3) is the diameter of a sphere with volume m, scaled by 0.75. Mass 1
            // gives about 0.93, and mass 25 gives about 2.72. CurrentMass itself has no cap, so
            // the scale keeps growing past 25.
            transform.localScale = Vector3.one * Mathf.Pow(6f / Mathf.PI * CurrentMass, 1f / 3f) * radiusMultiplierForMass_c;

            // Only the player's rigidbody mass is capped; the snowball's CurrentMass keeps rising.
            controller.mass = Mathf.Min(maxMass_c, CurrentMass);

            if (Mathf.Abs(delta) < 0.001f)
            {
                timeSinceStoppedRolling += time.Time.deltaTime;
            }
            else
            {
                timeSinceStoppedRolling = 0f;
            }

            // Volume rises 3 per second while moving and falls 3 per second once stopped, never
            // above the player's normalized speed. For example, starting from 0 with 0.1 s of
            // movement gives 0.3, or 0.25 if the speed is 0.25.
            rollingVolume = Mathf.Clamp(rollingVolume + (time.Time.deltaTime * (timeSinceStoppedRolling == 0 ? 3 : -3)), 0f, getMoveSpeedNormalized());
            rollingSFXPlayer.SetParameter("Volume", rollingVolume);
            rollingSFXPlayer.SetParameter("Size", CurrentMassNormalized);
        }

        public void Detach(bool isOnGround)
        {
            // isActive is cleared first so Update stops at once, because the Destroy calls below
            // only take effect at the end of the frame.
            isActive = false;
            Destroy(jointToPlayer);
            Destroy(GetComponent<Rigidbody>());
            Destroy(GetComponentInChildren<RollByDistanceTraveled>());
            // Roll particles stay visible only if the snowball was released on the ground.
            rollParticles.SetActive(isOnGround);
            onSnowballReleased();

            // Fades the Volume parameter from its current level down to 0 instead of cutting the
            // sound off.
            StartCoroutine(Coroutines.LerpArbitrary<float>(f => rollingSFXPlayer.SetParameter("Volume", f), rollingVolume, 0f, true, 0.2f, CoroutineLerps.Linear));
        }

        public void SetRollParticleState(bool value)
        {
            rollParticles.SetActive(value);
        }

        public void OnPlace()
        {
            placeSFXPlayer.Play();
        }

        public void OnCrush(SnowmanIsAnIslandSnowball crusher)
        {
            Crush(this, crusher);
        }

        private static void Crush(SnowmanIsAnIslandSnowball target, SnowmanIsAnIslandSnowball crusher)
        {
            // move the crush particles out into the world and let them fly where they want to go.

            // Setup the shape module of the particle system such that it is similar to the snowball that is being crushed.
            ParticleSystem.ShapeModule shapeOfSnowball = target.crushParticles.shape;
            // Scales the emitter radius to the snowball's world size; a radius of 0.5 on a
            // snowball at scale 2 becomes 1.
            shapeOfSnowball.radius *= target.transform.lossyScale.x;

            // Also change the particle size to be similar to the object being crushed.
            ParticleSystem.MinMaxCurve sizeOfSnowball = target.crushParticles.main.startSize;
            // startSize is a struct copy, so the change takes effect only once it is assigned back
            // through the MainModule below. The added amount is the normalized mass, so mass 12.5
            // adds 0.5.
            sizeOfSnowball.constant += Mathf.Clamp01(target.CurrentMass / maxMass_c);
            ParticleSystem.MainModule mainOfSnowball = target.crushParticles.main;
            mainOfSnowball.startSize = sizeOfSnowball;

            target.crushParticles.Play();
            // The particles are moved to the scene root so they survive the snowball being
            // destroyed.
            target.crushParticles.transform.SetParent(null, worldPositionStays: true);
            DestroyAfterTime.AddTo(target.crushParticles.gameObject, 1.5f);

            Destroy(target.gameObject);

            // The sound plays from the crusher because the target's audio players go away with its
            // GameObject.
            crusher.crushSFXPlayer.Play();
        }
    }
}
