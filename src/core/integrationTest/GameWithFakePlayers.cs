/*
 * A Game subclass that makes itself the shared instance on Awake and restores the previous
 * instance on OnDestroy. It reports its current players as the profiles of the serialized fake
 * inputs.
 */
using System.Collections.Generic;
using player;
using minigame;
using minigame.integrationTest;
using UnityEngine;

namespace core.integrationTest
{
	public class GameWithFakePlayers : Game
	{
		[SerializeField]
		[Tooltip ("Should be four.")]
		private PlayerInputFake[] playerInputFakes;
			
		private IGame oldInstance;
		
		public void Awake ()
		{
			// The prior instance is saved before it is replaced so OnDestroy can put it back.
			oldInstance = instance;
			instance = this;
		}
		
		public void OnDestroy ()
		{
			instance = oldInstance;
		}
		
		public override IList <PlayerProfile> CurrentPlayers
		{
			get
			{
				// The list is rebuilt in array order on every get, replacing the stored
				// currentPlayers.
				currentPlayers = new List<PlayerProfile> ();
				
				for (int i = 0; i < playerInputFakes.Length; i++)
				{
					currentPlayers.Add (playerInputFakes [i].playerProfile);
				}
				
				return currentPlayers;
			}
		}
	}
}
