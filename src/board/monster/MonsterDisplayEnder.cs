using ui;
using UnityEngine;

namespace board.monster
{
    /// <summary>
    /// This belongs on a prefab that manages a monster leaving the field once they've completed goals, adding the monster's
    /// remaining happiness to the player's score.
    /// </summary>
    public class MonsterDisplayEnder : MonoBehaviour
    {
        private MonsterInstanceData myMonster;

        public void Initialize(MonsterInstanceData myMonster)
        {
            this.myMonster = myMonster;
        }

        //this is called at the end of an animation
        public void OnLeaveAnimationEnd()
        {
            var uiRegion = GetComponentInParent<PlayerUIRegion>();
            uiRegion.AddToHappinessScore(myMonster.CurrentHappiness);
        }
    }
}
