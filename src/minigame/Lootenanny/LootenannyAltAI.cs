/*
 * Drives a computer-controlled player in the Lootenanny round by setting stick and button values
 * on each update. At round start, OnNewRound takes over the card list, and EvaluateCards builds a
 * plan: a stack of cards to collect. The plan comes from strategies chosen by difficulty, and the
 * TryPreppingForBonus and wrap helpers feed their picks into the static ObtainTargets, which
 * fills, orders and pushes the final list. While registered with the game updater, OnUpdate pops
 * targets, waits a think time, steers toward each target and presses A when close enough,
 * retargeting when a card is taken or a chase runs too long. The plan stack, the card list and the
 * round and disposal flags are shared by all of these, so OnNewRound must run before updates
 * begin, and OnEndRound or Dispose stops them.
 */
using input.ai;
using player;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using time;
using UnityEngine;

namespace minigame.Lootenanny
{
    /// <summary>
    /// An AI input state for one player; SetPlayer must be called before OnNewRound, because
    /// planning and retargeting read the controlling player's difficulty.
    /// </summary>
    public class LootenannyAltAI : State
    {
        /// <summary>
        /// Cards the AI chooses from; after OnNewRound this is the caller's own list object, not a
        /// copy.
        /// </summary>
        private List<LootenannyAltCard> currentCards = new List<LootenannyAltCard>();
        /// <summary>
        /// The planned picks; the top of the stack is the next card the AI goes for.
        /// </summary>
        private Stack<LootenannyAltCard> currentTargets = new Stack<LootenannyAltCard>();

        private PlayerProfile controllingPlayer;

        /// <summary>
        /// Upper bound of the pause before chasing a newly popped target, set by difficulty in
        /// SetPlayer.
        /// </summary>
        private float thinkTimeMax;
        private float thinkTimer;

        private LootenannyAltPlayer playerObject;

        /// <summary>
        /// Card being chased right now; null means the next update pops from the plan or falls back
        /// to a random bun.
        /// </summary>
        private LootenannyAltCard currentTarget;
        /// <summary>
        /// Seconds spent chasing the current target; once it exceeds targetTimeoutMax_c, OnUpdate
        /// picks a new target.
        /// </summary>
        private float currentTargetTimeout;
        private const float targetTimeoutMax_c = 4.4f;

        /// <summary>
        /// Seconds left before the AI first acts in a round; any negative value means the delay is
        /// over.
        /// </summary>
        private float initialDelay;

        /// <summary>
        /// Wait after pressing A on a bun; a value of zero or less means no check is pending.
        /// </summary>
        private float bunCheckTimer = -1;

        /// <summary>
        /// True between OnNewRound and OnEndRound; Undispose reads it to decide whether to register
        /// for updates again.
        /// </summary>
        private bool isInRound;
        /// <summary>
        /// Guards Dispose and Undispose so each runs its body only once per change of state.
        /// </summary>
        private bool hasBeenDisposed;

        public LootenannyAltAI() : base()
        {

        }

        public void SetPlayer(PlayerProfile controllingPlayer, LootenannyAltPlayer playerObject)
        {
            this.controllingPlayer = controllingPlayer;
            this.playerObject = playerObject;
            // Hard gives 0.75 s, Medium 1.75 s, and any other type 3 s; OnUpdate draws the actual
            // pause from half this value up to the full value.
            this.thinkTimeMax = controllingPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Hard ? 0.75f :
                controllingPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Medium ? 1.75f : 3f;
        }

        /// <summary>
        /// The finalizer routes through Dispose so the update callback is removed if the object is
        /// collected without an explicit Dispose.
        /// </summary>
        ~LootenannyAltAI()
        {
            Dispose();
        }

        /// <summary>
        /// Runs base disposal and unregisters OnUpdate, then sets the flag so a second call, for
        /// example from the finalizer, does nothing.
        /// </summary>
        public override void Dispose()
        {
            if (!hasBeenDisposed)
            {
                base.Dispose();
                core.Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
                hasBeenDisposed = true;
            }
        }

        /// <summary>
        /// Restores base state, but resumes updates only when a round is in progress, so an AI
        /// revived between rounds stays idle.
        /// </summary>
        public override void Undispose()
        {
            if (hasBeenDisposed)
            {
                base.Undispose();
                if (isInRound)
                {
                    core.Game.Instance.Updater.RegisterForUpdate(OnUpdate);
                }
                hasBeenDisposed = false;
            }
        }

