/*
 * One race track. It supplies the camera intro point, start positions and one AI path head per
 * difficulty, counts laps from each player's checkpoint tracker, and invokes the controller's
 * callback once a player completes three laps. Initialize must run before any lap is counted.
 */
namespace minigame.BobsledRunGame
{
	using core;
	using input;
	using System.Collections.Generic;
	using audio;
	using UnityEngine;
	using common;

	public class BobsledRunGameAltTrack : MonoBehaviour
	{
		private List<BobsledRunGameAltPlayer> players = null;

		[SerializeField]
		private FinishLine finishLine                 = null;

		[SerializeField]
		private Transform checkpointsContainer        = null;

		// Used to track lap counts.
		private List<int> playerLapIndex = new List<int>();

		[SerializeField]
		private Transform cameraIntroPos              = null;

		public Transform CameraIntroPos
		{
			get { return this.cameraIntroPos; }
		}

		[SerializeField]
		public Transform[] startPositions             = null;

		[SerializeField, Tooltip("Easy-Med-Hard")]
		private BobsledRunAINode[] initialAINodes     = null;

		public BobsledRunAINode InitialAINode(player.PlayerProfile.PlayerType aiDifficulty)
		{
			// AI_Easy maps to 0, AI_Medium to 1, and every other player type to 2.
			return this.initialAINodes[
				(aiDifficulty == player.PlayerProfile.PlayerType.AI_Easy) ? 0 :
				(aiDifficulty == player.PlayerProfile.PlayerType.AI_Medium) ? 1 :
				2
			];
		}

		private Callbacks.VInt onPlayerFinish;
		private const int numLaps_c = 3;

		public void Initialize(List<BobsledRunGameAltPlayer> players, Callbacks.VInt onPlayerFinish)
		{
			this.players       = players;
			this.onPlayerFinish = onPlayerFinish;

			for (int i = 0; i < players.Count; i++)
			{
				this.playerLapIndex.Add(0);

				TrackHighestCollidedCheckpoint tracker = this.players[i].GetComponent<TrackHighestCollidedCheckpoint>();
				tracker.Reset(-1);
			}

			this.finishLine.Initialize(this.OnPlayerCrossFinishLine, false);

			for (int i = 0; i < this.initialAINodes.Length; i++)
			{
				BobsledRunGameAltTrack.LinkNodes(this.initialAINodes[i]);
			}
		}

		private void OnPlayerCrossFinishLine(int playerIndex)
		{
			TrackHighestCollidedCheckpoint tracker = this.players[playerIndex].GetComponent<TrackHighestCollidedCheckpoint>();
			// A lap counts only after the last checkpoint, index childCount - 1, has been hit. The
			// tracker then resets to -1 so the next lap must pass all checkpoints again.
			if (tracker.HighestCollidedCheckpointIndex >= this.checkpointsContainer.childCount - 1)
			{
				if (++this.playerLapIndex[playerIndex] >= numLaps_c)
				{
					this.onPlayerFinish.Invoke(playerIndex);
				}

				tracker.Reset(-1);
			}
		}

		/// <summary>
		/// Follows the easy-path links around the circular path and sets each node's previous link.
		/// The loop exits before relinking fakeFirst, so fakeFirst keeps initial as its previous
		/// node, and the path must lead back to fakeFirst or the walk never ends.
		/// </summary>
		private static void LinkNodes(BobsledRunAINode initial)
		{
			BobsledRunAINode fakeFirst = initial.GetNextNode(player.PlayerProfile.PlayerType.AI_Easy), curr = initial, next = fakeFirst;
			do
			{
				next.SetPrevNode(curr);
				curr = next;
				next = next.GetNextNode(player.PlayerProfile.PlayerType.AI_Easy);
			}
			while (!next.Equals(fakeFirst));
		}
	}
}
