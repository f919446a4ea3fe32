/*
 * Builds the freeplay minigame menu from the save's minigame list, then sends the chosen
 * minigame's scene, or a return to the previous scene, through an animated transition. Initialize
 * splits base games from variations, sorts each group by localized name and appends a Quit entry
 * to the base group. PrepareBrochure spawns and textures one brochure per entry and inserts it
 * into minigameSelectables at a precomputed position, so the list reads row by row before grid
 * neighbors are wired. OnMinigameSelected animates the picked brochure and finishes in
 * DoSceneChange.
 */
using core;
using minigame;
using player;
using shared;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using audio;
using board;
using System.Collections.Generic;
using System.Linq;

namespace ui.mainMenu {
	public class MinigameFreeplayController : SceneEntryPoint {
		[System.Serializable]
		private class FreeplayEntry {
			public string DisplayName { get; private set; }
			public string SceneName { get; private set; }
		}
		[SerializeField] private GameObject brochurePrefab			= null;
		[SerializeField] private Transform brochureContainer		= null;
		private List<SelectableCallback> minigameSelectables;

		[SerializeField][Tooltip("An instance. Can begin disabled.")]
		private MenuCursor menuCursor								= null;

		[SerializeField] private Camera myCamera					= null;
		[SerializeField] private AudioPlayer musPlayer				= null;
		[SerializeField] private AudioPlayer sfxUnfurl				= null;
		
		[SerializeField] private GameObject brochureRack			= null;

		private Coroutine currentHighlightAnimation					= null;

		protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles) {}
		
		public override void OnSceneEnter() {
			base.OnSceneEnter();
			Initialize();
		}

		private void Initialize() {
			// Copied so removing variations below leaves the save data's own list untouched.
			List<MinigameDataSet.MinigameDataEntry> unlockedMinigames = new List<MinigameDataSet.MinigameDataEntry>(core.Game.Instance.Save.saveData.MinigameList.Minigames);
			List<MinigameDataSet.MinigameDataEntry> unlockedVariations = new List<MinigameDataSet.MinigameDataEntry>();

			// Variations are listed only when this save flag equals 1; otherwise they are just
			// dropped from the base list.
			bool showNewVariations = core.Game.Instance.Save.TryGetFlag("HasSeenMinigameUnlock") == 1;

			// Walking backwards keeps RemoveAt from shifting unvisited entries, and Insert(0, ...)
			// restores the original order among the collected variations.
			for (int i = unlockedMinigames.Count - 1; i >= 0; i--) {
				if (unlockedMinigames[i].IsVariation) {
					if (showNewVariations) {
						unlockedVariations.Insert(0, unlockedMinigames[i]);
					}
					
					unlockedMinigames.RemoveAt(i);
				}
			}

			unlockedMinigames = unlockedMinigames
				.OrderBy((mds) => TextByLanguage.Get(mds.DisplayName))
				.ToList();
			
			unlockedVariations = unlockedVariations
				.OrderBy((mds) => TextByLanguage.Get(mds.DisplayName))
				.ToList();
			
			// Added after sorting so Quit always ends the base list, which the texture choice
			// below relies on.
			unlockedMinigames.Add(new MinigameDataSet.MinigameDataEntry("Quit", "PauseMenu_Quit", "PauseMenu_Quit", "Quit", 0, false, false));
			minigameSelectables = new List<SelectableCallback>();
			
			// Base brochures fill three rows: 8 entries give ceil(8/3) = 3 per row, so rows of 3,
			// 3 and 2.
			int numBrochuresPerRow = (int)Mathf.Ceil(unlockedMinigames.Count / 3.0f);
			float brochureRackPosX = brochureRack.transform.position.x;
			
			for (int i = 0; i < unlockedMinigames.Count; i++) {
				string texturePath = (i < unlockedMinigames.Count - 1) ? string.Format("Minigame/{0}/FreeplayPhoto", unlockedMinigames[i].SceneName) : "Board/Setup/flares";
				// Columns are spaced 3 units, centred on the rack, then shifted 3 left; with 3 per
				// row they sit at rack x - 6, - 3 and + 0.
				float xPos = brochureRackPosX + ((i % numBrochuresPerRow) * 3f - ((numBrochuresPerRow-1) * 3f / 2f)) - 3;
				PrepareBrochure(i, i, unlockedMinigames[i].SceneName, unlockedMinigames[i].FreeplayName, texturePath, numBrochuresPerRow, xPos);
			}
			
			int selectionIndexOffset = numBrochuresPerRow;
			
			numBrochuresPerRow = (int)Mathf.Ceil(unlockedVariations.Count / 3.0f);
			for (int i = 0; i < unlockedVariations.Count; i++) {
				string texturePath = string.Format("Minigame/{0}/FreeplayPhoto", unlockedVariations[i].SceneName);
				// The variation block is centred the same way but shifted 9.5 units right of the
				// rack.
				float xPos = brochureRackPosX + ((i % numBrochuresPerRow) * 3f - ((numBrochuresPerRow-1) * 3f / 2f)) + (3*3f) + .5f;

				int yPos = i / numBrochuresPerRow;

				// Places each variation right after the base row it shares. With 8 base entries
				// (offset 3) and 4 variations (2 per row): v0 goes to min(3,8)+0 = 3, v1 to 4; v2
				// goes to min(6,8)+2 = 8, v3 to 9, after base row 1 now at 5–7. Inserts must run
				// in ascending i for this to hold.
				var selectableIndex = Mathf.Min((yPos+1)*selectionIndexOffset, unlockedMinigames.Count)+i;

				PrepareBrochure(i, selectableIndex, unlockedVariations[i].SceneName, unlockedVariations[i].FreeplayName, texturePath, numBrochuresPerRow, xPos);				
			}

			SelectableBase.NeighborSelectablesInGrid(minigameSelectables.ToArray(), Vector3.right, Vector3.up, 15);
			menuCursor.gameObject.SetActive(true);
			menuCursor.Initialize(core.Game.Instance.MenuPlayer, null, minigameSelectables[0], false, null);
			musPlayer.Play();
		}