        public void OnNewRound(List<LootenannyAltCard> currentCards, params LootenannyAltCard[] previouslyChosenCards)
        {
            // The list held until now is emptied before the new one is adopted, so a list passed
            // in an earlier round is cleared at this point.
            this.currentCards.Clear();
            this.currentCards = currentCards;
            // The plan is built before OnUpdate is registered, so the first update already has
            // targets to pop.
            EvaluateCards(previouslyChosenCards);
            core.Game.Instance.Updater.RegisterForUpdate(OnUpdate);
            hasBeenDisposed = false;
            isInRound = true;
            bunCheckTimer = -1;
            // Every round starts with a pause of 1.25 to 2 seconds, so the AI does not move on the
            // first frame.
            initialDelay = core.Random.Range(1.25f, 2f);
        }

        /// <summary>
        /// Returns early when no round is active, so repeated calls unregister OnUpdate only once.
        /// </summary>
        public void OnEndRound()
        {
            if (!isInRound)
            {
                return;
            }
            isInRound = false;
            core.Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
        }

        /// <summary>
        /// Dropping both the target and the plan makes the next update choose a random unchosen
        /// bun, which steers the AI toward finishing.
        /// </summary>
        public void OnRoundAlmostOver()
        {
            currentTarget = null;
            currentTargets.Clear();
        }

