using UnityEngine;

namespace ui.mainMenu
{
	/**
	 * On a very first boot-up of the game, this will tell the player how to use the gamepad/keyboard.
	 */
	public class MainMenuInputHelper : MonoBehaviour
	{
		/// <summary>
		/// Save flag that stops the input hint once the player has pressed A more than three times.
		/// </summary>
		public const string hasDoneCorrectMenuInput_c = "HasDoneCorrectMenuInput";

		[SerializeField, Tooltip("Begin at 0.")] private CanvasGroup inputDisplay = null;

		private int aInputCount;
		private int vertInputCount;
		private bool isRunning; //Gets turned off in OnDestroy()
		private bool isVertInputZero = true;
		private float helperDisplayLifetime = -1;
		private core.command.ICommand<float> dirCommand;
		private core.command.ICommand aCommand;
		private player.PlayerProfile menuInput;

		/**
		 * Adds commands to menu input.
		 */
		public void Start()
		{
			// Any positive stored value means the hint is already done.
			double? hasDone = core.Game.Instance.Save.TryGetFlag(hasDoneCorrectMenuInput_c);
			if (hasDone != null)
			{
				if (hasDone.HasValue && hasDone.GetValueOrDefault() > 0)
				{
					return; //Don't show this.
				}
			}

			// The hint is only for keyboard input; it is skipped when a gamepad is connected at
			// start.
			if (Rewired.ReInput.controllers.joystickCount > 0)
			{
				return; //Overkill, but here just in case.
			}

			dirCommand = new core.command.ExecuteWithArgsCommand<float>(2, OnDir);
			aCommand = new core.command.ExecuteCommand(OnA);

			menuInput = core.Game.Instance.MenuPlayer;
			menuInput.SendVertAndHorizInput.Add(dirCommand);
			menuInput.OnAButtonHit.Add(aCommand);

			isRunning = true;
		}

		public void OnDestroy()
		{
			if (isRunning)
			{
				menuInput.SendVertAndHorizInput.Remove(dirCommand);
				menuInput.OnAButtonHit.Remove(aCommand);

				inputDisplay.alpha = 0;
				isRunning = false;
			}
		}

		/**
		 * Gets executed when "D-pad up" and "D-pad down" are hit.
		 */
		private void OnDir(params float[] vertThenHoriz)
		{
			// Counts presses, not frames held: the count rises only on a change from zero to
			// nonzero. After eight presses without A, the hint starts pulsing.
			if(vertThenHoriz[0] != 0 )
			{
				if (isVertInputZero)
				{
					vertInputCount++;
					isVertInputZero = false;

					if (vertInputCount > 7 && helperDisplayLifetime < 0)
					{
						helperDisplayLifetime = 0;
					}
				}
			}
			else
			{
				isVertInputZero = true;
			}
		}

		/**
		 * Gets executed when the "a" button is hit.
		 */
		private void OnA()
		{
			aInputCount++;

			// On the fourth A press the hint is marked done for good and its commands are
			// unhooked.
			if (aInputCount > 3)
			{
				core.Game.Instance.Save.SetFlag(hasDoneCorrectMenuInput_c, 100);
				OnDestroy();
			}
		}

		public void Update()
		{
			if (!isRunning)
			{
				return;
			}

			if (helperDisplayLifetime >= 0)
			{
				helperDisplayLifetime += time.Time.deltaTimeNoPause;

				// Alpha pulses between 0.5 and 1.2, which the canvas clamps to 1.
				inputDisplay.alpha = Mathf.PingPong(helperDisplayLifetime, 0.7f) + 0.5f;
			}
		}
	} //End of class
} //End of namespace
