/*
 * Shows one player's input device and lets the controlling player pick another player index (0–3)
 * to swap devices with. The row displays the player's first joystick, or keyboard key names when
 * no joystick is present. Selecting the row enables a directional selector that previews each
 * candidate's device. Confirming reports this row's index and the chosen index to the callback
 * from Initialize, then gives control back to the cursor. OnDestroy disposes the selector.
 */
using core;
using player;
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
	public class PauseScreenControllerReassign : MonoBehaviour
	{
		[SerializeField]
		public SelectableCallback mySelectable;

		[SerializeField]
		private int playerIndex;

		[SerializeField]
		private Text controllerNameOutput;

		[SerializeField]
		private RawImage controllerTypeOutput;

		[SerializeField]
		private Image arrowTypeLeft;

		[SerializeField]
		private Image arrowTypeRight;

		private Callbacks.VInts onSwapSelected;

		// Which cursor will be reenabled if the coroutine concludes itself...
		private MenuCursor currentlyOverCursor;

		/// <summary>
		/// The contents are player indices, so browsing previews another player's device in this
		/// row.
		/// </summary>
		private DirectionalArraySelector<int> controllerSelector = new DirectionalArraySelector<int>();

		public void Start()
		{
			Refresh();
		}

		public void Refresh()
		{
			UpdateControllerName(playerIndex);
		}

		public void Initialize(PlayerProfile controllingPlayer, Callbacks.VInts onSwapSelected)
		{
			this.onSwapSelected = onSwapSelected;
			
			var contentsList = new DirectionalArraySelector<int>.ContentsList<int>();
			{
				// Browsing starts on this row's own player.
				contentsList.DefaultIndex = playerIndex;
				contentsList.Contents = new System.Collections.Generic.List<int>{ 0, 1, 2, 3 };
			}

			mySelectable.Initialize(OnSelect_BeginSelection);
			// Driven by the controlling player's A button and directional input. While browsing,
			// the preview hides the left arrow at index 0 and the right arrow at index 3.
			controllerSelector.Initialize(Vector2.right, controllingPlayer.OnAButtonHit, controllingPlayer.SendVertAndHorizInput, contentsList, delegate(int i)
			{
				UpdateControllerName(i);

				arrowTypeLeft.enabled = i > 0;
				arrowTypeRight.enabled = i < 3;
			}, OnSelectControllerToSwap, false);

			// Arrows stay hidden until a selection begins.
			arrowTypeLeft.enabled = false;
			arrowTypeRight.enabled = false;
		}

		public void OnDestroy()
		{
			controllerSelector.Dispose();
		}

		/// <summary>
		/// With a joystick, the label is its name and id, for example "Pad (2)". Otherwise it joins
		/// the element names of button maps 4 and 5 from the first keyboard map in category 0. The
		/// icon follows the same choice.
		/// </summary>
		private void UpdateControllerName(int targetPlayer)
		{
			string controllerNameText = string.Empty;
			bool usingController = false;
			if(Game.Instance.CurrentPlayers[targetPlayer].rewiredPlayer.controllers.joystickCount > 0)
			{
				Rewired.Joystick joystick = Game.Instance.CurrentPlayers[targetPlayer].rewiredPlayer.controllers.Joysticks[0];
				controllerNameText = joystick.name + " (" + joystick.id + ")";
				usingController = true;
			}
			else
			{
				Rewired.ControllerMap map = Game.Instance.CurrentPlayers[targetPlayer].rewiredPlayer.controllers.maps.GetFirstMapInCategory(Rewired.ReInput.controllers.Keyboard, 0);
				controllerNameText = map.GetButtonMap(4).elementIdentifierName
					+ " + "
					+ map.GetButtonMap(5).elementIdentifierName;
			}

			controllerNameOutput.text = controllerNameText;
			controllerTypeOutput.texture = shared.ResourceLoader.Get<Texture>("Shared/UI/Input/" + (usingController ? "controllerGeneric" : "keyboardGeneric"), true);
		}

		public void OnSelect_BeginSelection(SelectableBase selected, MenuCursor cursor, string[] args)
		{
			// Stored so OnSelectControllerToSwap can reactivate this cursor when the choice is
			// made.
			currentlyOverCursor = cursor;
			controllerSelector.EnableInput();
		}
		
		private void OnSelectControllerToSwap(int selection)
		{
			// Picking the row's own index still reports a swap, with origin equal to target.
			onSwapSelected(playerIndex, selection);

			controllerSelector.DisableInput();
			arrowTypeLeft.enabled = false;
			arrowTypeRight.enabled = false;

			currentlyOverCursor.gameObject.SetActive(true);
			currentlyOverCursor = null;
		}
	}
}