        /// <summary>
        /// Runs each frame while registered. It returns early while any delay is active, then
        /// chooses or repairs the target, and finally either moves toward it or confirms it.
        /// </summary>
        public void OnUpdate(float dt)
        {
            // Inputs are cleared on every update, so a button press lasts one update and movement
            // stops unless it is set again below.
            isAButtonHit = false;
            isBButtonHit = false;
            verticalInput = 0f;
            horizontalInput = 0f;

            // Once the delay passes zero it stays negative, so this block stops affecting later
            // updates.
            if (initialDelay >= 0)
            {
                initialDelay -= dt;
                if (initialDelay >= 0)
                {
                    return;
                }
            }

            // After a bun is confirmed, the AI waits 0.2 s and then checks whether the player
            // still takes input; if not, it ends its own round.
            if (bunCheckTimer > 0)
            {
                bunCheckTimer -= dt;
                if (bunCheckTimer > 0)
                { 
                    return;
                }
                else if (!playerObject.IsInputEnabled)
                {
                    OnEndRound();
                    return;
                }
            }

            // With 20 or fewer cards in the list, it is replaced by every LootenannyAltCard found
            // in the scene; the Clear also empties the list object the caller passed in.
            if (currentCards.Count <= 20)
            {
                currentCards.Clear();
                currentCards = new List<LootenannyAltCard>(UnityEngine.Object.FindObjectsOfType<LootenannyAltCard>());
            }

            // With no target and an empty plan, the AI heads for a random unchosen bun. This
            // happens after OnRoundAlmostOver or once the planned picks run out.
            if (currentTarget == null && currentTargets.Count == 0)
            {
                List<LootenannyAltCard> availableBuns = currentCards.Where(card => !card.HasBeenChosen && card.IsBun).ToList();
                currentTarget = availableBuns[core.Random.Range(0, availableBuns.Count)];
            }

            // A popped target gets a fresh think pause; for Medium, for example, it is drawn from
            // 0.875 to 1.75 s.
            if (currentTarget == null)
            {
                currentTarget = currentTargets.Pop();
                thinkTimer = core.Random.Range(thinkTimeMax / 2, thinkTimeMax);
            }

            // Repeats until the target is unchosen. The timeout is reset on entry, so after the
            // first pass only an already chosen card keeps the loop going.
            while (currentTarget.HasBeenChosen || currentTargetTimeout > targetTimeoutMax_c)
            {
                currentTargetTimeout = 0;
                // Easy swaps a non-bun for any card in the list, chosen or not, and relies on the
                // loop to draw again if that card is taken.
                if (controllingPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Easy)
                {
                    // Just go pick something randomly
                    if (!currentTarget.IsBun)
                    {
                        currentTarget = currentCards[core.Random.Range(0, currentCards.Count)];
                    }
                    else
                    {
                        List<LootenannyAltCard> availableBuns = currentCards.Where(card => !card.HasBeenChosen && card.IsBun).ToList();
                        currentTarget = availableBuns[core.Random.Range(0, availableBuns.Count)];
                    }
                }
                else
                {
                    //If it's a bun
                    if (currentTarget.IsBun)
                    {
                        //Find a new bun
                        List<LootenannyAltCard> availableBuns = currentCards.Where(card => !card.HasBeenChosen && card.IsBun).ToList();
                        currentTarget = availableBuns[core.Random.Range(0, availableBuns.Count)];
                    }
                    //Else if there's other cards with the same name...
                    else
                    {
                        // Other difficulties look first for an unchosen card with the same name as
                        // the lost target, then for one with the same effect method, and only then
                        // for any other card.
                        IEnumerable<LootenannyAltCard> otherCardsWithMatchingName = currentCards.Where(card => card.MyData.Name.Equals(currentTarget.MyData.Name) && !card.Equals(currentTarget) && !card.HasBeenChosen);
                        if (otherCardsWithMatchingName.Count() > 0)
                        {
                            //Pick from those
                            currentTarget = otherCardsWithMatchingName.ElementAt(core.Random.Range(0, otherCardsWithMatchingName.Count()));
                        }
                        else
                        {
                            //Else if there's other cards with the same effect...
                            IEnumerable<LootenannyAltCard> otherCardsWithMatchingEffect = currentCards.Where(card => card.MyData.EffectMethodName.Equals(currentTarget.MyData.EffectMethodName) && !card.Equals(currentTarget) && !card.HasBeenChosen);
                            if (otherCardsWithMatchingEffect.Count() > 0)
                            {
                                //Pick from those
                                currentTarget = otherCardsWithMatchingEffect.ElementAt(core.Random.Range(0, otherCardsWithMatchingEffect.Count()));
                            }
                            //Else
                            else
                            {
                                //Pick a non-bun
                                IEnumerable<LootenannyAltCard> nonBun = currentCards.Where(card => !card.IsBun && !card.Equals(currentTarget) && !card.HasBeenChosen);
                                // This pool holds only unchosen cards. When no non-bun is left,
                                // an unchosen bun is picked instead.
                                if (nonBun.Count() == 0)
                                {
                                    nonBun = currentCards.Where(card => card.IsBun && !card.HasBeenChosen);
                                }
                                currentTarget = nonBun.ElementAt(core.Random.Range(0, nonBun.Count()));
                            }
                        }
                    }
                }
            }

            // The think pause is counted down before the chase timeout, so thinking time does not
            // count toward the 4.4 s limit.
            if (thinkTimer > 0)
            {
                thinkTimer -= dt;
                return;
            }

            currentTargetTimeout += dt;

            // The raw offset is used as stick input, so the stick value grows with distance and is
            // not normalized here.
            Vector3 difVec = currentTarget.transform.position - playerObject.transform.position;
            //If it's too far, run
            if (difVec.magnitude > 0.75f)
            {
                horizontalInput = difVec.x;
                verticalInput = difVec.y;
            }
            //Else confirm
            else
            {
                // Pressing A within 0.75 units confirms the card. Clearing the target lets the
                // next update pop the following plan entry and start a new think pause.
                isAButtonHit = true;
                if (currentTarget.IsBun)
                {
                    // Only buns start the input check, since choosing a bun is what can end the
                    // player's selection.
                    bunCheckTimer = 0.2f;
                }
                currentTarget = null;
                currentTargetTimeout = 0;
            }
        }

