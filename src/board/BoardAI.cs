/*
 * Plays the board for an AI-controlled player: it picks a monster from a draft, searches the board
 * graph for a route on which the player's monsters satisfy their scoring types, and turns that
 * route into timed input states. PromptForMonsterDraft and ForcePathWithCurrentMonsters either
 * fill the queue of target spaces, leave a pending draft evaluation, or leave one-shot forced
 * states. OnUpdate consumes these in priority order: forced states, then the draft evaluation,
 * then the draft cursor taps, then converting queued targets into movement and stop inputs for the
 * moves counted by StartMovement. OnBoardLoad must run first, since every route search reads the
 * static index-to-space map it fills.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using core;
using Rewired;
using input.ai;
using board.monster;

namespace board {
    /// <summary>
    /// The horizontalInput, verticalInput and isAButtonHit fields that OnUpdate writes are
    /// inherited from the base State and carry this AI's input.
    /// </summary>
    public class BoardAI : State 
    {
        /// <summary>
        /// A single planned step: Index is a board space to walk onto, or -1 to mark a stop at the
        /// location reached by the step before it; Info, used only by stops, is a ';'-separated
        /// list of one type choice per monster, such as "1;-1".
        /// </summary>
        public struct TargetSpace {
            public TargetSpace (int index, string info) {
                this.Index = index;
                this.Info = info;
            }
            public int Index { get; set; }
            public string Info { get; set; }
        }

        /// <summary>
        /// A partial or finished route in the search; PrepareNextPath copies it into a new Path
        /// each time it branches rather than sharing it.
        /// </summary>
        class Path {
            /// <summary>
            /// Number of planned steps; PrepareNextPath resets it to the count of spaces, stop
            /// markers included, and compares it with the move budgets.
            /// </summary>
            public int length;
            /// <summary>
            /// The edge being walked: the space last left and the space the route heads into next,
            /// so the corridor walk never turns back along it.
            /// </summary>
            public SpaceBase currentSpace;
            public SpaceBase nextSpace;

            // will be sorted upon:
            // 1. whether the path's happiness is greatest
            // 2. how long the path is
            // --> if both of these are the same the path that will be taken is undefined
            public int score;

            public List<BoardAI.TargetSpace> spaces;
            /// <summary>
            /// One list per monster, in the order of the monsters array, with a flag per entry of
            /// that monster's TypesToScore; seeded from GoalsMet.
            /// </summary>
            public List<List<bool>> satisfiedTypes;
            /// <summary>
            /// Location names where this route already stops and scores, so revisiting one on the
            /// same route earns nothing.
            /// </summary>
            public List<string> visitedSpaces;

            public Path() {
                spaces = new List<BoardAI.TargetSpace>();
                satisfiedTypes = new List<List<bool>>();
                visitedSpaces = new List<string>();
            }
        }

        /// <summary>
        /// Progress of the one-monster-per-update draft evaluation driven by OnUpdate; null when
        /// none is running.
        /// </summary>
        class PathingProgress {
            public Path bestPath;
            /// <summary>
            /// Stays -1 until the first draftable monster has been evaluated.
            /// </summary>
            public int bestIndex;
            public IList<MonsterInstanceData> draftableMonsters;
            public int numMovesThisTurn;
            public int numMovesLeftInGame;
            /// <summary>
            /// Data names already evaluated, so a second offer of the same monster is not searched
            /// again and the earlier index is kept.
            /// </summary>
            public IList<string> previouslyEvaluatedMonsters;
            public int currentDraftableMonsterIndex;

            public PathingProgress(IList<MonsterInstanceData> draftableMonsters, int numMovesThisTurn, int numMovesLeftInGame) {
                this.bestPath = null;
                this.bestIndex = -1;
                this.draftableMonsters = draftableMonsters;
                this.numMovesThisTurn = numMovesThisTurn;
                this.numMovesLeftInGame = numMovesLeftInGame;
                this.previouslyEvaluatedMonsters = new List<string>();
                this.currentDraftableMonsterIndex = 0;
            }
        }

        /// <summary>
        /// Maps SpaceIndex to its space; filled by OnBoardLoad and read by every route search and
        /// by OnUpdate, so it must exist before either runs.
        /// </summary>
        private static Dictionary<int, SpaceBase> spacesByIndex_s;

        /// <summary>
        /// Directional taps that move the draft cursor, followed by an A press once the list
        /// empties; OnUpdate plays them out while the list is non-empty.
        /// </summary>
        private List<Vector2> monsterDraftMoves = new List<Vector2>();
        private BoardPlayer myPlayer;
        /// <summary>
        /// The planned route; starts from the player's saved targets and is saved back at the end
        /// of each movement plan.
        /// </summary>
        private System.Collections.Generic.Queue<TargetSpace> targetSpaces;
        /// <summary>
        /// Moves left to plan, set by StartMovement and counted down as OnUpdate turns targets or
        /// idle presses into states.
        /// </summary>
        private int numMoves;
        /// <summary>
        /// Seconds until the next draft tap may be applied; each tap resets it to 0.3.
        /// </summary>
        private float inputDelay;
        /// <summary>
        /// One-shot states handed back, and cleared, by the next OnUpdate before anything else
        /// runs.
        /// </summary>
        private List<input.ai.State> forcedNextStates;
        private PathingProgress pathingInProgress;
        /// <summary>
        /// Best draft index found so far by the incremental evaluation, exposed through
        /// GetSelectedMonsterIndex.
        /// </summary>
        private int workingSelectedMonsterIndex;
        
        public BoardAI() {}

        public BoardAI(BoardPlayer myPlayer) {
            this.myPlayer = myPlayer;
            // Resumes a route planned earlier, which OnUpdate stores in PlayerData.TargetSpaces
            // after each movement plan.
            this.targetSpaces = new System.Collections.Generic.Queue<TargetSpace>(myPlayer.PlayerData.TargetSpaces);

            // Clears any type choice left on the monster displays so each starts from choice 0.
            for (int i = 0; i < this.myPlayer.PlayerUi.MonsterDisplays.Count; ++i) {
                this.myPlayer.PlayerUi.MonsterDisplays[i].ForcedAmbiguityChoice = 0;
            }
        }

        /// <summary>
        /// Must be called once the board's spaces exist; Dictionary.Add throws if two spaces share
        /// a SpaceIndex.
        /// </summary>
        public static void OnBoardLoad() {
            spacesByIndex_s = new Dictionary<int, SpaceBase>();
            SpaceBase[] spaces = UnityEngine.Object.FindObjectsOfType<SpaceBase>();
            for (int i = 0; i < spaces.Length; ++i) {
                spacesByIndex_s.Add(spaces[i].SpaceIndex, spaces[i]);
            }
        }

        public int GetSelectedMonsterIndex() {
            return workingSelectedMonsterIndex;
        }

        /// <summary>
        /// Hard always defers the choice to OnUpdate, which scores every offer with the full team;
        /// Medium does that on one of the two Random.Range outcomes and otherwise picks at random
        /// and reroutes for the team plus the pick; any other player type picks at random and
        /// extends its existing route for the pick alone.
        /// </summary>
        public void PromptForMonsterDraft(IList<MonsterInstanceData> draftableMonsters, int numMovesThisTurn = 10, int numMovesLeftInGame = 10) {
            if (myPlayer.PlayerProfile.inputSourceType == player.PlayerProfile.PlayerType.AI_Hard) {
                // No cursor inputs are set here; OnUpdate builds them once every offer has been
                // evaluated.
                pathingInProgress = new PathingProgress(draftableMonsters, numMovesThisTurn, numMovesLeftInGame);
            } else if (myPlayer.PlayerProfile.inputSourceType == player.PlayerProfile.PlayerType.AI_Medium) {
                if (core.Random.Range(0, 2) == 0) {
                    pathingInProgress = new PathingProgress(draftableMonsters, numMovesThisTurn, numMovesLeftInGame);
                } else {
                    int selectedMonsterIndex = core.Random.Range(0, draftableMonsters.Count);
                    monsterDraftMoves = GetInputsToSelect(selectedMonsterIndex, draftableMonsters.Count);

                    // Plans for the current team plus the random pick, replacing whatever route
                    // was queued.
                    List<MonsterInstanceData> monsters = new List<MonsterInstanceData>(myPlayer.PlayerData.Monsters);
                    monsters.Add(draftableMonsters[selectedMonsterIndex]);
                    Path route = GetRouteForMonster(this.myPlayer.CurrentlyOverSpace.SpaceIndex, numMovesThisTurn, numMovesLeftInGame, monsters.ToArray());

                    this.targetSpaces.Clear();
                    if (route != null) {
                        System.Collections.Generic.QueueExtensions.EnqueueAll<TargetSpace>(this.targetSpaces, route.spaces);
                    }
                }
            } else {
                int selectedMonsterIndex = core.Random.Range(0, draftableMonsters.Count);
                monsterDraftMoves = GetInputsToSelect(selectedMonsterIndex, draftableMonsters.Count);
                // 1 in 6 chance to abandon the current path
                if (core.Random.Range(0, 6) == 0) {
                    targetSpaces.Clear();
                }
                // Continues from the last real space in the queue, skipping -1 stop markers, or
                // from the player's space when the queue has none. Example: a queue of 12, 13, -1
                // appends after space 13.
                int positionToAppendTo = (targetSpaces.Where(ts => ts.Index != -1).Count() > 0 ? targetSpaces.Where(ts => ts.Index != -1).Last().Index : this.myPlayer.CurrentlyOverSpace.SpaceIndex);
                // Only the drafted monster is routed here, so the new leg ignores the types the
                // rest of the team still needs.
                Path route = GetRouteForMonster(positionToAppendTo, numMovesThisTurn, numMovesLeftInGame, new MonsterInstanceData[] { draftableMonsters[selectedMonsterIndex] });

                if (route != null) {
                    System.Collections.Generic.QueueExtensions.EnqueueAll<TargetSpace>(this.targetSpaces, route.spaces);
                }
            }
        }

        /// <summary>
        /// Called with the team already fixed: resolves pending location prompts first, ends the
        /// turn when movement has used every move, and otherwise replans from the current space
        /// with MovesLeft as this turn's budget.
        /// </summary>
        public void ForcePathWithCurrentMonsters(bool hasMovementStarted, int numMovesLeftInGame) {
            bool hasUnresolvedLocationAmbiguities = false;
            // Looks for a "<PROMPT>" entry in any monster's visited locations; the outer condition
            // stops at the first monster that has one.
            for (int i = 0; !hasUnresolvedLocationAmbiguities && i < this.myPlayer.PlayerData.Monsters.Count; ++i) {
                for (int j = 0; j < this.myPlayer.PlayerData.Monsters[i].VisitedLocations.Count; ++j) {
                    string visitedLocation = this.myPlayer.PlayerData.Monsters[i].VisitedLocations[j];
                    if (!string.IsNullOrEmpty(visitedLocation) && visitedLocation.Contains("<PROMPT>")) {
                        hasUnresolvedLocationAmbiguities = true;
                        break;
                    }
                }
            }

            // Waits, presses A to answer the prompt, waits again, then re-runs this method with
            // hasMovementStarted set, repeating until no prompt entry remains.
            if (hasUnresolvedLocationAmbiguities) {
                this.forcedNextStates = new List<input.ai.State>();
                this.forcedNextStates.Add(new RandomDelay(1.0f, 1.0f));
                this.forcedNextStates.Add(new InputThenWaitForCondition(
                    ()=>
                        {return true;}, -1.0f,
                    new input.ai.InputThenWaitForCondition.InputState(true)
                ));
                this.forcedNextStates.Add(new RandomDelay(0.3f, 0.3f, ()=> {this.ForcePathWithCurrentMonsters(true, numMovesLeftInGame); }));
            } else if (this.myPlayer.MovesLeft.Value == 0 && hasMovementStarted) {
                this.forcedNextStates = new List<input.ai.State>();
                this.forcedNextStates.Add(new RandomDelay(1.0f, 1.0f));
                this.forcedNextStates.Add(new InputThenWaitForCondition(
                    ()=> {return true;}, -1.0f,
                    new input.ai.InputThenWaitForCondition.InputState(true)
                ));
            } else {
                // Replans with the current team only, from the player's present space.
                Path route = GetRouteForMonster(this.myPlayer.CurrentlyOverSpace.SpaceIndex, this.myPlayer.MovesLeft.Value, numMovesLeftInGame, this.myPlayer.PlayerData.Monsters.ToArray());

                this.targetSpaces.Clear();
                if (route != null) {
                    System.Collections.Generic.QueueExtensions.EnqueueAll<TargetSpace>(this.targetSpaces, route.spaces);
                }
            }
        }

        /// <summary>
        /// Searches routes in first-in, first-out order: each path walks corridor spaces to the
        /// next location, records which unmet types each monster can satisfy there, and branches
        /// for every exit and every type choice through PrepareNextPath, which scores branches and
        /// prunes those not beating the best. Returns the best finished or budget-ending path, or
        /// null when none was recorded.
        /// </summary>
        private static Path GetRouteForMonster(int startingSpaceIndex, int numMovesThisTurn, int numMovesLeftInGame, params MonsterInstanceData[] monsters) {
            Path finalPath = null;

            List<Path> workingPaths = new List<Path>();
            SpaceBase startingSpace = spacesByIndex_s[startingSpaceIndex];
            if (startingSpace is SpaceLocation) {
                SpaceLocation location = startingSpace as SpaceLocation;
                if (location.locationData.ProvidedTypes.Count > 0) { // If the location we are on provides any types, start from it.
                    workingPaths.Add(GetInitialPath(startingSpace, startingSpace, monsters));
                } else { // Otherwise we want to look 2-spaces away.
                    for (int firstNeighborIndex = 0; firstNeighborIndex < startingSpace.NeighborSpaces.Count; ++firstNeighborIndex) {
                        for (int secondNeighbordIndex = 0; secondNeighbordIndex < startingSpace.NeighborSpaces[firstNeighborIndex].neighbor.NeighborSpaces.Count; ++secondNeighbordIndex) {
                            // Each seed sits on the first neighbour heading to the second, which
                            // may be the starting space itself; the first neighbour is put at the
                            // front of the list so the route walks through it.
                            Path path = GetInitialPath(startingSpace.NeighborSpaces[firstNeighborIndex].neighbor, startingSpace.NeighborSpaces[firstNeighborIndex].neighbor.NeighborSpaces[secondNeighbordIndex].neighbor, monsters);
                            path.spaces.Insert(0, new BoardAI.TargetSpace(startingSpace.NeighborSpaces[firstNeighborIndex].neighbor.SpaceIndex, string.Empty));
                            path.length ++;
                            workingPaths.Add(path);
                        }
                    }
                }
            } else {
                // Off a location, there is one seed per neighbour, each heading away from the
                // start.
                for (int neighborIndex = 0; neighborIndex < startingSpace.NeighborSpaces.Count; ++neighborIndex) {
                    workingPaths.Add(GetInitialPath(startingSpace, startingSpace.NeighborSpaces[neighborIndex].neighbor, monsters));
                }
            }

            while (workingPaths.Count > 0) {
                Path current = workingPaths[0];
                // Taking from the front expands older, shorter branches before the longer ones
                // queued after them.
                workingPaths.RemoveAt(0);

                SpaceBase nextSpace = current.nextSpace;
                SpaceBase previousSpace = current.currentSpace;
                // Walks non-location spaces by taking the first neighbour that is not the one just
                // left, adding each to the route; where such a space has several onward exits only
                // that first one is followed.
                while (!(nextSpace is SpaceLocation)) {
                    current.length ++;
                    SpaceBase moveToSpace = nextSpace.NeighborSpaces.Where(ts => !ts.neighbor.Equals(previousSpace)).First().neighbor;
                    previousSpace = nextSpace;
                    nextSpace = moveToSpace;
                    current.spaces.Add(new BoardAI.TargetSpace(nextSpace.SpaceIndex, string.Empty));
                }

                SpaceLocation location = nextSpace as SpaceLocation;
                List<string> locationTypes = location.locationData.ProvidedTypes.Select(t=>t.ToString()).ToList();
                bool stopAtSpace = false;
                List<List<int>> satisfiedInCurrentLocation = new List<List<int>>();
                // A location already scored on this route adds no types, leaving the per-monster
                // lists empty and giving one blank ambiguity option.
                bool locationWasVisited = current.visitedSpaces.Contains(location.LocationName);
                if (!locationWasVisited)  {
                    // One list per monster is added even for skipped monsters, so list positions
                    // keep matching the monsters array.
                    for (int monsterIndex = 0; monsterIndex < monsters.Length; monsterIndex ++) {
                        List<int> typesMonsterWillSatisfy = new List<int>();
                        satisfiedInCurrentLocation.Add(typesMonsterWillSatisfy);

                        // A monster that has already been to this location in play gains nothing
                        // here.
                        if (monsters[monsterIndex].VisitedLocations.Contains(location.LocationName)) {
                            continue;
                        }

                        // Type names already matched here, so one location fills at most one slot
                        // per type name: two slots of the same type need two locations, and Wild
                        // slots, which match any location, fill one per location.
                        List<string> typesProcessed = new List<string>();
                        for (int typeIndex = 0; typeIndex < current.satisfiedTypes[monsterIndex].Count; typeIndex ++) {
                            if (!current.satisfiedTypes[monsterIndex][typeIndex] && 
                                (locationTypes.Contains(monsters[monsterIndex].SharedData.TypesToScore[typeIndex]) || 
                                monsters[monsterIndex].SharedData.TypesToScore[typeIndex] == board.monster.Types.Wild.ToString()) &&
                                !typesProcessed.Contains(monsters[monsterIndex].SharedData.TypesToScore[typeIndex])) {
                                stopAtSpace = true;
                                typesMonsterWillSatisfy.Add(typeIndex);
                                typesProcessed.Add(monsters[monsterIndex].SharedData.TypesToScore[typeIndex]);
                            }
                        }
                    }
                }
                // Only a location where some monster gains a type is marked visited and gets a
                // stop.
                if (stopAtSpace) {
                    current.visitedSpaces.Add(location.LocationName);
                }

                List<string> ambiguityOptions = new List<string>();
                // Turns the per-monster lists into option strings; a single string means there is
                // no choice to branch on.
                GenerateAmbiguityStrings(string.Empty, ambiguityOptions, satisfiedInCurrentLocation.ToArray());
                // A stop lets the route turn back the way it came; passing through only allows
                // forward exits.
                SpaceBase[] options = stopAtSpace ? nextSpace.NeighborSpaces.Select(n=>n.neighbor).ToArray() : nextSpace.NeighborSpaces.Where(ts=>!ts.neighbor.Equals(previousSpace)).Select(n=>n.neighbor).ToArray();
                for (int optionIndex = 0; optionIndex < options.Length; optionIndex ++) {
                    if (ambiguityOptions.Count == 1) {
                        PrepareNextPath(stopAtSpace, current, location, options[optionIndex], satisfiedInCurrentLocation, finalPath, out finalPath, workingPaths, ambiguityOptions[0], monsters, numMovesThisTurn, numMovesLeftInGame);
                    } else {
                        for (int ambiguityOptionIndex = 0; ambiguityOptionIndex < ambiguityOptions.Count; ambiguityOptionIndex ++) {
                            // Only the outer list is new; each entry with several candidates is
                            // cleared and refilled with this option's single index, while -1
                            // entries keep their list of zero or one index.
                            List<List<int>> newPathOptions = new List<List<int>>(satisfiedInCurrentLocation.ToArray());
                            string[] currentOptionChoices = ambiguityOptions[ambiguityOptionIndex].Split(new char[] {';'});
                            for (int q = 0; q < currentOptionChoices.Length; ++q) {
                                if (currentOptionChoices[q].Equals("-1")) {
                                    continue;
                                }

                                newPathOptions[q].Clear();
                                if (currentOptionChoices[q].Equals("0")) {
                                    newPathOptions[q].Add(0);
                                } else if (currentOptionChoices[q].Equals("1")) {
                                    newPathOptions[q].Add(1);
                                } else if (currentOptionChoices[q].Equals("2")) {
                                    newPathOptions[q].Add(2);
                                }
                            }
                            PrepareNextPath(stopAtSpace, current, location, options[optionIndex], newPathOptions, finalPath, out finalPath, workingPaths, ambiguityOptions[ambiguityOptionIndex], monsters, numMovesThisTurn, numMovesLeftInGame);
                        }
                    }
                }

                // Bounds the search: once more than 400 branches are queued, the path just
                // expanded is returned instead of the best one.
                if (workingPaths.Count > 400) {
                    return current;
                }
            }

            return finalPath;
        }

        /// <summary>
        /// Seeds a path on the edge from initial to next; when both are the same space, as on a
        /// start location that provides types, nothing is added and the first loop iteration scores
        /// that location directly.
        /// </summary>
        private static Path GetInitialPath(SpaceBase initial, SpaceBase next, MonsterInstanceData[] monsters) {
            Path path = new Path();
            path.currentSpace = initial;
            path.nextSpace = next;
            path.spaces = new List<BoardAI.TargetSpace>();
            if (!initial.Equals(next)) {
                path.spaces.Add(new BoardAI.TargetSpace(next.SpaceIndex, string.Empty));
            }

            path.satisfiedTypes = new List<List<bool>>();
            for (int monsterIndex = 0; monsterIndex < monsters.Length; monsterIndex ++) {
                path.satisfiedTypes.Add(new List<bool>());
                for (int typeIndex = 0; typeIndex < monsters[monsterIndex].SharedData.TypesToScore.Count; typeIndex++) {
                    // Types already met in play start as satisfied, so the search only chases the
                    // rest.
                    path.satisfiedTypes[monsterIndex].Add(monsters[monsterIndex].GoalsMet[typeIndex]);
                }
            }

            return path;
        }

        /// <summary>
        /// Builds one ';'-joined string per combination of choices, recursing monster by monster: a
        /// monster with several candidate type indices branches on each of 0, 1 and 2 it holds, and
        /// any other monster gets -1. Example: [[0,2],[1]] gives "0;-1" and "2;-1"; an empty array
        /// gives one empty string. Indices above 2 never produce a branch.
        /// </summary>
        private static void GenerateAmbiguityStrings(string currentAmbiguityString, List<string> output, params List<int>[] typesPerMonsterSatisfiedByThisLocation) {
            if (typesPerMonsterSatisfiedByThisLocation.Length == 0) {
                // Removes the separator that the first recursion level puts in front.
                output.Add(currentAmbiguityString.TrimStart(new char[] {';'}));
                return;
            }

            List<List<int>> moreMonsters = new List<List<int>>(typesPerMonsterSatisfiedByThisLocation);
            moreMonsters.RemoveAt(0);

            if (typesPerMonsterSatisfiedByThisLocation[0].Count > 1) {
                if (typesPerMonsterSatisfiedByThisLocation[0].Contains(0)) {
                    GenerateAmbiguityStrings(currentAmbiguityString + ";" + 0, output, moreMonsters.ToArray());
                }
                if (typesPerMonsterSatisfiedByThisLocation[0].Contains(1)) {
                    GenerateAmbiguityStrings(currentAmbiguityString + ";" + 1, output, moreMonsters.ToArray());
                }
                if (typesPerMonsterSatisfiedByThisLocation[0].Contains(2)) {
                    GenerateAmbiguityStrings(currentAmbiguityString + ";" + 2, output, moreMonsters.ToArray());
                }
            } else {
                GenerateAmbiguityStrings(currentAmbiguityString + ";" + -1, output, moreMonsters.ToArray());
            }
        }

        /// <summary>
        /// Makes a branch of current that continues from currentSpace toward nextSpace, adds the
        /// stop marker and chosen types, scores completed monsters, and then records it as the new
        /// best, queues it, or drops it. bestPath starts as currentBestPath and changes only when a
        /// better path is found.
        /// </summary>
        private static void PrepareNextPath(bool canStop, Path current, SpaceLocation currentSpace, SpaceBase nextSpace, List<List<int>> satisfied, Path currentBestPath, out Path bestPath, List<Path> workingPaths, string info, MonsterInstanceData[] monsters, int numMovesThisTurn, int numMovesLeftInGame) {
            bestPath = currentBestPath;

            Path partial = new Path();
            partial.currentSpace = currentSpace;
            partial.nextSpace = nextSpace;

            partial.spaces = new List<BoardAI.TargetSpace>(current.spaces);
            // The stop marker carries the type choices that OnUpdate later applies to the monster
            // displays.
            if (canStop)
                partial.spaces.Add(new BoardAI.TargetSpace(-1, info));
            partial.length = partial.spaces.Count;

            partial.score = current.score;

            partial.visitedSpaces = new List<string>(current.visitedSpaces);

            // Copies the flags element by element so marking types on this branch leaves current
            // and its siblings unchanged.
            partial.satisfiedTypes = new List<List<bool>>();
            for (int monsterIndex = 0; monsterIndex < current.satisfiedTypes.Count; ++monsterIndex) {
                partial.satisfiedTypes.Add(new List<bool>());
                for (int typeIndex = 0; typeIndex < current.satisfiedTypes[monsterIndex].Count; ++typeIndex) {
                    partial.satisfiedTypes[monsterIndex].Add(current.satisfiedTypes[monsterIndex][typeIndex]);
                }
            }

            // Past the game's remaining moves this branch is discarded, and current, which ends
            // before this location's gains, competes for best instead: a higher score wins, as
            // does an equal score with a shorter length.
            if (partial.length > numMovesLeftInGame) {
                bool replace = currentBestPath == null || (currentBestPath.score < current.score || (currentBestPath.score == current.score && currentBestPath.length > current.length));
                if (replace) {
                    bestPath = current;
                }
                return;
            }

            for (int monsterIndex = 0; monsterIndex < satisfied.Count; ++monsterIndex) {
                for (int typeIndex = 0; typeIndex < satisfied[monsterIndex].Count; ++typeIndex) {
                    int typeToSatisfy = satisfied[monsterIndex][typeIndex];               
                    // Score is added only when this type is the monster's last unmet one, that is,
                    // when this step completes the monster.
                    if (!partial.satisfiedTypes[monsterIndex][typeToSatisfy]) {
                        bool allSatisfied = true;
                        for (int checkTypeIndex = 0; checkTypeIndex < partial.satisfiedTypes[monsterIndex].Count; ++ checkTypeIndex) {
                            if (!partial.satisfiedTypes[monsterIndex][checkTypeIndex] && checkTypeIndex != typeToSatisfy) {
                                allSatisfied = false;
                            }
                        }
                        if (allSatisfied) {
                            // Points drop by one per started block of ten steps beyond this turn's
                            // moves. Example: with numMovesThisTurn 10 the drop is 0 at length 10,
                            // 1 at lengths 11 to 20 and 2 at 21; happiness 5 at length 21 adds 3,
                            // and the floor of 1 still rewards low happiness.
                            int happinessDecrease = (partial.length <= numMovesThisTurn) ? 0 : (1 + ((partial.length - numMovesThisTurn - 1) / 10));
                            partial.score += System.Math.Max(1, monsters[monsterIndex].CurrentHappiness - happinessDecrease);
                        }
                    }

                    partial.satisfiedTypes[monsterIndex][typeToSatisfy] = true;
                }
            }

            // True only when every type of every monster is satisfied.
            bool allDone = true;
            for (int monsterIndex = 0; monsterIndex < partial.satisfiedTypes.Count; ++monsterIndex) {
                for (int typeIndex = 0; typeIndex < partial.satisfiedTypes[monsterIndex].Count; ++ typeIndex) {
                    allDone &= partial.satisfiedTypes[monsterIndex][typeIndex];
                }
            }

            // Same ordering as above: strictly higher score, or equal score and shorter length.
            bool replaceBest = currentBestPath == null || (currentBestPath.score < partial.score || (currentBestPath.score == partial.score && currentBestPath.length > partial.length));

            // A complete path ends its branch as the new best; an incomplete one keeps searching
            // only while it beats the best, so branches no better than an existing best are
            // dropped.
            if (allDone && replaceBest) {
                bestPath = partial;
            } else if (replaceBest) {
                // Adds the chosen exit so the main loop's walk continues from it.
                partial.spaces.Add(new BoardAI.TargetSpace(nextSpace.SpaceIndex, string.Empty));
                workingPaths.Add(partial);
            }
        }

        /// <summary>
        /// Taps needed to move the draft cursor from the middle entry to the selected one: one (-1,
        /// 0) per index below the middle, one (1, 0) per index above. Example: 5 offers give middle
        /// 2; index 0 needs two (-1, 0) taps, index 4 two (1, 0) taps.
        /// </summary>
        private static List<Vector2> GetInputsToSelect(int selectedMonsterIndex, int numMonsters) {
            List<Vector2> inputs = new List<Vector2>();
            // A leading neutral input gives a pause before the first tap and keeps the list
            // non-empty when the middle entry is chosen, so the confirming A press still fires.
            inputs.Add(Vector2.zero);
            int middleIndex = numMonsters / 2;
            for (int i = selectedMonsterIndex; i < middleIndex; ++i) {
                inputs.Add(new Vector2(-1,0));
            }
            for (int i = selectedMonsterIndex; i > middleIndex; --i) {
                inputs.Add(new Vector2(1, 0));
            }
            return inputs;
        }

        public void StartMovement() {
            // Sets the number of moves the next movement plan in OnUpdate covers.
            this.numMoves = (int)this.myPlayer.MovesLeft;
        }

        /// <summary>
        /// Runs one step of the AI per call, returning true with the next states only when it hands
        /// back a movement plan; every other path returns false.
        /// </summary>
        public override bool OnUpdate(float dt, out State[] nextStates) {
            base.OnUpdate(dt, out nextStates);
            nextStates = null;

            // Inputs last only one update; anything set below is cleared again on the next call.
            horizontalInput = 0; verticalInput = 0;

            if (this.forcedNextStates != null) {
                nextStates = this.forcedNextStates.ToArray();
                this.forcedNextStates.Clear();
                this.forcedNextStates = null;
                return false;
            }

            // Evaluates one draft offer per call, spreading route searches across updates; each
            // search routes the current team plus that offer from the player's space.
            if (this.pathingInProgress != null) {
                MonsterInstanceData monster = this.pathingInProgress.draftableMonsters[this.pathingInProgress.currentDraftableMonsterIndex];
                if (!this.pathingInProgress.previouslyEvaluatedMonsters.Contains(monster.DataName)) {
                    List<MonsterInstanceData> monsters = new List<MonsterInstanceData>(myPlayer.PlayerData.Monsters);
                    monsters.Add(this.pathingInProgress.draftableMonsters[this.pathingInProgress.currentDraftableMonsterIndex]);
                    Path route = GetRouteForMonster(this.myPlayer.CurrentlyOverSpace.SpaceIndex, this.pathingInProgress.numMovesThisTurn, this.pathingInProgress.numMovesLeftInGame, monsters.ToArray());
                    // Strictly greater keeps the earlier monster on a tie. GetRouteForMonster can
                    // return null; such a route only supplies a pick while none is chosen yet.
                    if (this.pathingInProgress.bestIndex == -1 || (route != null && (this.pathingInProgress.bestPath == null || route.score > this.pathingInProgress.bestPath.score))) {
                        this.pathingInProgress.bestPath = route;
                        this.pathingInProgress.bestIndex = this.pathingInProgress.currentDraftableMonsterIndex;
                    }
                    this.pathingInProgress.previouslyEvaluatedMonsters.Add(monster.DataName);
                    this.workingSelectedMonsterIndex = this.pathingInProgress.bestIndex;
                }
                this.pathingInProgress.currentDraftableMonsterIndex++;
                // After the last offer, sets the cursor taps for the best index and replaces the
                // queued route with its path.
                if (this.pathingInProgress.currentDraftableMonsterIndex >= this.pathingInProgress.draftableMonsters.Count) {
                    this.monsterDraftMoves = GetInputsToSelect(this.pathingInProgress.bestIndex, this.pathingInProgress.draftableMonsters.Count);

                    this.targetSpaces.Clear();
                    if (this.pathingInProgress.bestPath != null) {
                        System.Collections.Generic.QueueExtensions.EnqueueAll<TargetSpace>(this.targetSpaces, this.pathingInProgress.bestPath.spaces);
                    }
                    this.pathingInProgress = null;
                }
            }
            // Each draft input is applied for one update and followed by 0.3 s of waiting: with no
            // delay pending the first input is applied, and when the delay runs out that input is
            // removed, pressing A once the list is empty.
            if (this.monsterDraftMoves.Count > 0) {
                if (this.inputDelay > 0.0f && (inputDelay - dt) <= 0.0f) {
                    this.monsterDraftMoves.RemoveAt(0);
                    if (this.monsterDraftMoves.Count == 0) {
                        isAButtonHit = true;
                    }
                }
                if (this.inputDelay > 0.0f) {
                    this.inputDelay -= dt;
                    return false;
                }
                horizontalInput = this.monsterDraftMoves[0].x;
                verticalInput = this.monsterDraftMoves[0].y;
                this.inputDelay = 0.3f;
                return false;
            } else {
                // With no moves counted by StartMovement, nothing is planned.
                if (this.numMoves == 0) {
                    nextStates = null;
                    return false;
                }

                List<input.ai.State> returnStates = new List<input.ai.State>();
                SpaceBase currentSpace = this.myPlayer.CurrentlyOverSpace;
                // Plans exactly numMoves steps ahead, tracking in currentSpace the space the
                // player will be on rather than reading it from the board each step.
                while (this.numMoves > 0) {
                    // Out of targets, each remaining move becomes a plain A press, which at a
                    // location waits for IsLocationStop to clear.
                    if (this.targetSpaces.Count == 0) {
                        this.numMoves--;
                        if (currentSpace is SpaceLocation) {
                            Animator playerAnim = this.myPlayer.GetPlayerAnimator();

                            returnStates.Add(new InputThenWaitForCondition(() => {
                                return (playerAnim.GetBool("IsLocationStop") == false);
                            }, 0.0f,
                            new InputThenWaitForCondition.InputState(true)));
                        }
                        else {
                            returnStates.Add(new InputThenWaitForCondition(() => {
                                return true;
                            }, 0.1f,
                              new InputThenWaitForCondition.InputState(true)));
                        }
                    } else {
                        BoardAI.TargetSpace target = this.targetSpaces.Dequeue();
                        // Only positive indices are looked up; -1 stop markers, and any index not
                        // above zero, go to the stop branch.
                        SpaceBase nextSpace = target.Index > 0 ? spacesByIndex_s[target.Index] : null;
                        if (nextSpace != null) {
                            SpaceBase.NeighborSpace neighbor = currentSpace.NeighborSpaces.Find((s) => s.neighbor.Equals(nextSpace));
                            // An unreachable target is logged and skipped without spending a move
                            // or changing currentSpace, so the next target is tried from the same
                            // space.
                            if (neighbor == null) {
                                core.Logger.Error("Board AI wanted to go to space #" + nextSpace.SpaceIndex + " from space #" + currentSpace.SpaceIndex + " but couldn't.");
                                continue;
                            }
                            // Turns the edge angle, in degrees, into a unit stick direction; 0
                            // gives (1, 0) and 90 gives about (0, 1).
                            Vector2 directionToNeighbor = new Vector2(Mathf.Cos(neighbor.angleToNeighbor * (Mathf.PI / 180.0f)), Mathf.Sin(neighbor.angleToNeighbor * (Mathf.PI / 180.0f)));

                            // Holds that direction until the player stands on the target space.
                            returnStates.Add(new InputThenWaitForCondition(() => {
                                return this.myPlayer.CurrentlyOverSpace == nextSpace;
                            }, 1.0f,
                              new InputThenWaitForCondition.InputState(false, false, directionToNeighbor.x, directionToNeighbor.y)));
                        } else {
                            Animator playerAnim = this.myPlayer.GetPlayerAnimator();
                            if (!string.IsNullOrEmpty(target.Info)) {
                                // Applies one choice per monster display, reusing the last choice
                                // when displays outnumber choices and mapping -1 to 0. Example:
                                // "1;-1" with three displays gives 1, 0, 0.
                                string[] choices = target.Info.Split(new char[] { ';' });
                                List<int> choicesToSet = new List<int>();
                                for (int i = 0; i < this.myPlayer.PlayerUi.MonsterDisplays.Count; ++i) {
                                    int choiceIndex = System.Math.Min(i, choices.Length - 1);
                                    int choice;
                                    if (!int.TryParse(choices[choiceIndex], out choice))
                                        continue;
                                    choicesToSet.Add(choice >= 0 ? choice : 0);
                                    this.myPlayer.PlayerUi.MonsterDisplays[i].ForcedAmbiguityChoice = (choice >= 0 ? choice : 0);
                                }

                                // The choices are set now and set again through the second
                                // delegate given to the state.
                                returnStates.Add(new InputThenWaitForCondition(() => {
                                    return (playerAnim.GetBool("IsLocationStop") == false);
                                }, () => {
                                    for (int i = 0; i < choicesToSet.Count; ++i) {
                                        this.myPlayer.PlayerUi.MonsterDisplays[i].ForcedAmbiguityChoice = choicesToSet[i];
                                    }
                                }, 0.0f,
                                new InputThenWaitForCondition.InputState(true)));
                            }
                            else {
                                returnStates.Add(new InputThenWaitForCondition(() => {
                                    return (playerAnim.GetBool("IsLocationStop") == false);
                                }, 0.0f,
                                new InputThenWaitForCondition.InputState(true)));
                            }
                        }
                        if (nextSpace != null) {
                            currentSpace = nextSpace;
                        }

                        // Stops and moves each use one planned move.
                        this.numMoves--;
                    }
                }
                // Closes the plan: presses A and waits for MovesLeft to reach zero, presses A
                // again, then idles with DoNothing.
                returnStates.Add(new InputThenWaitForCondition(() => {
                    return (int)this.myPlayer.MovesLeft == 0;
                }, 0.5f,
                    new InputThenWaitForCondition.InputState(true)));
                returnStates.Add(new InputThenWaitForCondition(() => {
                    return true;
                }, 0.0f,
                  new InputThenWaitForCondition.InputState(true)));
                returnStates.Add(new DoNothing());

                // Saves the unused targets into player data, from which the constructor rebuilds
                // the queue.
                this.myPlayer.PlayerData.TargetSpaces.Clear();
                this.myPlayer.PlayerData.TargetSpaces.AddRange(this.targetSpaces.ToArray());
                nextStates = returnStates.ToArray();
            }
            return true;
        }
    }
}
