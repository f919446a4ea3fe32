/*
 * Base for a board space that turns a player's input into commands on the board's per-player
 * stack. A asks the subclass for a command, B requests an undo, and a direction picks a neighbor
 * and issues an exit command toward it. Enter and Exit track which space the player is over and
 * toggle input. Exit decrements occupancy, while the commands that move a player here increment
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using core;
using static core.Callbacks;
using player;
using board;

namespace board {
public abstract class SpaceBase : MonoBehaviour {
	[Serializable]
	public class NeighborSpace {
		public float angleToNeighbor;
		public SpaceBase neighbor;
		/// <summary>
		/// Half-width in degrees of the cone around angleToNeighbor that a directional input must
		/// fall inside to select this neighbor.
		/// </summary>
		public float angleTolerance;
	}

	[SerializeField]
	protected Board board;
	[SerializeField]
	protected int spaceIndex;
	[SerializeField]
	protected List<NeighborSpace> neighborSpaces;
	
	public int SpaceIndex {
		get { return this.spaceIndex; }
		set { this.spaceIndex = value; }
	}
	
	public List<NeighborSpace> NeighborSpaces {
		get { return neighborSpaces; }
	}
	
	public int NumOccupants { get; set; }
	
	public Vector3 GetPositionFor(int playerIndex) {
		// An empty space uses its center; otherwise players spread to corners by index: 0 at
		// (-0.5, 0, 0.5), 1 at (0.5, 0, 0.5), 2 at (-0.5, 0, -0.5), 3 at (0.5, 0, -0.5).
		Vector3 playerOffset = this.NumOccupants == 0 ? Vector3.zero
			: new Vector3(playerIndex % 2 == 0 ? -0.5f : 0.5f, 0, playerIndex / 2 == 0 ? 0.5f : -0.5f);
		return this.transform.position + playerOffset;
	}
	
	public void Initialize(Board board, int spaceIndex, params NeighborSpace[] neighbors) {
		this.board = board;
		this.spaceIndex = spaceIndex;
		this.neighborSpaces = new List<NeighborSpace>(neighbors);
	}
	
	private SpaceCommandBase GetExitCommand(SpaceBase targetSpace, BoardPlayer boardPlayer) {
		return new SpaceExitCommand(boardPlayer, this, targetSpace);
	}
	
	public virtual void Enter(BoardPlayer boardPlayer) {
		boardPlayer.CurrentlyOverSpace = this;
		boardPlayer.EnableInput();
		boardPlayer.SetMoveState(false, true, Vector3.zero, 0f);
	}
	
	public virtual void Exit(BoardPlayer boardPlayer) {
		boardPlayer.CurrentlyOverSpace = null;
		this.NumOccupants--;
		boardPlayer.DisableInput();
	}

	protected abstract SpaceCommandBase GetACommand(BoardPlayer boardPlayer);

	public void OnAInput(BoardPlayer boardPlayer) {
		this.board.ExecuteCommandToStack(boardPlayer.PlayerProfile.PlayerIndex, this.GetACommand(boardPlayer));
	}
	
	public void OnBInput(BoardPlayer boardPlayer) {
		this.board.RequestUndo(boardPlayer.PlayerProfile.PlayerIndex);
	}
	
	public void OnDirectionalInput(BoardPlayer boardPlayer, params float[] input) {
		// The first input value becomes y and the second becomes x.
		this.HandleDirectionalInput(boardPlayer, new Vector2(input[1], input[0]));
	}
	
	private void HandleDirectionalInput(BoardPlayer boardPlayer, Vector2 input) {
		for (int i = 0; i < this.neighborSpaces.Count; i++) {
			// Angle 0 points along +x and 90 along +y. For a neighbor at 90 with tolerance 45,
			// input (0, 1) is 0 degrees off and selects it, while (1, 0) is 90 off and does not.
			Vector2 neighborDirection = new Vector2(Mathf.Cos(this.neighborSpaces[i].angleToNeighbor * Mathf.Deg2Rad), Mathf.Sin(this.neighborSpaces[i].angleToNeighbor * Mathf.Deg2Rad));
			float angleBetweenInputAndNeighbor = Vector2.Angle(input, neighborDirection);
			if (angleBetweenInputAndNeighbor < this.neighborSpaces[i].angleTolerance) {
				this.board.ExecuteCommandToStack(boardPlayer.PlayerProfile.PlayerIndex, this.GetExitCommand(this.neighborSpaces[i].neighbor, boardPlayer));
				// Only the first neighbor in list order whose cone contains the input is used.
				break;
			}
		}
	}
}
}
