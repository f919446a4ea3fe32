/*
 * Covers a scene change with a fade that survives the load. Initialize hides the overlay, marks
 * the object DontDestroyOnLoad and listens for the next scene load. StartFade hands
 * Coroutines.LerpCanvasAlpha a target of 1 and fadeDurationOut, with onFadeOutComplete as the
 * completion callback. When a scene loads, the overlay snaps fully opaque and stops listening.
 * Unless the scene is named MainMenu, it then waits fadeDelayIn, fades toward 0 over
 * fadeDurationIn, calls onFadeInComplete if one was given and destroys itself.
 */
using core;
using shared;
using System;
using UnityEngine;

namespace ui
{
    public class FadeController : MonoBehaviour
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private float fadeDurationOut;
        [SerializeField] private float fadeDelayIn;
        [SerializeField] private float fadeDurationIn;

        private Callbacks.Void onFadeOutComplete;
        private Callbacks.Void onFadeInComplete;

        public void Initialize(Callbacks.Void onFadeOutComplete, Callbacks.Void onFadeInComplete = null)
        {
            this.onFadeOutComplete = onFadeOutComplete;
            this.onFadeInComplete = onFadeInComplete;
            canvasGroup.alpha = 0f;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += StartFadeIn;
            DontDestroyOnLoad(gameObject);
        }
        
        public void StartFade()
        {
            StartCoroutine(Coroutines.LerpCanvasAlpha(canvasGroup, 1, false, fadeDurationOut, onFadeOutComplete));
        }

        private void StartFadeIn(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode alsoUnused)
        {
            canvasGroup.alpha = 1;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= StartFadeIn; // remove this listener
            if(!scene.name.Equals("MainMenu"))
            {
                this.StartCoroutineSequence(
                        Coroutines.DoIn(fadeDelayIn, () => { }),
                        Coroutines.LerpCanvasAlpha(canvasGroup, 0, false, fadeDurationIn, () =>
                        {
                            if (onFadeInComplete != null)
                            {
                                onFadeInComplete();
                            }
                            Destroy(gameObject);
                        }));
            }
            else
            {
                // In MainMenu the overlay is cleared at once and the object is kept, not
                // destroyed.
                canvasGroup.alpha = 0f;
            }
        }
    }
}
