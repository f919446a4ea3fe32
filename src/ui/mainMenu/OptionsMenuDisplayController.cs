/*
 * Applies display and language settings the moment they are chosen, storing each in PlayerPrefs
 * and calling DisplayManager.UpdateDisplay. Initialize registers select callbacks that hand input
 * to one of three DirectionalArraySelectors (preset resolution, 16:9 custom width, VSync) and
 * remember the cursor; each selector's confirm method stores the value, restores that cursor and
 * hides its arrows. Preview callbacks only update labels and arrow visibility. RefreshResolutions
 * must run before the custom width list is built, since that list's upper bound comes from the
 * sorted preset list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using core;
using shared;
using UnityEngine;
using UnityEngine.UI;
using dlc;
using UnityEngine.SceneManagement;

namespace ui.mainMenu {
	/// <summary>
	/// These options perform immediate changes.
	/// </summary>
	public class OptionsMenuDisplayController : MonoBehaviour {
		[SerializeField]
		[Tooltip("Checkbox that is always present. If checked, the display will be set to fullscreen, and vice-versa.")]
		private SelectableCallback fullscreenCheck						= null;
		[SerializeField]
		[Tooltip("Actual check icon, to be en/disabled.")]
		private RectTransform fullscreenCheckIcon						= null;

		/// <summary>
		/// Created in Initialize after the select callbacks that use it are registered; those
		/// callbacks only read it when the player selects.
		/// </summary>
		DirectionalArraySelector<Resolution> resolutionSelector= null;
		[SerializeField]
		private Text currentResolutionOutput							= null;
		[SerializeField]
		[Tooltip("Selecting this begins resolution selection.")]
		private SelectableCallback resolutionSelectable					= null;
		[SerializeField]
		private Image arrowResolutionLeft								= null;
		[SerializeField]
		private Image arrowResolutionRight								= null;
		/// <summary>
		/// Sorted by width; replaced only when RefreshResolutions finds a different width/height
		/// list.
		/// </summary>
		private List<Resolution> currentResolutions						= new List<Resolution>();
		
		DirectionalArraySelector<int> customResolutionSelector = null;
		[SerializeField]
		private Text customResolutionOutput								= null;
		[SerializeField]
		[Tooltip("Selecting this begins custom resolution selection.")]
		private SelectableCallback customResolutionSelectable			= null;
		/// <summary>
		/// Set by whichever selectable opened a selector and cleared when that selector confirms;
		/// the confirm methods need it non-null.
		/// </summary>
		private MenuCursor originalCursor								= null;
		[SerializeField]
		private Image arrowCustomLeft									= null;
		[SerializeField]
		private Image arrowCustomRight									= null;
		
		DirectionalArraySelector<int> vsyncSelector = null;
		[SerializeField]
		private Text vsyncOutput										= null;
		[SerializeField]
		[Tooltip("Selecting this begins VSync selection.")]
		private SelectableCallback vsyncSelectable						= null;
		[SerializeField]
		private Image arrowVSyncLeft									= null;
		[SerializeField]
		private Image arrowVSyncRight									= null;

		[SerializeField]
		[Tooltip("Order same as the AllText file.")]
		private SelectableCallback[] languageChecks						= null;
		[SerializeField]
		private RectTransform[] languageCheckIcons						= null;

		private OptionsMenuMinigameController minigameController		= null;

		/// <summary>
		/// The resolution with width and height [0] if the player has not chosen a custom resolution.
		/// </summary>
		private Resolution customResolution;

		/// <summary>
		/// Window size from Screen.width/height paired with the refresh rate of
		/// Screen.currentResolution.
		/// </summary>
		private Resolution currentActualResolution {
			get {
				return new Resolution{
					width = Screen.width,
					height = Screen.height,
					refreshRate = Screen.currentResolution.refreshRate
				};
			}
		}

		/// <summary>
		/// Begins possibly loading resources to fill out the options submenu.
		/// </summary>
		public void Initialize(OptionsMenuMinigameController minigameController) {
			this.minigameController = minigameController;

			//Initialize the fullscreen toggle.
			fullscreenCheckIcon.gameObject.SetActive(Screen.fullScreen);
			fullscreenCheck.Initialize(
				(this_,cursor, __) => {
					ToggleFullscreen();
					cursor.gameObject.SetActive(true);
				});

			//Allow this submenu to begin full-screen resolution configuration.
			resolutionSelectable.Initialize((sb, c, __) => {
				resolutionSelector.EnableInput();
				originalCursor = c;
			});

			customResolutionSelectable.Initialize((sb, c, __) => {
				customResolutionSelector.EnableInput();
				originalCursor = c;
			});

			vsyncSelectable.Initialize((sb, c, __) => {
				vsyncSelector.EnableInput();
				originalCursor = c;
			});

			//Initialize the appearance for language selectors.
			for (int i = 0; i < languageCheckIcons.Length; i++) {
				// The language index is 1-based while icons are 0-based, so icon i is lit for
				// language i+1.
				languageCheckIcons[i].gameObject.SetActive(TextByLanguage.currentLanguageIndex_s == i+1);
				int index = i; //Allow for anonymous methods (below) to capture local.
				languageChecks[i].Initialize((sb, c, __) => {
					SetLanguage(index);
					c.gameObject.SetActive(true);
				});
			}

			resolutionSelector = new DirectionalArraySelector<Resolution>();
			resolutionSelector.Initialize(
				Vector2.right,
				core.Game.Instance.MenuPlayer.OnAButtonHit,
				core.Game.Instance.MenuPlayer.SendVertAndHorizInput,
				new DirectionalArraySelector<Resolution>.ContentsList<Resolution>(),
				(r) => {
					// Arrows show only when a smaller or larger entry exists in
					// currentResolutions.
					DisplayResolution(r);
					arrowResolutionLeft.enabled = currentResolutions.IndexOf(r) > 0;
					arrowResolutionRight.enabled = currentResolutions.IndexOf(r) < currentResolutions.Count-1;
				},
				SetResolution,
				false
				);

			// Fills the empty selector contents and sets customResolution, which the custom list
			// below reads.
			RefreshResolutions();
			customResolutionSelector = new DirectionalArraySelector<int>();

			DirectionalArraySelector<int>.ContentsList<int> contentsforCustom = new DirectionalArraySelector<int>.ContentsList<int>();
			contentsforCustom.Contents = new List<int>();
			// The last entry is the widest because RefreshResolutions sorts by width.
			int absoluteMaxResolution = currentResolutions[currentResolutions.Count-1].width;
			// Widths step by 16 from 800 so width*9/16 is always a whole height: 800 gives 450,
			// 816 gives 459.
			for (int resolution = 800; resolution <= absoluteMaxResolution; resolution += 16) {
				contentsforCustom.Contents.Add(resolution);
			}
			// IndexOf returns -1 for a width off the 16-step grid, so the selector then starts at
			// 800. With 1920 the index is (1920-800)/16 = 70; with 1366 it is 0.
			contentsforCustom.DefaultIndex = Mathf.Max(contentsforCustom.Contents.IndexOf(customResolution.width), 0);
			var customMax = contentsforCustom.Contents[contentsforCustom.Contents.Count-1];
			customResolutionSelector.Initialize(
				Vector2.right,
				core.Game.Instance.MenuPlayer.OnAButtonHit,
				core.Game.Instance.MenuPlayer.SendVertAndHorizInput,
				contentsforCustom,
				(i) => {
					DisplayCustomResolution(i);
					// 800 and customMax are the list ends, so the arrows match the first and last
					// entries.
					arrowCustomLeft.enabled = i > 800;
					arrowCustomRight.enabled = i < customMax;
				},
				SetCustomResolution,
				false
				);
			
			vsyncSelector = new DirectionalArraySelector<int>();
			DirectionalArraySelector<int>.ContentsList<int> contentsForVSync = new DirectionalArraySelector<int>.ContentsList<int>();
			contentsForVSync.Contents = new List<int> {0,1,2};
			// Indexes line up with values because the contents are 0, 1, 2.
			contentsForVSync.DefaultIndex = QualitySettings.vSyncCount;
			vsyncSelector.Initialize(
				Vector2.right,
				core.Game.Instance.MenuPlayer.OnAButtonHit,
				core.Game.Instance.MenuPlayer.SendVertAndHorizInput,
				contentsForVSync,
				(i) => {
					DisplayVSync(i);
					arrowVSyncLeft.enabled = i > 0;
					arrowVSyncRight.enabled = i < 2;
				},
				SetVSync,
				false
				);
			
			//Unnecessary, as they'll be turned off next "refresh," but ensures they aren't erroneously pressed in the interim.
			arrowResolutionLeft.enabled = false;
			arrowResolutionRight.enabled = false;
			
			arrowCustomLeft.enabled = false;
			arrowCustomRight.enabled = false;
			
			arrowVSyncLeft.enabled = false;
			arrowVSyncRight.enabled = false;
		}

		/// <summary>
		/// Toggles the fullscreen option, and saves it as a PlayerPref.
		/// </summary>
		private void ToggleFullscreen() {
			// The icon and the stored preference use the flipped value before the screen mode
			// itself changes.
			var value = Screen.fullScreen;
			value = !value;
			fullscreenCheckIcon.gameObject.SetActive(value);

			PlayerPrefs.SetInt("IsFullscreen", value ? 1 : 0);
			DisplayManager.UpdateDisplay();
		}

		private void DisplayVSync(int value) {
			// Clamps to 0–2 so the label key always ends in 0, 1 or 2.
			value = Math.Min(Math.Max(value, 0), 2);
			vsyncOutput.text = "Options_DisplayVSync_" + value;
		}

		private void SetVSync(int value) {
			vsyncSelector.DisableInput();

			value = Math.Min(Math.Max(value, 0), 2);
			
			PlayerPrefs.SetInt("VSyncValue", value);
			DisplayManager.UpdateDisplay();
			
			originalCursor.gameObject.SetActive(true);
			originalCursor = null;
			
			arrowVSyncLeft.enabled = false;
			arrowVSyncRight.enabled = false;
		}
		
		private void RefreshResolutions() {
			List<Resolution> resolutions = new List<Resolution>(Screen.resolutions);
			// A zero width means no custom size exists yet, so the current window size is used and
			// kept as the custom entry from then on.
			if (customResolution.width == 0) {
				customResolution = currentActualResolution;
			}
			resolutions.Add(customResolution);
			// Adding the custom size before removing duplicates keeps it from appearing twice when
			// it matches a screen mode.
			resolutions.RemoveDuplicates();

			resolutions = resolutions.OrderBy(r => r.width).ToList();

			// Compared by count, then width and height position by position; refresh rate is
			// ignored.
			bool resolutionsChanged = currentResolutions.Count != resolutions.Count;
			if (!resolutionsChanged) {
				for (int i = 0; i < resolutions.Count; i++) {
					if (resolutions[i].width != currentResolutions[i].width || resolutions[i].height != currentResolutions[i].height) {
						resolutionsChanged = true;
						break;
					}
				}
			}

			//The resolutions displayed don't reflect the current resolutions supports, and we need to update them.
			if (resolutionsChanged) {
				currentResolutions.Clear();
				currentResolutions.AddRange(resolutions);

				// Starts on the actual resolution if present, otherwise the middle entry, e.g.
				// index 2 of 5.
				resolutionSelector.ReplaceContents(currentResolutions,
					currentResolutions.Contains(currentActualResolution) ? currentResolutions.IndexOf(currentActualResolution) : currentResolutions.Count/2);
				
				if (customResolution.width > currentResolutions[currentResolutions.Count-1].width) {
					DisplayCustomResolution(currentResolutions[currentResolutions.Count-1].width);
				}

				//Turn off both selection-based arrows. In the time it has taken to change the resolution, the arrows are now outdated. They'll be updated next time the selector is changed.
				arrowResolutionLeft.enabled = false;
				arrowResolutionRight.enabled = false;
				
				arrowCustomLeft.enabled = false;
				arrowCustomRight.enabled = false;
			}
		}

		private void DisplayResolution(Resolution resolution) {
			currentResolutionOutput.text = resolution.width + " x " + resolution.height;
		}
		
		private void SetResolution(Resolution resolution) {
			resolutionSelector.DisableInput();
			ActuallySetResolution(resolution);

			//Turn off both selection-based arrows.
			arrowResolutionLeft.enabled = false;
			arrowResolutionRight.enabled = false;
		}
		
		private void DisplayCustomResolution(int width) {
			// Integer arithmetic keeps 16:9: 1920 gives 1080.
			var height = width*9/16;
			customResolutionOutput.text = width + " x " + height;
		}

		private void SetCustomResolution(int width) {
			customResolution.width = width;
			// Stored before ActuallySetResolution so the later refresh adds the new custom size to
			// the preset list.
			customResolution.height = width*9/16;
			
			customResolutionSelector.DisableInput();
			ActuallySetResolution(customResolution);
			
			//HACK: Setting the resolution is not immediate. It happens over a frame or so. We want the resolution list to be accurate for the newly selected resolution.
			StartCoroutine(Coroutines.DoInRealtime(0.0f, () => RefreshResolutions()));

			//Turn off both selection-based arrows.
			arrowCustomLeft.enabled = false;
			arrowCustomRight.enabled = false;
		}

		/// <summary>
		/// Only width and height are stored; the chosen entry's refresh rate is not saved.
		/// </summary>
		private void ActuallySetResolution(Resolution resolution) {
			PlayerPrefs.SetInt("ScreenWidth", resolution.width);
			PlayerPrefs.SetInt("ScreenHeight", resolution.height);

			DisplayManager.UpdateDisplay();

			// Returns control to the cursor that opened the selector; shared by both resolution
			// selectors.
			originalCursor.gameObject.SetActive(true);
			originalCursor = null;
		}
		
		private void SetLanguage(int languageIndex) {
			// languageIndex is 0-based like languageChecks while the language system is 1-based;
			// nothing happens when the chosen language is already active.
			if (TextByLanguage.currentLanguageIndex_s != languageIndex+1) {
				TextByLanguage.ChangeLanguage(languageIndex+1);

				for (int i = 0; i < languageCheckIcons.Length; i++) {
					languageCheckIcons[i].gameObject.SetActive(i == languageIndex);
				}

				// Saved 1-based, matching currentLanguageIndex_s.
				PlayerPrefs.SetInt("CurrentLanguage", languageIndex+1);

				//HACK: For simplicity, when the language changes, repopulate the minigames (including JP versions or not) directly.
				minigameController.Repopulate();
			}
		}
	}
}
