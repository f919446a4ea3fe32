/*
 * Drives a computer-controlled player in the grid version of the bake minigame by setting button
 * and stick values each frame rather than reading a device. While the minigame runs and the player
 * is neither jumping nor shooting, it waits out a randomized delay, then either presses A or
 * pushes one direction according to difficulty. Easy moves at random weighted by room on the grid,
 * Medium shoots at clear cake ahead, and Hard asks the controller how much cake in each direction
 * is not its own. numJustShots limits repeated shots.
 */
using UnityEngine;
using player;
using System.Collections.Generic;
using input;
using core;

namespace minigame.QueasyBake
{
	public class QueasyBakeAltAI : InputSourceWithStatesBase, IWantMinigameState
	{
		PlayerProfile.PlayerType aiType;
		QueasyBakeAltPlayer.State myPlayerState;
		/// <summary>
		/// actionDelay starts below zero, so the first idle frame arms a fresh delay instead of
		/// acting at once.
		/// </summary>
		float actionDelay = -1f, actionDelayMax;
		int myPlayerIndex, cakeGridDim;
		QueasyBakeAltController myController;
		bool isMinigameRunning;
		int numJustShots;

		public QueasyBakeAltAI(PlayerProfile.PlayerType aiType, QueasyBakeAltPlayer.State myPlayerState, int myPlayerIndex, int cakeGridDim, QueasyBakeAltController myController) : base(true)
		{
			this.aiType = aiType;
			this.myPlayerState = myPlayerState;
			this.myPlayerIndex = myPlayerIndex;
			this.cakeGridDim = cakeGridDim;
			this.myController = myController;

			UpdateAIType(aiType);
		}

		public void UpdateAIType(PlayerProfile.PlayerType aiType)
		{
			this.aiType = aiType;
			// Hard waits 0 seconds, Medium 0.5 and any other type 0.7, before the random 0 to 0.25
			// extra added in the update.
			actionDelayMax = aiType == PlayerProfile.PlayerType.AI_Hard ? 0f : (aiType == PlayerProfile.PlayerType.AI_Medium) ? 0.5f : 0.7f;
		}

		public void OnMinigameStart() { isMinigameRunning = true; }
		public void OnMinigameEnd() { isMinigameRunning = false; }