        /// <summary>
        /// Fills currentTargets for the round. Easy gets a loose random plan. Medium and Hard try
        /// shuffled strategies that collect cards in forceTheseCards, and ObtainTargets then
        /// completes and orders the plan, unless a wrap strategy has already pushed one.
        /// </summary>
        private void EvaluateCards(params LootenannyAltCard[] previouslyChosenCards)
        {
            if (controllingPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Easy)
            {
                currentTargets.Clear();

                //Pick a Patty to start off first
                List<LootenannyAltCard> good = currentCards.Where(card => card.MyData.Keywords.Contains("Patty")).ToList();
                // Easy's plan starts from one random card with the Patty keyword, then adds random
                // non-bun cards without preferring value.
                LootenannyAltCard firstCard = good[core.Random.Range(0, good.Count())];
                
                // The ingredient count comes from core.Random.Range with bounds 4 and 8.
                int numIngredients = core.Random.Range(4, 8);

                // Shuffling is on, so the patty is not always picked first.
                ObtainTargets(true, currentCards, currentTargets, numIngredients, false, firstCard);
            }
            else
            {
                currentTargets.Clear();

                // Each number selects one strategy in the loop below. Medium's set leaves out the
                // wrap and most name-combo strategies, and Hard's set leaves out strategy 3.
                List<int> decisionOrder = controllingPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Medium ?
                    new List<int>() { 0, 1, 2, 3, 4, 7, 10 } :
                    new List<int>() { 0, 1, 2, 4, 5, 6, 7, 8, 9, 10, 11};
                // Counts how many strategies are tried. With cards already chosen it is zero, so
                // no strategy runs and the plan is built from patty and random fillers only.
                int maximumUnseenChoices = previouslyChosenCards.Length > 0 ? 0 : controllingPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Hard ? 7 : 3;

                decisionOrder.Shuffle();

                // Passed on as the shuffle flag: Medium plans are shuffled, while Hard plans are
                // ordered by ValueWeight from highest to lowest.
                bool hasMadeOurPlan = controllingPlayer.inputSourceType != PlayerProfile.PlayerType.AI_Hard;

                List<LootenannyAltCard> forceTheseCards = new List<LootenannyAltCard>();

                // Seven cards per burger minus those already taken; for example, two previous
                // picks leave five to plan.
                int numIngredients = 7 - previouslyChosenCards.Length;

                if (controllingPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Hard)
                {
                    // Hard first locks in every card worth 18 or more. If there are more of those
                    // than slots, only the ones whose effect is Patty are kept, and the list is
                    // trimmed from the end to fit.
                    IEnumerable<LootenannyAltCard> goodCardsThisRun = currentCards.Where(card => card.MyData.ValueWeight >= 18);
                    if (goodCardsThisRun.Count() > numIngredients)
                    {
                        goodCardsThisRun = goodCardsThisRun.Where(good => good.MyData.EffectMethodName.Equals("Patty"));
                    }
                    forceTheseCards.AddRange(goodCardsThisRun);
                    while (forceTheseCards.Count > numIngredients)
                    {
                        forceTheseCards.RemoveAt(forceTheseCards.Count - 1);
                    }
                }

                // Strategies run in shuffled order. Each failed check continues to the next
                // strategy, and the first strategy that gets through ends the loop with break.
                for (int i = 0; i < maximumUnseenChoices; i++)
                {
                    // An exception inside a strategy is caught and the next strategy is tried; any
                    // cards it added to forceTheseCards before throwing stay there.
                    try
                    {
                        if (decisionOrder[i] == 0)
                        {
                            if (!TryPreppingForBonus_NOfSomething(2, 4, "Spicy", true, forceTheseCards))
                            {
                                continue;
                            }
                        }
                        else if (decisionOrder[i] == 1)
                        {
                            // Strategy 1 builds from cards lacking the NonVegan keyword, split
                            // into patties and non-bun, non-patty supporters.
                            IEnumerable<LootenannyAltCard> nonVeggieNonMeatSub = currentCards.Where(card => !card.MyData.Keywords.Contains("NonVegan") &&
                                card.MyData.Keywords.Contains("Patty"));
                            IEnumerable<LootenannyAltCard> nonVeggieNonMeatSubNonPattySupporters = currentCards.Where(card => !card.MyData.Keywords.Contains("NonVegan") &&
                                !card.MyData.Keywords.Contains("Patty") && !card.IsBun);

                            // First let's see if we have enough
                            if (nonVeggieNonMeatSub.Count() + nonVeggieNonMeatSubNonPattySupporters.Count() < numIngredients)
                            {
                                continue;
                            }

                            List<LootenannyAltCard> preferredIngredients_Filtered = nonVeggieNonMeatSub.OrderByDescending(mp => mp.MyData.ValueWeight).ToList();
                            List<LootenannyAltCard> preferredIngredients_Ranked = nonVeggieNonMeatSubNonPattySupporters.OrderByDescending(mr => mr.MyData.ValueWeight).ToList();

                            // Supporters fill from the current forced count up to numIngredients
                            // minus 2, indexing the ranked list at that same position. The last
                            // two slots get random patties; for example, with 7 slots and nothing
                            // forced, that is supporters 0 to 4 and then two patties.
                            int j = forceTheseCards.Count;
                            for (; j < numIngredients - 2; j++)
                            {
                                forceTheseCards.Add(preferredIngredients_Ranked[j]);
                            }
                            for (; j < numIngredients; j++)
                            {
                                forceTheseCards.Add(preferredIngredients_Filtered[core.Random.Range(0, preferredIngredients_Filtered.Count())]);
                            }
                        }
                        else if (decisionOrder[i] == 2)
                        {
                            // Strategy 2 is the same fill as strategy 1, but it excludes cards
                            // with the Veggie or MeatSubstitute keyword instead of those lacking
                            // NonVegan.
                            IEnumerable<LootenannyAltCard> nonVeggieNonMeatSub = currentCards.Where(card => !card.MyData.Keywords.Contains("Veggie") &&
                                !card.MyData.Keywords.Contains("MeatSubstitute") &&
                                card.MyData.Keywords.Contains("Patty"));
                            IEnumerable<LootenannyAltCard> nonVeggieNonMeatSubNonPattySupporters = currentCards.Where(card => !card.MyData.Keywords.Contains("Veggie") &&
                                !card.MyData.Keywords.Contains("MeatSubstitute") &&
                                !card.MyData.Keywords.Contains("Patty") && !card.IsBun);

                            if (nonVeggieNonMeatSub.Count() + nonVeggieNonMeatSubNonPattySupporters.Count() < numIngredients)
                            {
                                continue;
                            }

                            List<LootenannyAltCard> preferredIngredients_Filtered = nonVeggieNonMeatSub.OrderByDescending(mp => mp.MyData.ValueWeight).ToList();
                            List<LootenannyAltCard> preferredIngredients_Ranked = nonVeggieNonMeatSubNonPattySupporters.OrderByDescending(mr => mr.MyData.ValueWeight).ToList();

                            int j = forceTheseCards.Count;
                            for (; j < numIngredients - 2; j++)
                            {
                                forceTheseCards.Add(preferredIngredients_Ranked[j]);
                            }
                            for (; j < numIngredients; j++)
                            {
                                forceTheseCards.Add(preferredIngredients_Filtered[core.Random.Range(0, preferredIngredients_Filtered.Count)]);
                            }
                        }
                        else if (decisionOrder[i] == 3)
                        {
                            // Strategy 3 asks for exactly three cards with the Sauce keyword.
                            if (!TryPreppingForBonus_NOfSomething(3, 3, "Sauce", true, forceTheseCards))
                            {
                                continue;
                            }
                        }
                        else if (decisionOrder[i] == 4)
                        {
                            // Strategy 4 fills every slot with non-bun cards without the Messy
                            // keyword. If no card with the Patty effect landed among them, the
                            // entry at the last slot is replaced by the first non-Messy Patty
                            // card.
                            if (!TryPreppingForBonus_NOfSomething(numIngredients, numIngredients, "Messy", false, forceTheseCards))
                            {
                                continue;
                            }
                            //Just in case, make sure there's one patty
                            else if (forceTheseCards.Where(card => card.MyData.EffectMethodName.Equals("Patty")).Count() == 0)
                            {
                                forceTheseCards.RemoveAt(numIngredients - 1);
                                forceTheseCards.Add(currentCards.First(card => card.MyData.EffectMethodName.Equals("Patty") && !card.MyData.Keywords.Contains("Messy")));
                            }
                        }
                        else if (decisionOrder[i] == 5)
                        {
                            // Wrap strategies push directly onto the plan instead of into
                            // forceTheseCards, which later makes the AI skip the final
                            // ObtainTargets call.
                            if (!TryDoingBonus_Wraps(hasMadeOurPlan, numIngredients, "Burger_Lettuce"))
                            {
                                continue;
                            }
                        }
                        else if (decisionOrder[i] == 6)
                        {
                            if (!TryDoingBonus_Wraps(hasMadeOurPlan, numIngredients, "Burger_Bacon"))
                            {
                                continue;
                            }
                        }
                        else if (decisionOrder[i] == 7)
                        {
                            // Strategy 7 matches by keyword; strategies 8 to 11 match exact card
                            // names.
                            if (!TryPreppingForBonus_OneOfEach(forceTheseCards, true, "Pork", "Soy", "Spicy"))
                            {
                                continue;
                            }
                        }
                        else if (decisionOrder[i] == 8)
                        {
                            if (!TryPreppingForBonus_OneOfEach(forceTheseCards, false, "Burger_Bacon", "Burger_Lettuce", "Burger_Tomato", "Burger_Mayo"))
                            {
                                continue;
                            }
                        }
                        else if (decisionOrder[i] == 9)
                        {
                            if (!TryPreppingForBonus_OneOfEach(forceTheseCards, false, "Burger_Cod", "Burger_Fries", "Burger_Mayo"))
                            {
                                continue;
                            }
                        }
                        else if (decisionOrder[i] == 10)
                        {
                            if (!TryPreppingForBonus_OneOfEach(forceTheseCards, false, "Burger_Egg", "Burger_Chicken"))
                            {
                                continue;
                            }
                        }
                        else if (decisionOrder[i] == 11)
                        {
                            if (!TryPreppingForBonus_OneOfEach(forceTheseCards, false, "Burger_Egg", "Burger_Fries", "Burger_Bacon"))
                            {
                                continue;
                            }
                        }

                        //If we got here, we're able to do the previous stage just fine
                        break;
                    }
                    catch
                    {

                    }
                }

                //Just in case, make sure there's one patty
                bool hasOnePatty = forceTheseCards.Where(card => card.MyData.EffectMethodName.Equals("Patty")).Count() > 0;
                // A non-empty stack at this point can only come from a wrap strategy, which has
                // already pushed its complete plan.
                bool hasABun = currentTargets.Count > 0;
                if (!hasOnePatty)
                {
                    IEnumerable<LootenannyAltCard> goodCardsThisRun = currentCards.Where(card => card.MyData.Keywords.Contains("Patty"));
                    goodCardsThisRun = goodCardsThisRun.OrderByDescending(p => p.MyData.ValueWeight);
                    // A patty is drawn from the top half by value; for example, with 6 patty cards
                    // the index comes from Range(0, 3).
                    LootenannyAltCard ai = goodCardsThisRun.ElementAt(core.Random.Range(0, goodCardsThisRun.Count() / 2));
                    forceTheseCards.Add(ai);
                }
                if (!hasABun)
                {
                    // The forced cards seed the plan, and random fillers must be worth more than 8
                    // points.
                    ObtainTargets(hasMadeOurPlan, currentCards, currentTargets, numIngredients, true, forceTheseCards.ToArray());
                }
            }
        }

