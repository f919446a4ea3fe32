/*
 * Drives a test scene's animators from three scripted lists. Awake initializes each listed face
 * animator and sets the shared time scale to two thirds. Each Update adds the scaled frame time to
 * lifetime and applies every trigger, float and bool entry whose time has passed. Each list is
 * read only from its front, so entries must be sorted by time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace player.integrationTest
{

    /// <summary>
    /// This isn't just testing initialization, but also testing things like animation time scale.
    /// </summary>
    public class PlayerAnimatorInitializer : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("These just need to be initialized, so they aren't part of the triggers.")]
        PlayerFaceAnimator[] faceAnimators;
        [SerializeField]
        [Tooltip("The triggers with these names will be set on the specified characters at the given times. No error checks.")]
        List<AnimatorParam_Trigger> triggers;
        [SerializeField]
        [Tooltip("The float parameters with these names will be set on the specified character animators at the given times. No error checks.")]
        List<AnimatorParam_Float> floats;
        [SerializeField]
        [Tooltip("The bool parameters with these names will be set on the specified character animators at the given times. No error checks.")]
        List<AnimatorParam_Bool> bools;

        float lifetime;


        public void Awake()
        {
            for (int i = 0; i < faceAnimators.Length; i++)
            {
                faceAnimators[i].Initialize();
            }

            // With a scale of 2/3, scaled time runs slower than real time, so an entry at time 2
            // fires after about 3 real seconds. Nothing in this class restores the scale.
            time.Time.timeScale = 2f / 3f;
        }

        // Update is called once per frame
        public void Update()
        {
            lifetime += time.Time.deltaTime;
            // The while loop lets several due entries fire in the same frame. The comparison is
            // strict, and an entry out of order blocks the ones behind it: if the front entry is
            // at 5 and the next at 1, the second waits until 5.
            while (triggers.Count > 0 && triggers[0].triggerTime < lifetime)
            {
                for (int i = 0; i < triggers[0].triggerTargets.Length; i++)
                {
                    triggers[0].triggerTargets[i].SetTrigger(triggers[0].triggerName);
                }
                triggers.RemoveAt(0);
            }

            while (floats.Count > 0 && floats[0].floatTime < lifetime)
            {
                for (int i = 0; i < floats[0].floatTargets.Length; i++)
                {
                    floats[0].floatTargets[i].SetFloat(floats[0].floatName, floats[0].floatValue);
                }
                floats.RemoveAt(0);
            }

            while (bools.Count > 0 && bools[0].boolTime < lifetime)
            {
                for (int i = 0; i < bools[0].boolTargets.Length; i++)
                {
                    bools[0].boolTargets[i].SetBool(bools[0].boolName, bools[0].boolValue);
                }
                bools.RemoveAt(0);
            }
        }
    }
}