		protected override void OnUpdate(float dt)
		{
			if (dt == 0f || !isMinigameRunning)
				return;

			// A press is held for a single frame, with the previous frame's value kept in
			// isAButtonPrev.
			isAButtonPrev = isAButtonHit;
			isAButtonHit = false;

			horizontalInput = 0f;
			verticalInput = 0f;

			// The inputs were already cleared, so during a jump or shot the player gets neutral
			// input.
			if (myPlayerState.isJumping || myPlayerState.isShooting)
				return;

			// Add a delay before taking an action.
			if (actionDelay < 0f)
				actionDelay = actionDelayMax + core.Random.Range(0f, 0.25f);
			else
			{
				// Act only when the delay has finished.
				actionDelay -= dt;
				if (actionDelay <= 0f)
				{
					if (aiType == PlayerProfile.PlayerType.AI_Easy)
					{
						// Easy shoots about one frame in four, but a shot sets numJustShots, which
						// forces the next action to be a move.
						if (core.Random.Range(0, 4) == 0 && numJustShots == 0)
						{
							isAButtonHit = true;
							numJustShots++;
							return;
						}
						else
							numJustShots = 0;
						
						Vector3 currPos = (Vector3)myPlayerState.currSpace;
						int currRow = Mathf.RoundToInt(currPos.y), currCol = Mathf.RoundToInt(currPos.x);
						List<Util.FaceDir> options = new List<Util.FaceDir>();

						// Each direction is added once per free space toward that edge. On a
						// 5-wide grid at row 1, column 3, Up and Left get 3 entries and Down and
						// Right get 1, so longer runs are likelier.
						for (int j = 0; j < (cakeGridDim - 1 - currRow); j++)
							options.Add(Util.FaceDir.Up);

						for (int j = 0; j < currRow; j++)
							options.Add(Util.FaceDir.Down);

						for (int j = 0; j < currCol; j++)
							options.Add(Util.FaceDir.Left);

						for (int j = 0; j < (cakeGridDim - 1 - currCol); j++)
							options.Add(Util.FaceDir.Right);

						Util.FaceDir chosenMove = options[core.Random.Range(0, options.Count)];

						if (chosenMove == Util.FaceDir.Up) verticalInput = 1f;
						else if (chosenMove == Util.FaceDir.Down) verticalInput = -1f;
						else if (chosenMove == Util.FaceDir.Left) horizontalInput = -1f;
						else if (chosenMove == Util.FaceDir.Right) horizontalInput = 1f;
					}
					// Go to an end and shoot until that end is clear, then move on to the next.
					else if (aiType == PlayerProfile.PlayerType.AI_Medium)
					{
						// Shoots three times in four when the cake directly ahead is clear,
						// and never twice in a row.
						if (myController.IsImmediateCakeClear(myPlayerIndex, myPlayerState.faceDir, myPlayerState.currSpace) == QueasyBakeAltController.CakeClearReturn.Clear && numJustShots == 0 && core.Random.Range(0, 4) != 0)
						{
							isAButtonHit = true;
							numJustShots++;
							return;
						}
						else
							numJustShots = 0;
						
						Vector3 currPos = (Vector3)myPlayerState.currSpace;
						int currRow = Mathf.RoundToInt(currPos.y), currCol = Mathf.RoundToInt(currPos.x);
						List<Util.FaceDir> options = new List<Util.FaceDir>();

						// Medium leaves out the direction it already faces when picking a move.
						if (myPlayerState.faceDir != Util.FaceDir.Up)
						{
							for (int j = 0; j < (cakeGridDim - 1 - currRow); j++)
								options.Add(Util.FaceDir.Up);
						}

						if (myPlayerState.faceDir != Util.FaceDir.Down)
						{
							for (int j = 0; j < currRow; j++)
								options.Add(Util.FaceDir.Down);
						}

						if (myPlayerState.faceDir != Util.FaceDir.Left)
						{
							for (int j = 0; j < currCol; j++)
								options.Add(Util.FaceDir.Left);
						}

						if (myPlayerState.faceDir != Util.FaceDir.Right)
						{
							for (int j = 0; j < (cakeGridDim - 1 - currCol); j++)
								options.Add(Util.FaceDir.Right);
						}

						Util.FaceDir chosenMove = options[core.Random.Range(0, options.Count)];

						if (chosenMove == Util.FaceDir.Up) verticalInput = 1f;
						else if (chosenMove == Util.FaceDir.Down) verticalInput = -1f;
						else if (chosenMove == Util.FaceDir.Left) horizontalInput = -1f;
						else if (chosenMove == Util.FaceDir.Right) horizontalInput = 1f;
					}
					else if (aiType == PlayerProfile.PlayerType.AI_Hard)
					{
						int runThisFar;
						double ratio = myController.GetRatioOfNotMyCake(myPlayerIndex, myPlayerState.faceDir, myPlayerState.currSpace, out runThisFar);

						// Shoots when over 45% of the run ahead is not its cake and the run is
						// longer than one space. Because the check is numJustShots <= 1, up to two
						// shots can come in a row.
						if (ratio > 0.45 && runThisFar > 1 && numJustShots <= 1)
						{
							isAButtonHit = true;
							numJustShots++;
							return;
						}
						else
							numJustShots = 0;

						Util.FaceDir facingDir = Util.FaceDir.Right;
						double bestRatio = -1;

						runThisFar = -1;
						// Scores each direction 0 to 3 as ratio times run length. For example, 0.5
						// over 4 spaces gives 2.0, which beats 0.9 over 2 spaces at 1.8. The
						// strict comparison keeps the earlier direction on a tie.
						for (int j = 0; j < 4; j++)
						{
							double tmpRatio = myController.GetRatioOfNotMyCake(myPlayerIndex, (Util.FaceDir)j, myPlayerState.currSpace, out runThisFar);
							tmpRatio *= runThisFar;

							if (tmpRatio > bestRatio)
							{
								bestRatio = tmpRatio;
								facingDir = (Util.FaceDir)j;
							}
						}

						if (facingDir == Util.FaceDir.Up) verticalInput = 1f;
						else if (facingDir == Util.FaceDir.Down) verticalInput = -1f;
						else if (facingDir == Util.FaceDir.Left) horizontalInput = -1f;
						else if (facingDir == Util.FaceDir.Right) horizontalInput = 1f;
					}
				}
			}
		}
	}
}
