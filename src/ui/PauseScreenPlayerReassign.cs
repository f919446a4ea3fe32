/*
 * One row of the pause screen's player-type menu, letting the controlling player choose Human or
 * one of three AI levels for the player at playerIndex. Selecting the row enables a directional
 * selector that shows each type with edge arrows. Confirming sends the index and type to the
 * callback from Initialize, then reactivates the cursor that opened it. The receiver only stores
 * the request, so nothing changes here. OnDestroy disposes the selector.
 */
using core;
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
	public class PauseScreenPlayerReassign : MonoBehaviour
	{
		[Tooltip("The main selectable on the player type selector.")]
		[SerializeField]
		public SelectableCallback selectablePlayerType;

		[SerializeField]
		private int playerIndex;

		[SerializeField]
		private Text playerTypeOutput;

		[SerializeField]
		private Image arrowTypeLeft;

		[SerializeField]
		private Image arrowTypeRight;

		private player.PlayerProfile playerProfile;

		public delegate void SendReassignRequest(int playerIndex, player.PlayerProfile.PlayerType newPlayerType);
		private SendReassignRequest sendReassignRequest;

		private DirectionalArraySelector<player.PlayerProfile.PlayerType> playerTypeSelector = new DirectionalArraySelector<player.PlayerProfile.PlayerType>();

		// Which cursor will be reenabled if the coroutine concludes itself...
		private MenuCursor currentlyOverCursor;

		/// <summary>
		/// Each AI level maps to its own two-line label string; every other type, meaning Human,
		/// maps to "PlayerTitle".
		/// </summary>
		private static void SetPlayerTypeOutput(player.PlayerProfile.PlayerType index, Text myOutput)
		{
			myOutput.text = index == player.PlayerProfile.PlayerType.AI_Easy ? "AIAbbrv\nAI_Easy"
				: index == player.PlayerProfile.PlayerType.AI_Medium ? "AIAbbrv\nAI_Medium"
					: index == player.PlayerProfile.PlayerType.AI_Hard ? "AIAbbrv\nAI_Hard"
						: "PlayerTitle";
		}

		public void Initialize(player.PlayerProfile controllingPlayer, SendReassignRequest sendReassignRequest)
		{
			this.sendReassignRequest = sendReassignRequest;

			player.PlayerProfile targetPlayerProfile = Game.Instance.CurrentPlayers[playerIndex];

			selectablePlayerType.Initialize(OnBeginPlayerTypeSelection);
			var contentsList = new DirectionalArraySelector<player.PlayerProfile.PlayerType>.ContentsList<player.PlayerProfile.PlayerType>();
			{
				// Subtracting one turns the current type into a list position. This matches only
				// if Human's enum value is one more than its list index and the AI types follow in
				// list order, so a change to the enum order or to this list breaks the default.
				contentsList.DefaultIndex = (int) targetPlayerProfile.inputSourceType - 1;
				contentsList.Contents = new System.Collections.Generic.List<player.PlayerProfile.PlayerType>{ player.PlayerProfile.PlayerType.Human, player.PlayerProfile.PlayerType.AI_Easy, player.PlayerProfile.PlayerType.AI_Medium, player.PlayerProfile.PlayerType.AI_Hard };
			}
			playerTypeSelector.Initialize(Vector2.right, controllingPlayer.OnAButtonHit, controllingPlayer.SendVertAndHorizInput, contentsList, delegate(player.PlayerProfile.PlayerType index)
			{
				SetPlayerTypeOutput(index, playerTypeOutput);
				// The arrows rely on enum ordering: left is shown above Human and right below
				// AI_Hard, which hides them at the list ends.
				arrowTypeLeft.enabled = index > player.PlayerProfile.PlayerType.Human;
				arrowTypeRight.enabled = index < player.PlayerProfile.PlayerType.AI_Hard;
			}, OnSelectPlayerType, false);

			// Arrows stay hidden until a selection begins.
			arrowTypeLeft.enabled = false;
			arrowTypeRight.enabled = false;
		}

		public void OnDestroy()
		{
			playerTypeSelector.Dispose();
		}

		private void OnBeginPlayerTypeSelection(SelectableBase selected, MenuCursor cursor, string[] args)
		{
			// Stored so OnSelectPlayerType can reactivate this cursor.
			currentlyOverCursor = cursor;
			playerTypeSelector.EnableInput();
		}

		private void OnSelectPlayerType(player.PlayerProfile.PlayerType selection)
		{
			// Sent even when the type is unchanged; ReassignUpdatedPlayers later ignores types
			// that match the live one.
			sendReassignRequest(playerIndex, selection);

			playerTypeSelector.DisableInput();
			arrowTypeLeft.enabled = false;
			arrowTypeRight.enabled = false;

			currentlyOverCursor.gameObject.SetActive(true);
			currentlyOverCursor = null;
		}
	}
}
