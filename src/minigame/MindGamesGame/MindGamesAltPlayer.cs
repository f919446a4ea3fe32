/*
 * Penalizes this player for a foul by stopping input, attaching the foul icon at the player's
 * origin, and playing a minor defeat animation and voice line.
 */
using System;
using UnityEngine;

namespace minigame.MindGamesGame
{
    public class MindGamesAltPlayer : MindGamesGamePlayer
    {
        public void Punish(GameObject foulIconObject)
        {
            DisableInput();
            
            foulIconObject.transform.SetParent(transform, false);
            foulIconObject.transform.localPosition = Vector3.zero;
            
            characterAnimator.SetTrigger("IsDefeatedMinor");
			// Clears any pending confirm trigger so it cannot fire after the defeat.
			characterAnimator.ResetTrigger("HalvesCount_Confirm");
			
			SfxCharacterVoice.SetParameter("Voice Index", 5);
			SfxCharacterVoice.Play(0f);
		}
    }
}
