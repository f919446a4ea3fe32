using UnityEngine;

namespace Tests.Board
{
    /// <summary>
    /// Plays what the monster card's animator controller holds, which the engine stand-in has no
    /// clips for: the condense state runs at the speed of the "condenseSpeed" parameter (one
    /// second from end to end), and the leave state, entered when "isLeaving" is set, raises its
    /// OnLeaveAnimationEnd event after a second.
    /// </summary>
    public class CardClips : MonoBehaviour
    {
        private float leaving;
        private bool hasLeft;

        public void Update()
        {
            Animator animator = GetComponent<Animator>();
            animator.speed = animator.GetFloat("condenseSpeed");
            if (animator.GetBool("isLeaving") && !hasLeft)
            {
                leaving += Time.deltaTime;
                if (leaving >= 1f)
                {
                    hasLeft = true;
                    SendMessage("OnLeaveAnimationEnd");
                }
            }
        }
    }
}
