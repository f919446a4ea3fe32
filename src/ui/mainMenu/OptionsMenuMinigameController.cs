/*
 * Builds the options submenu where each minigame's selection weight is set with a slider, plus a
 * checkbox that flips whether selections may repeat. Populate runs once. It sorts the saved
 * minigames by localized name and hides variations until the unlock flag is set. It stacks one
 * slider entry per kept minigame below the checkbox and chains the entries for vertical
 * navigation. While a cursor moves, it scrolls the masked content. Repopulate rebinds the already
 * created sliders to fresh save data in the same order and does nothing before Populate.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace ui.mainMenu {
	public class OptionsMenuMinigameController : MonoBehaviour {
		[SerializeField]
		[Tooltip("A mask will contain these contents. This will be the parent of minigame objects.")]
		private RectTransform minigameOddsContent;
		/// <summary>
		/// Found in Populate as the Mask on the content's immediate parent; its height bounds how
		/// far the content can scroll down.
		/// </summary>
		private RectTransform minigameOddsMask;

		[SerializeField]
		[Tooltip("These will just define heights past which to check for scrolling.")]
		private RectTransform scrollDownIfBelowThis;

		[SerializeField]
		[Tooltip("These will just define heights past which to check for scrolling.")]
		private RectTransform scrollUpIfAboveThis;

		/// <summary>
		/// Height of the most recently created entry, used as the scroll step; it stays 0 if no
		/// entry is created.
		/// </summary>
		private float entryHeight;

		[SerializeField]
		[Tooltip("Checkbox that is always present. If checked, duplicate minigames will not be selected if possible.")]
		private RectTransform duplicateCheck;

		[SerializeField]
		[Tooltip("Actual check icon, to be en/disabled.")]
		private RectTransform duplicateCheckIcon;

		[SerializeField]
		[Tooltip("Within the duplicateCheck, this text will be updated to reflect what the checkbox means.")]
		private UnityEngine.UI.Text duplicateCheckDescription;

		[SerializeField]
		[Tooltip("Match the SelectableSupermenu.")]
		private GameObject submenuContainer;

		[SerializeField]
		private SelectableSupermenu parentMenu;

		/// <summary>
		/// Holds entries in the filtered, sorted order; Repopulate depends on that order to pair
		/// each slider with a minigame.
		/// </summary>
		private List<GameObject> sliderObjects = new List<GameObject>();
		private bool isPopulated;

		public void Populate() {
			if(isPopulated) {
				return;
			}
			isPopulated = true;

			// The container is shown at full scale while building, then scaled back to zero at the
			// end.
			submenuContainer.transform.localScale = Vector3.one;

			minigameOddsMask = this.minigameOddsContent.gameObject.GetComponentInImmediateParentOrThrow<UnityEngine.UI.Mask>().GetComponent<RectTransform>();

			var mgList = new List<board.MinigameDataSet.MinigameDataEntry>(core.Game.Instance.Save.saveData.MinigameList.Minigames);
			mgList = mgList.OrderBy(mde => core.TextByLanguage.Get(mde.DisplayName)).ToList();

			var createdList = new List<SelectableCallback>();
			// Starts at the checkbox height so the first entry sits just below it.
			float heightTotal = this.duplicateCheck.rect.height;
			bool seenUnlock = core.Game.Instance.Save.TryGetFlag("HasSeenMinigameUnlock") == 1;

			SelectableCallback check = this.duplicateCheck.GetComponentInChildren<SelectableCallback>();
			check.Initialize((sb, c, ap) => {
				// Toggle the bool.
				core.Game.Instance.Save.saveData.MinigameList.CanDuplicateSelections = !core.Game.Instance.Save.saveData.MinigameList.CanDuplicateSelections;
				// Update the text and icon.
				this.UpdateCheckbox();

				// Keeps the cursor visible after the toggle.
				c.gameObject.SetActive(true);
			});

			for(int iMinigames = 0; iMinigames < mgList.Count; iMinigames++) {
				if(mgList[iMinigames].IsVariation && !seenUnlock) { continue; }
				var instance = shared.ResourceLoader.Instantiate("Board/Setup/MinigameSliderEntry", true, this.minigameOddsContent.transform, false);
				this.sliderObjects.Add(instance);

				var instanceRT = instance.GetComponent<RectTransform>();
				// For example, with a 40-high checkbox and 30-high entries, the entries sit at
				// -40, -70, -100, and heightTotal ends at 130.
				instanceRT.anchoredPosition = instanceRT.anchoredPosition.AddTo(y: -heightTotal);
				heightTotal += instanceRT.sizeDelta.y;
				this.entryHeight = instanceRT.sizeDelta.y;

				var currMG = mgList[iMinigames];
				var entry = instance.GetComponentInChildren<SetupSlider>();
				entry.Initialize(currMG.DisplayName,
					() => (float)currMG.SelectionWeight,
					d => {
						currMG.SelectionWeight = (float)d;
						// A weight of zero or less also sends a notification.
						if(d <= 0) {
							core.Game.Instance.Messenger.SendMessage("OptionsMenu: Minigame disabled");
						}
					});

				SelectableCallback jansky = instance.GetComponentInChildrenOrThrow<SelectableCallback>();
				// The first entry links to the checkbox (up at 90, down at -90); each later entry
				// links both ways with the one before it.
				if(createdList.Count == 0) {
					jansky.AddNeighbor(new SelectableBase.NavigableElement(0, 90, check));
					check.AddNeighbor(new SelectableBase.NavigableElement(0, -90, jansky));
				} else {
					jansky.AddNeighbor(createdList[createdList.Count - 1]);
					createdList[createdList.Count - 1].AddNeighbor(jansky);
				}
				createdList.Add(jansky);
				jansky.Initialize((sb, cursor, addl) => {
					cursor.gameObject.SetActive(true);
				}, cursor => {
					entry.EnableSlider(cursor.playerIndex);

					// For example, with content 300 high, mask 100 and content already scrolled
					// 150, there is 50 left, so it scrolls min(50, entryHeight).
					if(cursor.transform.position.z < this.scrollDownIfBelowThis.position.z) {
						// heightTotal - maskHeight is how far there is left to scroll down, positive or negative.
						// The other part is how far we've already scrolled down.
						var scrollHowFar = this.minigameOddsContent.rect.height - this.minigameOddsMask.rect.height - this.minigameOddsContent.anchoredPosition.y;
						if(scrollHowFar > 0) {
							this.minigameOddsContent.anchoredPosition = this.minigameOddsContent.anchoredPosition.AddTo(y: Mathf.Min(scrollHowFar, this.entryHeight));
						}
					} else if(cursor.transform.position.z > this.scrollUpIfAboveThis.position.z) {
						// The distance already scrolled is all that can be undone, and each step
						// moves at most one entry height.
						var scrollHowFar = this.minigameOddsContent.anchoredPosition.y;
						if(scrollHowFar > 0) {
							this.minigameOddsContent.anchoredPosition = this.minigameOddsContent.anchoredPosition.AddTo(y: -Mathf.Min(scrollHowFar, this.entryHeight));
						}
					}
				}, cursor => {
					entry.DisableSlider();
				});
			}

			// The content height must match the stacked entries for the scroll-down limit to be
			// correct.
			this.minigameOddsContent.sizeDelta = new Vector2(this.minigameOddsContent.sizeDelta.x, heightTotal);

			UpdateCheckbox();

			// Cancelling the submenu scrolls the list back to the top.
			this.parentMenu.DoOnSubmenuCancel = () => {
				this.minigameOddsContent.anchoredPosition = new Vector2(this.minigameOddsContent.anchoredPosition.x, 0);
			};

			this.submenuContainer.transform.localScale = Vector3.zero;
		}

		public void Repopulate() {
			if(!isPopulated) {
				return;
			}

			var mgList = new List<board.MinigameDataSet.MinigameDataEntry>(core.Game.Instance.Save.saveData.MinigameList.Minigames);
			mgList = mgList.OrderBy(mde => core.TextByLanguage.Get(mde.DisplayName)).ToList();
			bool seenUnlock = core.Game.Instance.Save.TryGetFlag("HasSeenMinigameUnlock") == 1;

			// Since [game][variation] builds list, the list can include nonvariations before variations,
			// and we need to do it this way to catch everything without an ugly loop.
			int iMinigames = -1;
			// Each slider is paired with the next minigame that Populate's filter would have kept.
			for(int i = 0; i < sliderObjects.Count; i++) {
				// Increment index first, to skip in comparison if we're supposed to.
				do {
					iMinigames++;
				} while(!seenUnlock && iMinigames < mgList.Count && mgList[iMinigames].IsVariation);

				var currMG = mgList[iMinigames];
				var entry = this.sliderObjects[i].GetComponentInChildren<SetupSlider>();
				entry.Initialize(currMG.DisplayName,
					() => (float)currMG.SelectionWeight,
					d => {
						currMG.SelectionWeight = (float)d;
						if(d <= 0) {
							core.Game.Instance.Messenger.SendMessage("OptionsMenu: Minigame disabled");
						}
					});
			}
		}

		private void UpdateCheckbox() {
			bool canDuplicate = core.Game.Instance.Save.saveData.MinigameList.CanDuplicateSelections;
			this.duplicateCheckIcon.gameObject.SetActive(canDuplicate);
			// Sets a text key, suffixed True or False, rather than display text.
			this.duplicateCheckDescription.text = "Options_MinigameOddsCheckbox" + (canDuplicate ? "True" : "False");
		}
	}
}
