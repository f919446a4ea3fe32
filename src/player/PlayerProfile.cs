using System;
using System.Collections.Generic;
using core;
using core.command;
using input;
using shared;
using UnityEngine;

namespace player {
	/// <summary>
	/// One seat at the game: who plays it (a character), where its input comes from, and the
	/// command stacks that its input is sent to each frame.
	/// </summary>
	public class PlayerProfile : IDisposable {
		/// <summary>
		/// Human is 1 and the AI levels follow it in order: menus map input codes 0 to 3 onto 1 to
		/// 4 and index lists by the value minus 1.
		/// </summary>
		public enum PlayerType {
			None = 0,
			Human = 1,
			AI_Easy,
			AI_Medium,
			AI_Hard
		}

		private PlayerData playerData;
		private CharacterDataLoader.CharacterData characterData;
		private bool isPaletteSwapped;
		private bool isDisposed;
		private float inputBlockedTimeLeft;
		private bool hasGameTimeRun;

		public CommandStack OnAButtonHit { get; private set; }
		public CommandStack OnAButtonReleased { get; private set; }
		public CommandStack OnBButtonHit { get; private set; }
		public CommandStack OnBButtonReleased { get; private set; }
		public CommandStack OnPauseButtonHit { get; private set; }
		/// <summary>
		/// Given vertical then horizontal input every frame, even when both are 0.
		/// </summary>
		public CommandStack<float> SendVertAndHorizInput { get; private set; }
		/// <summary>
		/// Given vertical then horizontal input on the frames that either is not 0.
		/// </summary>
		public CommandStack<float> OnVertAndHorizInput { get; private set; }
		public CommandStack<float> OnHorizontalInput { get; private set; }
		public CommandStack<float> OnVerticalInput { get; private set; }

		public IInputSource inputSource { get; private set; }
		public PlayerType inputSourceType { get; private set; }

		public int PlayerIndex { get; private set; }

		/// <summary>
		/// Counted from 1, as the players are shown and as input icon names count them.
		/// </summary>
		public int PlayerDisplayIndex {
			get { return PlayerIndex + 1; }
		}

		public string CharacterName {
			get { return characterData.Name; }
		}

		public int CharacterIndex {
			get { return characterData.CharacterIndex; }
		}

		public string Partner {
			get { return characterData.Partner; }
		}

		public string ResourcesPath {
			get { return characterData.ResourcesPath; }
		}

		public bool IsMasculine {
			get { return characterData.IsMasculine; }
		}

		public float WalkAnimationStepDistance {
			get { return characterData.WalkStepDistance; }
		}

		public float RunAnimationStepDistance {
			get { return characterData.RunStepDistance; }
		}

		public float TurnAroundWalkAnimationRatio {
			get { return characterData.TurnAroundWalkAnimationRatio; }
		}

		/// <summary>
		/// The background of the player's UI panels, from the character's resources.
		/// </summary>
		public Material PlayerUIBG {
			get { return Resources.Load<Material>(ResourcesPath + "/UI/PlayerUIBG"); }
		}

		/// <summary>
		/// The Rewired player of the same index reads this seat's controllers.
		/// </summary>
		public Rewired.Player rewiredPlayer {
			get { return Rewired.ReInput.players.GetPlayer(PlayerIndex); }
		}

		/// <summary>
		/// A seat with no saved data or character. The profile reads its input every frame,
		/// paused or not (pausable commands skip themselves), before the input sources update, so
		/// a press a source was given since its last update is read; Dispose stops that. A computer
		/// player's source updates only with game time, so it is read only unpaused and once per
		/// game-time update, or its last press would come again.
		/// </summary>
		public PlayerProfile(int playerIndex) {
			PlayerIndex = playerIndex;
			OnAButtonHit = new CommandStack();
			OnAButtonReleased = new CommandStack();
			OnBButtonHit = new CommandStack();
			OnBButtonReleased = new CommandStack();
			// Only the command added last answers pause, so a screen can block pausing by adding
			// one that does nothing.
			OnPauseButtonHit = new CommandStack { ShouldExecuteOnlyTop = true };
			SendVertAndHorizInput = new CommandStack<float>();
			OnVertAndHorizInput = new CommandStack<float>();
			OnHorizontalInput = new CommandStack<float>();
			OnVerticalInput = new CommandStack<float>();
			Game.Instance.Updater.RegisterForUpdateNoPausePriority(ReadInput);
			Game.Instance.Updater.RegisterForUpdate(NoteGameTimeRan);
		}

		public static PlayerProfile Create(PlayerData playerData, CharacterDataLoader.CharacterData characterData = default(CharacterDataLoader.CharacterData)) {
			PlayerProfile profile = new PlayerProfile(playerData.PlayerIndex);
			profile.playerData = playerData;
			profile.characterData = characterData;
			profile.inputSourceType = playerData.InputType;
			return profile;
		}

		/// <summary>
		/// The previous source is only let go, not disposed: a new source may wrap it. With
		/// shouldSaveType the type is also kept in the player's saved data, if it has any.
		/// </summary>
		public void SetInputSource(IInputSource inputSource, PlayerType inputSourceType, bool shouldSaveType = true) {
			this.inputSource = inputSource;
			this.inputSourceType = inputSourceType;
			if (shouldSaveType && playerData != null) {
				playerData.InputType = inputSourceType;
			}
		}

