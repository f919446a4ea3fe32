/*
 * Shows one ingredient card and animates it away once it is picked. Initialize copies a data
 * instance into the name and effect text, loads the background texture and marks the card as a bun
 * when its effect method name is exactly "Bun". OnSelected marks the card as chosen, turns off its
 * collision and shrinks and moves the card before deactivating it.
 */
using shared;
using shared.move;
using player;
using ui;
using UnityEngine;
using core;
using UnityEngine.UI;
using static core.Callbacks;

namespace minigame.Lootenanny
{
    public class LootenannyAltCard : MonoBehaviour
    {
        [SerializeField]
        private TextPlus nameOutput;
        [SerializeField]
        private TextPlus effectOutput;
        [SerializeField]
        private RawImage background;
        [SerializeField]
        private GameObject collision;
        [SerializeField]
        private Canvas outputCanvas;
        private LootenannyAltData myData;
        private int holdingPlayerIndex = -1;
        public LootenannyAltData MyData
        {
            get
            {
                return myData;
            }
        }
        public bool IsBun { get; private set; }
        public bool HasBeenChosen { get; private set; }
        /// <summary>
        /// Sets only the data, so the text, background, IsBun and HasBeenChosen keep whatever
        /// values they already had.
        /// </summary>
        public void Initialize_test(LootenannyAltData dataInstance)
        {
            myData = dataInstance;
        }
        public void Initialize(LootenannyAltData dataInstance)
        {
            myData = dataInstance;
            nameOutput.text = dataInstance.FullName;
            effectOutput.text = dataInstance.ValueText;
            IsBun = dataInstance.EffectMethodName.Equals("Bun");
            HasBeenChosen = false;
            // The texture key is the data's background path with "_full" appended, so a path "X"
            // loads "X_full".
            background.texture = ResourceLoader.Get<Texture>(dataInstance.BackgroundResourcesPath + "_full");
        }
        public void OnSelected(Vector3 targetPosition)
        {
            // Collision is switched off before either animation starts, while the card is still
            // visible.
            collision.SetActive(false);
            HasBeenChosen = true;
            // The shrink waits 0.2 s and then runs for 0.3 s, so the canvas reaches zero scale at
            // 0.5 s, before the 0.6 s move below finishes and deactivates the whole object.
            this.StartCoroutineSequence(
                Coroutines.DoIn(0.2f),
                Coroutines.LerpScale(outputCanvas.transform, Vector3.zero, 0.3f, CoroutineLerps.Linear)
            );
            StartCoroutine(Coroutines.LerpPosition(outputCanvas.transform, targetPosition, true, 0.6f, false, CoroutineLerps.Quadratic, () =>
            {
                gameObject.SetActive(false);
            }));
        }
    }
}
