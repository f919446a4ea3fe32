using UnityEngine;
using input.ai;

namespace minigame.QueasyBake
{
	public class QueasyBakeGoToPosVarySpeed : GoToPosAndDoThing
	{
		Transform playerTransform;
		QueasyBakeCake myCake;

		public QueasyBakeGoToPosVarySpeed(Transform playerTransform, QueasyBakeCake myCake, Vector3? target, float tolerance, ThingToDo thingToDo, float timeout = -1f) : base(null, playerTransform, null, target, tolerance, thingToDo, 0.1f, Vector3.right, Vector3.forward, null, timeout)
		{
			this.playerTransform = playerTransform;
			this.myCake = myCake;
		}

		public override bool OnUpdate(float dt, out State[] nextStates)
		{
			// Samples a 0.5 radius around the iron rather than a single point.
			QueasyBakeCake.ScoreBand sb = myCake.ApproximateScoreInArea(playerTransform.position, 0.5f);
			// The input cap grows as the area under the iron gets closer to done, so the AI
			// lingers on raw cake and moves fast over finished cake. Raw caps input at 0.05; any
			// band past Great is uncapped at 1.
			MaxInputNormalizedMagnitude = sb == QueasyBakeCake.ScoreBand.Raw ? 0.05f : (sb == QueasyBakeCake.ScoreBand.Underbaked) ? 0.15f : (sb == QueasyBakeCake.ScoreBand.GoodUnder) ? 0.4f : sb == QueasyBakeCake.ScoreBand.Great ? 0.7f : 1f;
			return base.OnUpdate(dt, out nextStates);
		}
	}
}
