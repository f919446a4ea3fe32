using input.ai;
using player;
using static core.Callbacks;

namespace minigame.BalloonBrouhaha
{
    /// <summary>
    /// Works both pumps: holds a pump's button until the pump is fully down, lets go until it is
    /// back up, and presses again. Easier difficulties react later at each turn.
    /// </summary>
    public class BalloonBrouhahaAI : State
    {
        private const float fullyDown_c = 0.99f;
        private const float fullyUp_c = 0.01f;

        private Float getPumpA;
        private Float getPumpB;
        private float reactionMin;
        private float reactionMax;

        private float waitA = -1;
        private float waitB = -1;

        public BalloonBrouhahaAI(Float getPumpA, Float getPumpB, PlayerProfile.PlayerType aiDifficulty)
        {
            this.getPumpA = getPumpA;
            this.getPumpB = getPumpB;
            // Hard turns a pump around within 0.05 seconds, easy takes 0.1 to 0.3.
            this.reactionMin = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0f : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? .05f : .1f;
            this.reactionMax = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? .05f : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? .15f : .3f;
        }

        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            base.OnUpdate(dt, out nextStates);
            isAButtonHit = UpdatePump(isAButtonHit, getPumpA(), ref waitA, dt);
            isBButtonHit = UpdatePump(isBButtonHit, getPumpB(), ref waitB, dt);
            return false;
        }

        /// <summary>
        /// Returns whether the pump's button is held after this update. A turn (full down while
        /// held, full up while released) starts a reaction wait; the button flips when it ends.
        /// </summary>
        private bool UpdatePump(bool isHeld, float pumpValue, ref float wait, float dt)
        {
            bool isAtTurn = isHeld ? pumpValue >= fullyDown_c : pumpValue <= fullyUp_c;
            if (!isAtTurn)
            {
                wait = -1;
                return isHeld;
            }
            if (wait < 0)
            {
                wait = core.Random.Range(reactionMin, reactionMax);
            }
            wait -= dt;
            if (wait < 0)
            {
                return !isHeld;
            }
            return isHeld;
        }
    }
}
