using core;
using System.Collections;
using UnityEngine;
using shared;
using ui;

namespace board.monster
{
    /// <summary>
    /// Basically a holder for actively displayed monsters. Its pivot is passed onto the monster within, and it can animate 
    /// a monster moving into it.
    /// </summary>
    public class MonsterDisplayContainer : MonoBehaviour
    {
        [SerializeField, Tooltip("The pivot used on this container's transform is passed onto the monster within, so it scales in the correct direction.")]
        private RectTransform myRectTransform;
        private MonsterDisplay displayedMonster;
        public bool HasMonster { get { return displayedMonster != null; } }

        public void LoadMonster(MonsterDisplay monster)
        {
            displayedMonster = monster;
            SetPivot(monster);
        }

        public IEnumerator AnimateMonster(MonsterDisplay monster, Callbacks.Void onComplete)
        {
            // Only one monster per container; check HasMonster first.
            if(HasMonster)
            {
                throw new System.ArgumentException("MonsterDisplayContainer already as a monster!");
            }
            displayedMonster = monster;
            monster.AnimateCondenseState(true);
            SetPivot(monster);
            transform.SetAsLastSibling();
            yield return StartCoroutine(Coroutines.LerpUIPosition(monster.GetComponent<RectTransform>(), Vector2.zero, false, true, 1.2f, CoroutineLerps.SmoothStep, onComplete));
        }

        private void SetPivot(MonsterDisplay monster)
        {
            //need to set pivot on this for displayed content out of box
            monster.transform.GetChild(0).GetComponent<RectTransform>().pivot = myRectTransform.pivot;
            //need to set pivot on this to 0.5/0.5 for box
            var rect = monster.GetComponent<RectTransform>();
            // Mirrors the container pivot about the centre and halves its offset, e.g. a container
            // pivot of (1, 0) gives the card a pivot of (0.25, 0.75).
            rect.pivot = myRectTransform.pivot.AddTo(-.5f, -.5f) * -.5f;
            rect.pivot = rect.pivot.AddTo(.5f, .5f);
            rect.anchorMin = new Vector2(.5f, .5f);
            rect.anchorMax = new Vector2(.5f, .5f);
        }
    }
}