		/// <summary>
		/// index and numBrochuresPerRow give the row within its own group; selectableOrderIndex is
		/// only the position in minigameSelectables.
		/// </summary>
		private void PrepareBrochure(int index, int selectableOrderIndex, string sceneName, string displayName, string texturePath, int numBrochuresPerRow, float xPos) {
			int yPos = (index / numBrochuresPerRow);
			// Each row sits 2 units lower and 0.2 further toward negative z: row 0 at y 1, z 0.2;
			// row 2 at y -3, z -0.2.
			Vector3 position = new Vector3(xPos, 1 - (yPos * 2f), 0.2f - (yPos * 0.2f));

			GameObject brochureHolder = ResourceLoader.Clone(brochurePrefab, brochureContainer);
			MinigameFreeplayBrochure brochure = brochureHolder.GetComponentInChildrenOrThrow<MinigameFreeplayBrochure>();
			// Entries with an empty scene name only re-show the cursor when selected.
			brochure.Initialize(position, !string.IsNullOrEmpty(sceneName) ? OnMinigameSelected : 
				new SelectableCallback.OnSelectCallback((select,cursor, __) => cursor.gameObject.SetActive(true)), 
				null, null, null, sceneName
				);

			minigameSelectables.Insert(selectableOrderIndex, brochure);
			Text text = brochureHolder.GetComponentInChildrenOrThrow<Text>();
			text.text = displayName;
			SkinnedMeshRenderer meshRend = brochureHolder.GetComponentInChildren<SkinnedMeshRenderer>();
			// Renderer.materials returns an array copy, so the edited array is assigned back
			// whole; only slot 0 gets the photo texture.
			Material mat = new Material(meshRend.materials[0]);
			mat.mainTexture = ResourceLoader.Get<Texture>(texturePath);
			Material[] allMats = meshRend.materials;
			allMats[0] = mat;
			meshRend.materials = allMats;
		}
		
		/// <summary>
		/// Steps run in order: rise 20 units, reposition, fly in front of the camera, wait, open
		/// with a sound, wait, then push toward the camera and change scene. The first scene name
		/// argument is the target.
		/// </summary>
		private void OnMinigameSelected(SelectableBase brochure, MenuCursor alsoIgnored, params string[] minigameSceneName) {
			this.StartCoroutineSequence(
				brochure.transform.LerpPosition(brochure.transform.position + new Vector3(0, 20, 0), true, 0.6f, false, CoroutineLerps.Quadratic, 
					() => brochure.transform.position = brochure.transform.position.MultiplyBy(0, 1, 0)
					),
				brochure.transform.LerpPosition(new Vector3(0, myCamera.transform.position.y, myCamera.transform.position.z * 0.3f), true, 0.6f, false, CoroutineLerps.QuadraticReverse, null),
				Coroutines.DoIn(0.4f, () => { 
					brochure.GetComponentInChildren<Animator>().SetTrigger("Open");
					sfxUnfurl.Play();
				}),
				Coroutines.DoIn(0.4f),
				brochure.transform.LerpPosition(new Vector3(0, 0, myCamera.transform.position.z * 0.95f), true, 1.2f, false, null, () => DoSceneChange(minigameSceneName[0]))
				);

			// Called at once, so the 2-second music fade overlaps the animation rather than
			// following it.
			musPlayer.Stop(false, 2.0f);
		}

		private void DoSceneChange(string minigameSceneName) {
			GameObject fadeToBlack = ResourceLoader.Instantiate("Shared/SceneTransitions/Fade", true);
			FadeController controller = fadeToBlack.GetComponentOrThrow<FadeController>();
			controller.Initialize(() => { }, null);

			// Quit returns to the previous scene, leaves the minigame-only board state, reloads
			// the save from disk except its flags, and queues a save.
			if (minigameSceneName.Equals("Quit")) {
				core.Game.Instance.SceneChanger.ReturnToPreviousScene();
				core.Game.Instance.Save.saveData.Board.SetNoMoreMinigameOnlyState();
				core.Game.Instance.Save.ReloadFromFileExceptFlags();
				core.Game.Instance.Save.RequestSave();
			} else {
				// A negative build index means the scene is not in the build settings, so only an
				// error is logged and no scene change is requested.
				if (SceneUtility.GetBuildIndexByScenePath("Scenes/Minigame/" + minigameSceneName) < 0) {
					core.Logger.Error("Could not find minigame scene named " + minigameSceneName);
				} else {
					core.Game.Instance.SceneChanger.DoSceneChange("Scenes/Minigame/" + minigameSceneName, true);
				}
			}
		}
	}
}