        /// <summary>
        /// Adds top-value cards so that forceTheseCards holds between minCount and maxCount cards
        /// that have the keyword, or that lack it when shouldHaveKeyword is false. The forced list
        /// never grows past 7 here. Returns false and adds nothing when there are too few
        /// candidates.
        /// </summary>
        private bool TryPreppingForBonus_NOfSomething(int minCount, int maxCount, string keyword, bool shouldHaveKeyword, List<LootenannyAltCard> forceTheseCards)
        {
            // In the lacking-keyword mode, buns are not counted, because they are not ingredients.
            int numCurrent = forceTheseCards.Where(card => shouldHaveKeyword ? card.MyData.Keywords.Contains(keyword) : 
                !card.MyData.Keywords.Contains(keyword) && !card.IsBun).Count();
            // In the lacking-keyword mode, one forced card that has the keyword already makes the
            // goal impossible.
            if (!shouldHaveKeyword)
            {
                int numDoNots = forceTheseCards.Where(card => card.MyData.Keywords.Contains(keyword)).Count();
                if (numDoNots > 0)
                {
                    return false;
                }
            }

            // Candidates exclude cards already forced; they are sorted by ValueWeight from highest
            // to lowest so the best ones are taken first.
            IEnumerable<LootenannyAltCard> remaining = shouldHaveKeyword ?
                currentCards.Where(card => card.MyData.Keywords.Contains(keyword) && !forceTheseCards.Contains(card)) :
                currentCards.Where(card => !card.MyData.Keywords.Contains(keyword) && !card.IsBun && !forceTheseCards.Contains(card));

            remaining = remaining.OrderByDescending(s => s.MyData.ValueWeight);
            List<LootenannyAltCard> remainingRanked = remaining.ToList();
            // Only the shortfall has to be available; for example, min 2 with 1 matching card
            // already forced needs just 1 candidate.
            if (remainingRanked.Count < minCount - numCurrent)
            {
                return false;
            }

            // For example, with Spicy and max 4, 1 forced match and 5 candidates, numWanted is 3;
            // if 5 cards are already forced, the cap of 7 lowers it to 2.
            int numWanted = System.Math.Min(maxCount - numCurrent, remainingRanked.Count);

            if (forceTheseCards.Count + numWanted > 7)
            {
                numWanted = 7 - forceTheseCards.Count;
            }
            for (int i = 0; i < numWanted; i++)
            {
                forceTheseCards.Add(remainingRanked[i]);
            }

            return true;
        }

