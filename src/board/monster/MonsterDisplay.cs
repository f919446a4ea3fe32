/*
 * Shows one monster's card and keeps its goal icons in step with its goal state. Initialize builds
 * the card. RefreshUi treats a stamp texture as the sign of a met goal and passes newly met goals
 * to AnimateCheckOff. AnimateCheckOff expands the card, lets the player pick among ambiguous goals
 * through DoAmbiguityPrompt, stamps each icon and condenses the card again. A goal is ambiguous
 * when its visited location carries the indicateAmbiguity_c marker, and ForcedAmbiguityChoice can
 * settle it without a prompt. RunTurnEndAnimation either sends a fully satisfied monster away or
 * drains its happiness.
 */
using audio;
using core;
using shared;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace board.monster
{
    /// <summary>
    /// This displays the monster and its goals. Implements a bunch of display logic and some interactive logic - for example, 
    /// in cases where a monster has goals that might have been met by landing on a location, this interacts with the player 
    /// and forces said player to decide which goal should be met.
    /// 
    /// Probably the most complexed thing here is the logic used to toggle collapse / expanded  views, and the knowledge of 
    /// what looks correct where, particularly for the grids show information about a monster's goals. 
    /// </summary>
    public class MonsterDisplay : MonoBehaviour
    {
        #region UI and animation fields

        [SerializeField]
        private Text nameOutput;
        
        [SerializeField]
        private RawImage iconOutput;
        
        [SerializeField]
        private Text happinessOutput;
        
        [SerializeField, Tooltip("The background, which should be a grid to be recolored.")]
        private RawImage gridBG;
        /// <summary>
        /// A 2 or 3 is appended to pick the background for two goals or for more than two.
        /// </summary>
        private const string gridBGPrefix_c = "Monster/shared/MonsterDisplayBG_";

        [SerializeField, Tooltip("In this will be placed icons, each representing one part of the part of the card showing the monster's goals - a checkbox, and arrow, etc.")]
        private GridLayoutGroup goalIconContainer;

        [SerializeField, Tooltip("Help text displayed only when a player needs to resolve an ambiguity at a location.")]
        private GameObject ambiguityPrompt;

        /// <summary>
        /// One icon per goal, in goal order, so goalIcons[i] shows goal i.
        /// </summary>
        private List<RawImage> goalIcons = new List<RawImage>();

        private const string ambiguityCursorResourcesPath_c = "Monster/shared/AmbiguityCursor";

        /// <summary>
        /// Its condenseSpeed float gives the play direction: 1 runs state 0 forward into the
        /// condensed view, -1 runs it backward into the expanded one.
        /// </summary>
        [SerializeField]
        private Animator condenseStateAnimator;
        [SerializeField]
        private AudioPlayer sfxStamped;

        /// <summary>
        /// May be left unset; Initialize passes the monster on only when it is present.
        /// </summary>
        [SerializeField, Tooltip("This will handle the monster leaving once they're happy.")]
        private MonsterDisplayEnder monsterDisplayEnder;
        #endregion

        //public so other code can mark a visited location as ambiguous
        public const string indicateAmbiguity_c = "<PROMPT>";
        public MonsterInstanceData myMonster { get; private set; }
        /// <summary>
        /// Index of the goal that settles an ambiguity without a prompt; -1, set by Initialize,
        /// means the player is asked.
        /// </summary>
        public int ForcedAmbiguityChoice { get; set; }

        /// <summary>
        /// Must run before RefreshUi or RunTurnEndAnimation, which read myMonster and the icons
        /// that PrepareUi creates.
        /// </summary>
        public void Initialize(MonsterInstanceData myMonster, bool shouldStartCondensed)
        {
            this.myMonster = myMonster;

            if(monsterDisplayEnder != null)
            {
                monsterDisplayEnder.Initialize(myMonster);
            }
            ForcedAmbiguityChoice = -1;

            PrepareUi();
            AnimateCondenseState(shouldStartCondensed);
        }

        private void PrepareUi()
        {
            nameOutput.text = myMonster.Name;
            iconOutput.texture = ResourceLoader.Get<Texture2D>(myMonster.IconResourcesPath());
            happinessOutput.text = myMonster.CurrentHappiness.ToString();
            ambiguityPrompt.SetActive(false);
            var gridBGSource = ResourceLoader.Get<Texture2D>(string.Format("{0}{1}", gridBGPrefix_c, myMonster.SharedData.TypesToScore.Count > 2 ? 3 : 2));
            Color32 color1, color2, color3;
            myMonster.GetColorsForGoals(out color1, out color2, out color3);
            // Goal colors that match are darkened by 16 per channel so the grid sections stay
            // distinct; the last check sees color3 after any darkening from the second.
            if (color1.EqualsColor(color2, true))
            {
                color2 = color2.AddTo(-16,-16,-16);
            }
            if (color1.EqualsColor(color3, true))
            {
                color3 = color3.AddTo(-16, -16, -16);
            }
            if (color2.EqualsColor(color3, true))
            {
                color3 = color3.AddTo(-16, -16, -16);
            }
            gridBG.texture = gridBGSource.GetRecoloredSections(color1, color2, color3);
            // Runs from the last goal down and inserts each icon at the front, so goalIcons ends
            // up in goal order.
            for (int goalInd = myMonster.SharedData.TypesToScore.Count - 1; goalInd >= 0; goalInd--)
            {
                GameObject iconObj = ResourceLoader.Instantiate("Monster/shared/CheckboxPrefab", true, goalIconContainer.transform, false, null);
                var icon = iconObj.GetComponentInChildren<RawImage>();
                goalIcons.Insert(0, icon);
                // An empty GoalsMet means nothing is met yet, so each goal shows its type icon;
                // otherwise a met goal shows the stamp of the location that met it.
                if (myMonster.GoalsMet.Count == 0 || !myMonster.GoalsMet[goalInd])
                {
                    Type.SetTypeIcon(icon, myMonster.SharedData.TypesToScore[goalInd]);
                }
                else
                {
                    icon.texture = LocationData.GetLocationStamp(myMonster.VisitedLocations[goalInd]);
                }
            }
        }

        /// <summary>
        /// A met goal whose icon isn't yet a stamp is queued for stamping, or for the prompt if it
        /// is ambiguous and no choice is forced. An unmet goal still showing a stamp goes back to
        /// its type icon. goalIconsToCheckOff and stampsToUse stay parallel, one stamp per icon.
        /// </summary>
        public IEnumerator RefreshUi(Callbacks.Void onAnimationsComplete, Callbacks.VBool onAmbiguityState, int playerIndex)
        {
            happinessOutput.text = myMonster.CurrentHappiness.ToString();
            List<RawImage> goalIconsToCheckOff = new List<RawImage>();
            List<int> possibleCheckOffs = new List<int>();
            List<Texture2D> stampsToUse = new List<Texture2D>();
            for (int goalInd = 0; goalInd < myMonster.GoalsMet.Count; goalInd++)
            {
                if (myMonster.GoalsMet[goalInd] && DoesIconMatchState(goalIcons[goalInd], false))
                {
                    if (myMonster.VisitedLocations[goalInd].Contains(indicateAmbiguity_c))
                    { 
                        if (ForcedAmbiguityChoice < 0)
                        {
                            possibleCheckOffs.Add(goalInd);
                        }
                        else
                        {
                            // A forced choice past the last goal falls back to goal 0, e.g. 5 with
                            // three goals becomes 0.
                            if (ForcedAmbiguityChoice >= myMonster.GoalsMet.Count)
                            {
                                ForcedAmbiguityChoice = 0;
                            }
                            // The forced goal keeps its location with the marker stripped; any
                            // other ambiguous goal is unmet again and its location cleared.
                            if (goalInd == ForcedAmbiguityChoice)
                            {
                                myMonster.VisitedLocations[goalInd] = myMonster.VisitedLocations[goalInd].Replace(indicateAmbiguity_c, string.Empty);
                                goalIconsToCheckOff.Add(goalIcons[goalInd]);
                                stampsToUse.Add(LocationData.GetLocationStamp(myMonster.VisitedLocations[goalInd]));
                            }
                            else
                            {
                                myMonster.GoalsMet[goalInd] = false;
                                myMonster.VisitedLocations[goalInd] = null;
                            }
                        }
                    }
                    else
                    {
                        goalIconsToCheckOff.Add(goalIcons[goalInd]);
                        stampsToUse.Add(LocationData.GetLocationStamp(myMonster.VisitedLocations[goalInd]));
                    }
                }
                else if (!myMonster.GoalsMet[goalInd] && DoesIconMatchState(goalIcons[goalInd], true))
                {
                    Type.SetTypeIcon(goalIcons[goalInd], myMonster.SharedData.TypesToScore[goalInd]);
                }
            }
            if (goalIconsToCheckOff.Count > 0 || possibleCheckOffs.Count > 0)
            {
                yield return StartCoroutine(AnimateCheckOff(goalIconsToCheckOff, possibleCheckOffs, stampsToUse, onAmbiguityState, playerIndex));
            }
            // Called whether or not anything animated.
            if (onAnimationsComplete != null)
            {
                onAnimationsComplete();
            }
        }

        /// <summary>
        /// An icon counts as stamped when its texture name contains "Stamp", so stamp textures must
        /// be named that way.
        /// </summary>
        private static bool DoesIconMatchState(RawImage icon, bool state)
        {
            return icon.texture.name.Contains("Stamp") == state;
        }

        private IEnumerator AnimateCheckOff(IList<RawImage> iconTargets, IList<int> possibleIconTargets, IList<Texture2D> stampsToUse, Callbacks.VBool onAmbiguityState, int playerIndex)
        {
            // Expands the card by playing the condense state backward from its end, then waits
            // until it reaches the start.
            yield return new WaitForSeconds(0.15f);
            condenseStateAnimator.SetFloat("condenseSpeed", -1);
            condenseStateAnimator.Play(0, 0, 1f);
            //put this toward the front so it covers others
            GetComponentInParent<MonsterDisplayContainer>().transform.SetAsLastSibling();
            while (condenseStateAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0)
            {
                yield return null;
            }
            //if any possible, need to prompt which they want to use
            if (possibleIconTargets.Count > 0)
            {
                if (onAmbiguityState != null)
                {
                    onAmbiguityState(true);
                }
                // The prompt appends the chosen icon and its stamp to iconTargets and stampsToUse,
                // so it must finish before the stamping loop reads them.
                yield return DoAmbiguityPrompt(iconTargets, possibleIconTargets, stampsToUse, playerIndex);
                if (onAmbiguityState != null)
                {
                    onAmbiguityState(false);
                }
            }
            // Stamps icons one at a time: the sound plays, and the icon jumps to 1.5 times its
            // scale and shrinks back over 0.6 seconds.
            for (int achievedGoalsInd = 0; achievedGoalsInd < iconTargets.Count; achievedGoalsInd++)
            {
                var iconTarget = iconTargets[achievedGoalsInd];
                yield return new WaitForSeconds(0.15f);
                sfxStamped.PlayIfNotAlready();
                iconTarget.texture = stampsToUse[achievedGoalsInd];
                var originalScale = iconTarget.transform.localScale;
                iconTarget.transform.localScale = originalScale * 1.5f;
                yield return StartCoroutine(Coroutines.LerpScale(iconTarget.transform, originalScale, 0.6f, CoroutineLerps.Linear));
                yield return new WaitForSeconds(0.15f);
            }
            // Condenses the card again and waits for the animation to end before the caller
            // continues.
            condenseStateAnimator.SetFloat("condenseSpeed", 1);
            condenseStateAnimator.Play(0, 0, 0f);
            while (condenseStateAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Makes each candidate icon selectable and links every pair as neighbors so the cursor can
        /// reach any of them, then waits until one is chosen.
        /// </summary>
        private IEnumerator DoAmbiguityPrompt(IList<RawImage> iconTargets, IList<int> possibleIconTargets, IList<Texture2D> stampsToUse, int playerIndex)
        {
            ambiguityPrompt.SetActive(true);
            int selectedPossibleIndex = -1;
            List<ui.SelectableCallback> selectables = new List<ui.SelectableCallback>();
            for (int possibleInd = 0; possibleInd < possibleIconTargets.Count; possibleInd++)
            {
                // A per-iteration copy is needed because all iterations of a C# for loop share one
                // variable, so every delegate would otherwise see its final value.
                int possibleInd2 = possibleInd;
                var newSelectable = goalIcons[possibleIconTargets[possibleInd2]].gameObject.AddComponent<ui.SelectableCallback>();
                newSelectable.Initialize(delegate
                {
                    selectedPossibleIndex = possibleInd2;
                });
                for(int selInd = 0; selInd < selectables.Count; selInd++)
                {
                    selectables[selInd].AddNeighbor(newSelectable);
                    newSelectable.AddNeighbor(selectables[selInd]);
                }
                selectables.Add(newSelectable);
            }
            var cursorObj = ResourceLoader.Instantiate(ambiguityCursorResourcesPath_c, true, transform, false, null);
            var cursor = cursorObj.GetComponentOrThrow<ui.MenuCursor>();
            // Kept inactive through the 0.4 second wait, then activated on the first candidate and
            // driven by the player at playerIndex.
            cursor.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.4f);
            //turning active on will stop any animations in progress on the cursor.
            cursor.gameObject.SetActive(true);
            cursor.Initialize(Game.Instance.CurrentPlayers[playerIndex], null, selectables[0], false, null, true);

            // Polls each frame; only a selectable's callback sets selectedPossibleIndex.
            while(selectedPossibleIndex < 0)
            {
                yield return null;
            }
            // Maps the pick from the candidate list back to the goal index.
            int selectedActualIndex = possibleIconTargets[selectedPossibleIndex];
            // The chosen goal keeps its location with the marker stripped, so the visit counts
            // toward that goal alone.
            myMonster.VisitedLocations[selectedActualIndex] = myMonster.VisitedLocations[selectedActualIndex].Replace(indicateAmbiguity_c, string.Empty);
            //fail any other goals the player could have gotten to
            for (int goalInd = 0; goalInd < myMonster.GoalsMet.Count; goalInd++)
            {
                if(goalInd == selectedActualIndex)
                {
                    continue;
                }
                if(myMonster.VisitedLocations[goalInd] != null && myMonster.VisitedLocations[goalInd].Contains(indicateAmbiguity_c))
                {
                    myMonster.GoalsMet[goalInd] = false;
                    myMonster.VisitedLocations[goalInd] = null;
                }
            }

            iconTargets.Add(goalIcons[selectedActualIndex]);
            stampsToUse.Add(LocationData.GetLocationStamp(myMonster.VisitedLocations[selectedActualIndex]));
            // Removes only the SelectableCallback components; the icons stay.
            for(int selInd = selectables.Count - 1; selInd >= 0; selInd--)
            {
                Destroy(selectables[selInd]);
            }
            ambiguityPrompt.SetActive(false);
        }

        /// <summary>
        /// Condensing plays state 0 forward from its start; expanding plays it backward from its
        /// end.
        /// </summary>
        public void AnimateCondenseState(bool shouldBeCondensed)
        {
            condenseStateAnimator.SetFloat("condenseSpeed", shouldBeCondensed ? 1 : -1);
            condenseStateAnimator.Play(0, 0, shouldBeCondensed ? 0 : 1);
        }

        public bool HasCompleted()
        {
            return myMonster.HaveGoalsAllBeenMet;
        }

        /// <summary>
        /// A monster with every goal met swaps to its "Happy" icon and gets the isLeaving flag.
        /// Otherwise happiness above 1 is drained with a red "-1" popup, so a monster at 1 is left
        /// unchanged.
        /// </summary>
        public void RunTurnEndAnimation()
        {
            if(myMonster.HaveGoalsAllBeenMet)
            {
                iconOutput.texture = ResourceLoader.Get<Texture2D>(myMonster.IconResourcesPath() + "Happy");
                condenseStateAnimator.SetBool("isLeaving", true);
                GetComponentInChildren<ParticleSystem>().Play();
            }
            else if(myMonster.CurrentHappiness > 1)
            {
                ui.TextPopOutThenFade.Factory.CreateUI(happinessOutput.GetComponent<RectTransform>(), Vector3.zero, Vector3.up * 2f, 3.5f, "-1", 
                    new ui.TextPopOutThenFade.Factory.ColorText(new Color(1, 0.2f, 0.2f)),
                    new ui.TextPopOutThenFade.Factory.ApplyDrag(5.0f),
                    new ui.TextPopOutThenFade.Factory.ScaleForRectTransformParent(12f));

                myMonster.DrainHappiness();
                happinessOutput.text = myMonster.CurrentHappiness.ToString();
            }
        }
    }
}
