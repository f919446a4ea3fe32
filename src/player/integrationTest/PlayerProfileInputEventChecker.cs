/*
 * Builds a test input source from fixed arrays of A, B and vertical values and attaches it to a
 * default player profile. Each resulting event folds into testAmount, so one final number shows
 * whether the events fired in the expected order. Start wires up the handlers, and OnDestroy
 * removes the same command instances.
 */
using System.Collections.Generic;
using UnityEngine;

using core.command;

namespace player.integrationTest
{

	/// <summary>
	/// Simple way to verify that player profile events get the right input.
	/// </summary>
	public class PlayerProfileInputEventChecker : MonoBehaviour
	{
		PlayerProfile testProfile;
		ExecuteCommand onAButtonHit;
		ExecuteCommand onBButtonHit;
		ExecuteWithArgsCommand<float> onVerticalInput;

		public int testAmount = 6;
		bool[] isAButtonHits = { false, false, false, false, true, false, true, false };
		bool[] isBButtonHits = { false, false, true, false, true, false };
		float[] verticalInputs = { 0.5f, 1.0f };

		public void Start()
		{
			onAButtonHit = new ExecuteCommand(OnAButtonHit);
			onBButtonHit = new ExecuteCommand(OnBButtonHit);
			onVerticalInput = new ExecuteWithArgsCommand<float>(1, OnVerticalInput);

			input.integrationTest.InputSourceTest inputSource = new input.integrationTest.InputSourceTest(isAButtonHits, isBButtonHits, new bool[] { }, new float[] { }, verticalInputs);
			testProfile = PlayerProfile.Create(PlayerDataDefault.GetDefault());
			testProfile.SetInputSource(inputSource, PlayerProfile.PlayerType.None);

			testProfile.OnAButtonHit.Add(onAButtonHit);
			testProfile.OnBButtonHit.Add(onBButtonHit);
			testProfile.OnVerticalInput.Add(onVerticalInput);
		}

		public void OnDestroy()
		{
			testProfile.OnAButtonHit.Remove(onAButtonHit);
			testProfile.OnBButtonHit.Remove(onBButtonHit);
			testProfile.OnVerticalInput.Remove(onVerticalInput);
		}

		void OnAButtonHit()
		{
			testAmount += 7;
		}

		void OnBButtonHit()
		{
			testAmount *= 3;
		}

		void OnVerticalInput(params float[] input)
		{
			// The cast truncates toward zero after scaling: 27 * 0.5 = 13.5 becomes 13. Because
			// adding 7, tripling and scaling do not commute, the final value depends on the event
			// order.
			testAmount = (int)(testAmount * input[0]);
		}
	}
}