        /// <summary>
        /// Makes sure forceTheseCards holds one card per string, matched by keyword or by exact
        /// name. For each missing string it adds the highest-value match in currentCards, whether
        /// or not that card has been chosen. Returns false if any string has no match or the extra
        /// cards would push the list past 7.
        /// </summary>
        private bool TryPreppingForBonus_OneOfEach(List<LootenannyAltCard> forceTheseCards, bool isKeywords, params string[] strings)
        {
            //Get the current value
            List<int> bestCards_currentValue = new List<int>();
            List<LootenannyAltCard> bestCards = new List<LootenannyAltCard>();
            // Strings already covered by a forced card are locked with int.MaxValue, so the search
            // below cannot replace them.
            int numLocked = 0;
            for (int i = 0; i < strings.Length; i++)
            {
                bestCards_currentValue.Add(-1);
                bestCards.Add(null);

                IEnumerable<LootenannyAltCard> lockedCards = forceTheseCards.Where(card => isKeywords ? card.MyData.Keywords.Contains(strings[i]) : card.MyData.Name.Equals(strings[i]));
                if (lockedCards.Count() > 0)
                {
                    bestCards_currentValue[i] = int.MaxValue;
                    bestCards[i] = lockedCards.First();
                    numLocked++;
                }
            }
            //If we have one of each, we're good
            if (numLocked >= strings.Length)
            {
                return true;
            }

            //If there's not enough remaining open card slots, then don't bother
            if (forceTheseCards.Count + strings.Length - numLocked > 7)
            {
                // Each unlocked string needs one free slot; for example, 5 forced cards and 3
                // strings with none locked need 8 slots, so the strategy fails.
                return false;
            }
            //If it's not all locked, look again
            for (int i = 0; i < currentCards.Count; i++)
            {
                // Every card is checked against every string, so one card can become the best
                // match for more than one string.
                for (int j = 0; j < strings.Length; j++)
                {
                    bool contains = isKeywords ? currentCards[i].MyData.Keywords.Contains(strings[j]) : currentCards[i].MyData.Name.Equals(strings[j]);
                    //Check if it contains the keyword and the points
                    if (contains && currentCards[i].MyData.ValueWeight > bestCards_currentValue[j])
                    {
                        // Only a ValueWeight above the current best replaces it; the starting
                        // value of -1 means any card worth zero or more can be taken.
                        bestCards_currentValue[j] = currentCards[i].MyData.ValueWeight;
                        bestCards[j] = currentCards[i];
                    }
                }
            }

            //Check if there's at least one of each
            for (int i = 0; i < bestCards_currentValue.Count; i++)
            {
                //If not, then return false
                if (bestCards_currentValue[i] < 0)
                {
                    // A value still below zero means no card matched that string.
                    return false;
                }
            }

            //If there is, then add the best to the list
            for (int i = 0; i < bestCards.Count; i++)
            {
                // The Contains check keeps a card that is best for two strings from being added
                // twice.
                if (!forceTheseCards.Contains(bestCards[i]))
                {
                    forceTheseCards.Add(bestCards[i]);
                }
            }
            return true;
        }

