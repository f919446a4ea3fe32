/*
 * Adds a value to a shared score when an object carrying a shared.objectWith.Double enters a
 * trigger collider on this object. The value goes into the Box<double> given by SetScoreObject,
 * and the OnScore callback is told if one is set. An optional floating text popup is spawned, the
 * entering object is passed to DisableDestroy, and a message goes out when a PlayerIndex is found.
 * SetScoreObject must run before the first hit, because score is read with no null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using core;
using static core.Callbacks;
using ui;
using shared;
using shared.objectWith;

namespace minigame {
	/* 
	 * Whenever an object carrying a score value enters the Collider on THIS 
	 * game object, add its value to the score.
	 */
    public class ScoreOnCollision : MonoBehaviour {
		/// <summary>
		/// Serializable, so a list of these components can be edited as one field in the Inspector.
		/// </summary>
		[Serializable]
		public class ListOf {
			public List<ScoreOnCollision> scoreOnCollisions = new List<ScoreOnCollision>();
		}

		Box<double> score;
		OnScore onScore;

		public void SetScoreObject(Box<double> score) {
			this.score = score;
		}

		public delegate void OnScore(ScoreOnCollision thisSOC, GameObject collider, double score);
		public void SetScoreCallback(OnScore onScore) {
			this.onScore = onScore;
		}

		[SerializeField]
		[Tooltip("If true, when this scores, a text popup will show the score.")]
		private bool shouldPopoutText;
		[SerializeField]
		[Tooltip("Spawn position for text, if using, will be offset from the scored object's position by this amount.")]
		private Vector3 textPosOffset;
		[SerializeField]
		private Vector3 popoutVelocity;
		[SerializeField]
		private float popoutTime;
		[SerializeField]
		[Tooltip("If true and shouldPopoutText, the popup text will match the scoring player's color (if there's an objectWith.PlayerIndex on this or a child).")]
		private bool shouldMatchPlayerColor;
		[SerializeField]
		[Tooltip("If positive, the text's font size will be set to this.")]
		private int textFontSize = -1;
		[SerializeField]
		private bool shouldForceFaceCamera;
		public void OnTriggerEnter(Collider other) {
			shared.objectWith.Double valueForScore = other.gameObject.GetComponent<shared.objectWith.Double>();
			if(valueForScore!=null) {
				// Looked up once because it serves both the colour choice and the message at the
				// end. GetComponentInChildren also searches this object itself.
				PlayerIndex pl = GetComponentInChildren<PlayerIndex>();
				score.Value += valueForScore.Value;
				if(onScore!=null) onScore(this, other.gameObject, valueForScore.Value);

				if(this.shouldPopoutText) {
					Color color = Color.white;
					if(shouldMatchPlayerColor && pl!=null) {
						// pl.playerIndex is used directly as a position in CurrentPlayers.
						var player = Game.Instance.CurrentPlayers[pl.playerIndex];
						color = player.GetPrimaryColorLighter();
					}
					var args = new System.Collections.Generic.List<ui.TextPopOutThenFade.Factory.ITextPopOutThenFadeArgs>();
					args.Add(new ui.TextPopOutThenFade.Factory.ColorText(color));
					args.Add(new ui.TextPopOutThenFade.Factory.ApplyDrag(2f));
					// With the default of -1, no FontSize argument is added.
					if(textFontSize > 0) {
						args.Add(new TextPopOutThenFade.Factory.FontSize(textFontSize));
					}
					if(shouldForceFaceCamera) {
						args.Add(new TextPopOutThenFade.Factory.ForceFaceCamera());
					}
					// Positive values get a leading "+": 5 shows as "+5", while 0 and -2 show as
					// "0" and "-2". The popup spawns at the entering object's position plus
					// textPosOffset.
					TextPopOutThenFade.Factory.Create(
						parent: null,
						pos: other.transform.position + this.textPosOffset,
						velocity: this.popoutVelocity,
						showTimeSeconds: this.popoutTime,
						text: (valueForScore.Value>0 ? "+" : string.Empty)+valueForScore.Value.ToString(),
						args: args.ToArray()
					);
				}

				other.gameObject.DisableDestroy();

				// "#0.0" always prints one decimal, so 3 becomes "3.0" and 0.5 becomes "0.5".
				if(pl!=null) Game.Instance.Messenger.SendMessage("ScoreOnCollision: "+pl.playerIndex+" "+valueForScore.Value.ToString("#0.0"));
			}
		}
    }
}
