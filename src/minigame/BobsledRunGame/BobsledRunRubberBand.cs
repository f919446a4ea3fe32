using System;
using System.Collections.Generic;
using core;
using shared.move;
using UnityEngine;

namespace minigame.BobsledRunGame
{
	/// <summary>
	/// Keeps a race close: every frame, each rider's top speed is capped by how far it is ahead of
	/// the hindmost rider. Progress is measured downhill (the track descends), so a rider further
	/// down is further ahead. The hindmost rider runs at full speed; a rider leadDistanceForFullEffect_c
	/// or more ahead of it is held to 1 - maxSlowdown_c of its top speed.
	/// </summary>
	public class BobsledRunRubberBand : IDisposable
	{
		private const float maxSlowdown_c = 0.15f;
		private const float leadDistanceForFullEffect_c = 40f;

		private List<BobsledRunPlayer> players;
		private List<PropelForward> propulsions = new List<PropelForward>();
		private bool isDisposed;

		public BobsledRunRubberBand(List<BobsledRunPlayer> players)
		{
			this.players = players;
			for (int i = 0; i < players.Count; i++)
			{
				propulsions.Add(players[i].GetComponent<PropelForward>());
			}
			Game.Instance.Updater.RegisterForUpdate(OnUpdate);
		}

		public void Dispose()
		{
			if (isDisposed)
			{
				return;
			}
			isDisposed = true;
			if (Game.Instance != null)
			{
				Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
			}
		}

		private void OnUpdate(float dt)
		{
			float hindmostHeight = float.MinValue;
			for (int i = 0; i < players.Count; i++)
			{
				if (players[i] == null)
				{
					return;
				}
				hindmostHeight = Mathf.Max(hindmostHeight, players[i].transform.position.y);
			}
			for (int i = 0; i < players.Count; i++)
			{
				if (propulsions[i] == null)
				{
					continue;
				}
				float lead = hindmostHeight - players[i].transform.position.y;
				propulsions[i].SetMaxSpeed(1f - maxSlowdown_c * Mathf.Clamp01(lead / leadDistanceForFullEffect_c));
			}
		}
	}
}
