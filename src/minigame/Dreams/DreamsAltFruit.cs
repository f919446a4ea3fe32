/*
 * Runs one fruit in the block-or-let-through dream game. Initialize gives the whole and chopped
 * meshes the materials for the fruit's type, records whether the fruit belongs to the correct
 * sequence, and starts a steady spin. On contact, the player calls either Block or Bounce.
 * Blocking a fruit outside the sequence bursts it into flying pieces, and bouncing one launches it
 * back; both set hasHitPlayer, so later calls do nothing. Bouncing a sequence fruit dissipates it
 * harmlessly, while blocking one dissipates it and reports the mistake through the callback, as
 * bouncing a non-sequence fruit does.
 */
using System;
using UnityEngine;
using audio;
using shared;
using core;
using Random = core.Random;

namespace minigame.Dreams
{
    public class DreamsAltFruit : MonoBehaviour
    {
        [SerializeField] private Renderer mainFruitRenderer;
        [SerializeField] private Renderer[] fruitRenderersChopped;
        [SerializeField] private RotateWithOscillation rotator;
        [SerializeField] private Rigidbody myRigidbody;
        [SerializeField, Tooltip("This container's contents will be shown when the fruit is chopped. Should begin disabled.")]
        private GameObject chopped;
        /// <summary>
        /// Set only by the chop path of Block and the launch path of Bounce. Dissipating leaves it
        /// false.
        /// </summary>
        private bool hasHitPlayer;
        [SerializeField] private UnparentedAudioOnPlay sfxOnBounce;
        [SerializeField] private UnparentedAudioOnPlay sfxOnBlock;
        [SerializeField] private UnparentedAudioOnPlay sfxDissipateGood;
        [SerializeField] private UnparentedAudioOnPlay sfxDissipateBad;
        [SerializeField] private ParticleSystem dissipateParticlesGood;
        [SerializeField] private ParticleSystem dissipateParticlesBad;
        [SerializeField, Tooltip("Couldn't figure out how to get toon shading with alpha that could have color affected by ParticleSystem, so just color this instead.")]
        private Material dissipateParticleMatGood;
        [SerializeField, Tooltip("Couldn't figure out how to get toon shading with alpha that could have color affected by ParticleSystem, so just color this instead.")]
        private Material dissipateParticleMatBad;
        /// <summary>
        /// The outside material's color from Initialize, which Dissipate lightens to tint the
        /// particle material.
        /// </summary>
        private Color outsideColor;
        private bool isPartOfCorrectSequence;

        public void Initialize(DreamsFruit.FruitType type, float angularVel, bool isPartOfCorrectSequence, Material[] materials_outside, Material[] materials_inside)
        {
            // Both apple types are turned 180 degrees about their own up axis before being
            // dressed.
            if (type == DreamsFruit.FruitType.Apple_Brown || type == DreamsFruit.FruitType.Apple_Green)
                transform.rotation = Quaternion.AngleAxis(180, transform.up) * transform.rotation;

            // The edited array is assigned back because changing the array the getter returns does
            // not update the renderer. The type's integer value indexes both material arrays, so
            // each array needs an entry for every type.
            Material[] renderMat = mainFruitRenderer.materials;
            renderMat[0] = materials_outside[(int) type];
            mainFruitRenderer.materials = renderMat;
            for (int i = 0; i < fruitRenderersChopped.Length; i++)
            {
                // Chopped pieces use slot 0 for the skin and slot 1 for the flesh, so every
                // chopped renderer needs at least two material slots.
                Material[] renderMatC = fruitRenderersChopped[i].materials;
                renderMatC[0] = materials_outside[(int)type];
                renderMatC[1] = materials_inside[(int)type];
                fruitRenderersChopped[i].materials = renderMatC;
            }

            outsideColor = renderMat[0].color;

            this.isPartOfCorrectSequence = isPartOfCorrectSequence;
            // Min and max are both set to angularVel, so the rotator has no range to vary over.
            RotateWithOscillation.Axis axis = new RotateWithOscillation.Axis();
            axis.axisOfRotation = Vector3.forward;
            axis.minAngleDeltaPerSecond = angularVel;
            axis.maxAngleDeltaPerSecond = angularVel;
            rotator.Initialize(axis);

            chopped.SetActive(false);
        }

        public void Block(Callbacks.Void onIncorrectBlock)
        {
            if (hasHitPlayer)
                return;

            if (!isPartOfCorrectSequence)
            {
                chopped.SetActive(true);
                mainFruitRenderer.enabled = false;
                // The pieces are moved to the fruit's parent so they stay behind when the fruit is
                // pushed away below.
                chopped.transform.SetParent(transform.parent);
                Rigidbody[] choppedBodies = chopped.GetComponentsInChildren<Rigidbody>();
                foreach (Rigidbody choppedBody in choppedBodies)
                {
                    // Each piece flies upward at 4 to 8 units with up to 3 sideways, spins
                    // randomly, and after 0.4 s shrinks to zero over 0.2 s before being
                    // deactivated.
                    choppedBody.velocity = Random.RangeVector(new Vector3(-3f, 4f, -3f), new Vector3(3f, 8f, 3f));
                    choppedBody.angularVelocity = Random.RangeVector(new Vector3(-2f, -2f, -2f), new Vector3(2f, 2f, 2f));
                    this.StartCoroutineSequence(
                        Coroutines.DoIn(0.4f, delegate { /*dummy*/ }),
                        Coroutines.LerpScale(choppedBody.transform, Vector3.zero, 0.2f, CoroutineLerps.Linear, delegate { choppedBody.gameObject.SetActive(false); }));
                }
                // The whole fruit, whose mesh is already hidden, is pushed 10 units along Z.
                transform.position = transform.position.AddTo(0f, 0f, 10f);
                sfxOnBlock.Play();
                hasHitPlayer = true;
            }
            else
            {
                Dissipate(dissipateParticlesBad, dissipateParticleMatBad, 0.2f);
                sfxDissipateBad.Play();
                onIncorrectBlock();
            }
        }

        public void Bounce(Callbacks.Void onIncorrectBounce)
        {
            if (hasHitPlayer)
                return;

            if (isPartOfCorrectSequence)
            {
                Dissipate(dissipateParticlesGood, dissipateParticleMatGood, 0.4f);
                sfxDissipateGood.Play();
            }
            else
            {
                // Zero drag lets the launched fruit keep this velocity while it flies back.
                myRigidbody.velocity = new Vector3(Random.Range(-0.3f, 0.3f), 4, -5.5f);
                myRigidbody.drag = 0;
                hasHitPlayer = true;
                sfxOnBounce.Play();
                onIncorrectBounce();
            }
        }

        private void Dissipate(ParticleSystem particles, Material colorMat, float colorModifier)
        {
            // Only the first Renderer found on this object or its children is hidden. The
            // particles are detached so they keep playing where the fruit was.
            GetComponentInChildren<Renderer>().enabled = false;
            particles.transform.SetParent(transform.parent);
            particles.Play();
            // Example: an outside color of (0.5, 0.9, 0.2) with modifier 0.2 gives (0.7, 1.0, 0.4)
            // at alpha 0.65. The color is written to the shared material, so every renderer using
            // it changes.
            colorMat.color = new Color(Mathf.Clamp01(outsideColor.r + colorModifier), Mathf.Clamp01(outsideColor.g + colorModifier), Mathf.Clamp01(outsideColor.b + colorModifier), 0.65f);
        }
    }
}