        /// <summary>
        /// Plans a burger with two cards of the given name as its outer layers. Returns false,
        /// leaving the plan untouched, when fewer than two such cards exist.
        /// </summary>
        private bool TryDoingBonus_Wraps(bool shouldShuffle, int numIngredients, string name)
        {
            IEnumerable<LootenannyAltCard> possibleWrappers = currentCards.Where(card => card.MyData.Name.Equals(name));
            if (possibleWrappers.Count() < 2) //Just 2 necessary
            {
                return false;
            }
            // The best-valued copy goes to the bottom of the stack and is picked last, and the
            // second-best copy goes on top and is picked first.
            possibleWrappers = possibleWrappers.OrderByDescending(l => l.MyData.ValueWeight);

            currentTargets.Push(possibleWrappers.ElementAt(0));
            // The fillers are pushed above the first wrap, so the AI collects them between the two
            // wraps; none of the forced cards are passed in here.
            ObtainTargets(shouldShuffle, currentCards, currentTargets, numIngredients - 1, true);
            // Pops fillers from the top until six cards remain, so the stack holds at most 7 once
            // the second wrap is pushed.
            while (currentTargets.Count >= 7)
            {
                currentTargets.Pop();
            }
            currentTargets.Push(possibleWrappers.ElementAt(1));
            return true;
        }