		/// <summary>
		/// The player's controls from now on follow the map given (a remapped copy of one of its
		/// maps), in place of the map it had for that controller.
		/// </summary>
		public void RemapControls(Rewired.ControllerMap map) {
			rewiredPlayer.controllers.maps.AddMap(map.controller, map);
		}

		/// <summary>
		/// The two seats trade their controllers: their joysticks, and their keyboard use and
		/// keyboard maps.
		/// </summary>
		public static void SwapControllers(int firstPlayerIndex, int secondPlayerIndex) {
			Rewired.Player first = Rewired.ReInput.players.GetPlayer(firstPlayerIndex);
			Rewired.Player second = Rewired.ReInput.players.GetPlayer(secondPlayerIndex);
			Rewired.Keyboard keyboard = Rewired.ReInput.controllers.Keyboard;

			List<Rewired.Joystick> firstJoysticks = new List<Rewired.Joystick>(first.controllers.Joysticks);
			List<Rewired.Joystick> secondJoysticks = new List<Rewired.Joystick>(second.controllers.Joysticks);
			Rewired.ControllerMap firstKeyboardMap = first.controllers.maps.GetFirstMapInCategory(keyboard, 0);
			Rewired.ControllerMap secondKeyboardMap = second.controllers.maps.GetFirstMapInCategory(keyboard, 0);
			bool firstHasKeyboard = first.controllers.hasKeyboard;

			foreach (Rewired.Joystick joystick in firstJoysticks) {
				second.controllers.AddController(joystick, true);
			}
			foreach (Rewired.Joystick joystick in secondJoysticks) {
				first.controllers.AddController(joystick, true);
			}
			first.controllers.maps.AddMap(keyboard, secondKeyboardMap);
			second.controllers.maps.AddMap(keyboard, firstKeyboardMap);
			first.controllers.hasKeyboard = second.controllers.hasKeyboard;
			second.controllers.hasKeyboard = firstHasKeyboard;
		}

		/// <summary>
		/// Disposes the current input source, e.g. so a source that wraps another hands it back.
		/// </summary>
		public void DisposeInput() {
			if (inputSource != null) {
				inputSource.Dispose();
			}
		}

		/// <summary>
		/// No input reaches the command stacks for that many seconds (unscaled), or until
		/// UnblockInputNow.
		/// </summary>
		public void BlockAllInputFor(float seconds) {
			inputBlockedTimeLeft = seconds;
		}

		public void UnblockInputNow() {
			inputBlockedTimeLeft = 0f;
		}

		public Color GetPrimaryColor() {
			return (isPaletteSwapped ? characterData.PrimaryColorSwapHex : characterData.PrimaryColorHex).GetFromHex();
		}

		public Color GetPrimaryColorLighter() {
			return (isPaletteSwapped ? characterData.PrimaryLighterSwapHex : characterData.PrimaryLighterHex).GetFromHex();
		}

		public Color GetSecondaryColor() {
			return (isPaletteSwapped ? characterData.SecondaryColorSwapHex : characterData.SecondaryColorHex).GetFromHex();
		}

		public void SetPaletteSwapColors(bool isPaletteSwapped) {
			this.isPaletteSwapped = isPaletteSwapped;
		}

		public void Dispose() {
			if (!isDisposed) {
				isDisposed = true;
				DisposeInput();
				Game.Instance.Updater.UnregisterForUpdateNoPausePriority(ReadInput);
				Game.Instance.Updater.UnregisterForUpdate(NoteGameTimeRan);
			}
		}

		private void NoteGameTimeRan(float dt) {
			hasGameTimeRun = true;
		}

		private void ReadInput(float dt) {
			if (inputBlockedTimeLeft > 0f) {
				inputBlockedTimeLeft -= dt;
				return;
			}
			if (inputSource == null) {
				return;
			}
			if (inputSourceType != PlayerType.Human) {
				if (time.Time.IsPaused() || !hasGameTimeRun) {
					return;
				}
				hasGameTimeRun = false;
			}

			if (inputSource.IsAButtonHit()) {
				OnAButtonHit.Execute();
			}
			if (inputSource.IsAButtonReleased()) {
				OnAButtonReleased.Execute();
			}
			if (inputSource.IsBButtonHit()) {
				OnBButtonHit.Execute();
			}
			if (inputSource.IsBButtonReleased()) {
				OnBButtonReleased.Execute();
			}
			if (inputSource.IsPauseButtonHit()) {
				OnPauseButtonHit.Execute();
			}

			float vertical = inputSource.GetVerticalInput();
			float horizontal = inputSource.GetHorizontalInput();
			SendVertAndHorizInput.Execute(vertical, horizontal);
			if (vertical != 0f || horizontal != 0f) {
				OnVertAndHorizInput.Execute(vertical, horizontal);
			}
			if (horizontal != 0f) {
				OnHorizontalInput.Execute(horizontal);
			}
			if (vertical != 0f) {
				OnVerticalInput.Execute(vertical);
			}
		}
	}
}
