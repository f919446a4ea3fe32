using System;
using System.Collections.Generic;
using input.ai;
using player;
using UnityEngine;

namespace minigame.QueasyBake
{
	/// <summary>
	/// The computer's iron for QueasyBake: it keeps picking a spot of its cake that is not yet
	/// baked to Great and irons its way there, slowing over raw cake (QueasyBakeGoToPosVarySpeed).
	/// Harder players look at more spots and take the rawest; once time is short every player
	/// takes the rawest of what it looks at and gives up on a spot sooner.
	/// </summary>
	public class QueasyBakeAI : IDisposable
	{
		const float targetTolerance_c = 0.3f;
		const float timeoutNormal_c = 4f, timeoutShort_c = 2f;

		PlayerProfile profile;
		QueasyBakeCake myCake;
		Transform ironTransform;
		bool isTimeShort, isDisposed;

		public QueasyBakeAI(PlayerProfile profile, QueasyBakePlayer player, QueasyBakeCake myCake)
		{
			this.profile = profile;
			this.myCake = myCake;
			ironTransform = player.GetComponentInChildren<QueasyBakeBurner>().transform;
		}

		public List<OrderedStateful.Heuristic> GetHeuristics()
		{
			return new List<OrderedStateful.Heuristic>
			{
				new OrderedStateful.Heuristic(() => !isDisposed && ironTransform != null, GoToNextSpot)
			};
		}

		/// <summary>
		/// Called when little time is left.
		/// </summary>
		public void SignalTimeIsShort()
		{
			isTimeShort = true;
		}

		public void Dispose()
		{
			isDisposed = true;
		}

		List<State> GoToNextSpot()
		{
			Vector3 target = ChooseSpot();
			var goTo = new QueasyBakeGoToPosVarySpeed(ironTransform, myCake, target, targetTolerance_c, null, isTimeShort ? timeoutShort_c : timeoutNormal_c);
			goTo.FilterAxes = new Vector3(1f, 0f, 1f);
			return new List<State> { goTo };
		}

		/// <summary>
		/// Looks at a few spots on the cake, by difficulty, and returns the least baked one; a spot
		/// already Great or past it is only taken when nothing else was found.
		/// </summary>
		Vector3 ChooseSpot()
		{
			int numSamples = profile.inputSourceType == PlayerProfile.PlayerType.AI_Hard ? 6 : profile.inputSourceType == PlayerProfile.PlayerType.AI_Medium ? 3 : 1;
			if (isTimeShort)
			{
				numSamples = Math.Max(numSamples, 4);
			}
			Bounds cakeBounds = myCake.CakeObject.GetComponent<Renderer>().bounds;

			Vector3 best = ironTransform.position;
			QueasyBakeCake.ScoreBand bestBand = QueasyBakeCake.ScoreBand.Burnt;
			int found = 0;
			for (int attempt = 0; attempt < 40 && found < numSamples; attempt++)
			{
				Vector3 spot = new Vector3(
					core.Random.Range(cakeBounds.min.x, cakeBounds.max.x),
					ironTransform.position.y,
					core.Random.Range(cakeBounds.min.z, cakeBounds.max.z));
				if (!QueasyBakeCake.IsCakePositionValid(myCake, spot))
				{
					continue;
				}
				found++;
				QueasyBakeCake.ScoreBand band = myCake.ApproximateScoreInArea(spot, 0.5f);
				if (found == 1 || band < bestBand)
				{
					best = spot;
					bestBand = band;
				}
			}
			return best;
		}
	}
}