        /// <summary>
        /// Builds a plan of numIngredients cards, starting with toForce and adding random unchosen
        /// non-bun cards. It then shuffles the plan or sorts it by value, separates neighbouring
        /// sauces, and pushes the plan so that the first card ends up on top of currentTargets.
        /// </summary>
        public static void ObtainTargets(bool shouldShuffle, List<LootenannyAltCard> currentCards, Stack<LootenannyAltCard> currentTargets, int numIngredients, bool shouldPreferMorePoints, params LootenannyAltCard[] toForce)
        {
            //Get our palette of possible ingredients
            List<LootenannyAltCard> targets = new List<LootenannyAltCard>();
            for (int i = 0; i < toForce.Length; i++)
            {
                targets.Add(toForce[i]);
            }

            // Slots are filled, duplicates removed, and then the fill runs again until enough
            // distinct cards remain; forced cards beyond numIngredients are not trimmed.
            while (targets.Count < numIngredients)
            {
                for (int i = targets.Count; i < numIngredients; i++)
                {
                    // Buns, chosen cards and, when points are preferred, cards worth 8 or less are
                    // rejected, and the i-- retries the same slot.
                    int randomIndex = core.Random.Range(0, currentCards.Count);
                    LootenannyAltCard target = currentCards[randomIndex];

                    if (!target.IsBun && !target.HasBeenChosen)
                    {
                        if (!shouldPreferMorePoints || target.MyData.ValueWeight > 8)
                        {
                            targets.Add(target);
                        }
                        else
                        {
                            i--;
                        }
                    }
                    else
                    {
                        i--;
                    }
                }

                targets.RemoveDuplicates();
            }

            if (shouldShuffle)
            {
                targets.Shuffle();
            }
            else
            {
                // Without shuffling, the plan runs from highest to lowest ValueWeight, so the most
                // valuable cards are picked first.
                targets = targets.OrderByDescending(target => target.MyData.ValueWeight).ToList();
            }


            // Marks positions already used in a swap so that a later step does not swap a card
            // straight back.
            List<bool> wasAlreadyMovedAround = new List<bool>(targets.Count);
            for (int j = 0; j < targets.Count; j++)
            {
                wasAlreadyMovedAround.Add(false);
            }

            //Do a little bit of sorting to check if we have two back-to-back sauces
            for (int i = 1; i < targets.Count - 1; i++)
            {
                // Pulls one of two neighbouring sauces away from its pair. For example, [A, S1,
                // S2, B] becomes [S1, A, S2, B] in the first branch, and [S0, S1, B] becomes [S0,
                // B, S1] in the second.
                if (targets[i].MyData.EffectMethodName.Equals("Sauce"))
                {
                    int iMin = i - 1;
                    int iPlus = i + 1;
                    if (!wasAlreadyMovedAround[iMin] && targets[iPlus].MyData.EffectMethodName.Equals("Sauce") && !targets[iMin].MyData.EffectMethodName.Equals("Sauce"))
                    {
                        wasAlreadyMovedAround[i] = true;
                        //Swap iMin and i
                        LootenannyAltCard temp = targets[i];
                        targets[i] = targets[iMin];
                        targets[iMin] = temp;
                    }
                    else if (!wasAlreadyMovedAround[iPlus] && targets[iMin].MyData.EffectMethodName.Equals("Sauce") && !targets[iPlus].MyData.EffectMethodName.Equals("Sauce"))
                    {
                        // Marking the position now holding the non-sauce stops the next step,
                        // whose iMin is this position, from swapping it back.
                        wasAlreadyMovedAround[i] = true;
                        //Swap iPlus and i
                        LootenannyAltCard temp = targets[i];
                        targets[i] = targets[iPlus];
                        targets[iPlus] = temp;
                    }
                }
            }

            // If the last card is a sauce and the one before it is not, they trade places so the
            // plan does not end on a sauce.
            int indexMin = targets.Count - 1;
            int indexPlus = targets.Count - 2;
            if (targets[indexMin].MyData.EffectMethodName.Equals("Sauce") && !targets[indexPlus].MyData.EffectMethodName.Equals("Sauce"))
            {
                LootenannyAltCard temp = targets[indexMin];
                targets[indexMin] = targets[indexPlus];
                targets[indexPlus] = temp;
            }



            // Pushing from the end means targets[0] is popped first.
            for (int i = targets.Count - 1; i >= 0; i--)
            {
                currentTargets.Push(targets[i]);
            }
        }
    }
}
