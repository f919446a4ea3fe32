using UnityEngine;
using input.ai;
using System.Collections.Generic;
using core;
using System.Linq;
using ui;
using player;

namespace minigame.Lootenanny
{
    /// <summary>
    /// AI state that plans, each update, which held item to place, at which rotation and grid cell,
    /// or which to trash, and returns the movement states that carry out that plan.
    /// </summary>
    public class AISelectItemAndPlacement : State
    {
        // grid of cached info about all slots: {value, item association}
        private List<List<GridEntry>> gridOfValues;

        private LootenannyPlayer correspondingPlayer;

        // we keep these in class scope to avoid passing tons of parameters all the time, which would be slow
        private List<Vector2> currentItemBlocks;
        private float currentItemValuePerBlock;

        private List<LootenannyItem> alreadyCheckedItems;

        // this determines if we should give up entirely on this item and just dispose of it
        // a positive value represents the minimum slot value that must be available in order for us to decide to place an item;
        // a value of 0 means we'll just rotate it until the total score is positive
        private float minAcceptableValuePerBlock;

        // the minimum block score allowed when placing items in the grid, at any difficulty
        // if we reach this in the middle of evaluating a placement, we don't bother doing the rest of possible placements, we just take it and go
        // actual numeric limit is a difficulty thing, not a one-size-fits-all thing
        private float minAcceptableBlockScoreToBother;

        // score of a block to immediately accept for game-win purposes
        // this is a difficulty-dependent value
        private float minBlockScoreToImmediatelySucceed;

        // the penalty we incur if this placement would create an unoccupied tile adjacent to another item
        private float scorePenaltyPerUnoccupiedNeighbor;

        private float thinkDelay;
        private float rotationDelay;
        private float normalizedMoveSpeed;

        private float payAttentionToTimeTime; // the AI starts paying attention to real-time availability when is hits this time of minigame

        private bool shouldFavorTrashingLargerItems;

        // holds the bool value of minigameTimer_s.TimeElapsed < payAttentionToTimeTime
        private bool isTimeAlmostUp;

        private static TimerDisplay minigameTimer_s; // cached for convenience

        private State[] forceNextStates;

        public AISelectItemAndPlacement(LootenannyPlayer correspondingPlayer, PlayerProfile.PlayerType aiDifficulty)
        {
            // set difficulty-dependent config values
            this.correspondingPlayer = correspondingPlayer;

            gridOfValues = new List<List<GridEntry>>();

            alreadyCheckedItems = new List<LootenannyItem>();

            // Hard only considers items worth at least 200 per block and Medium at least 75; Easy
            // takes anything. Single-block items and the late-round window skip this filter.
            minAcceptableValuePerBlock = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 200 : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 75 : 0;
            // A placement must score strictly above this value, or an item is trashed instead.
            // Easy accepts scores down to -49, so it will even cover better items.
            minAcceptableBlockScoreToBother = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 30 : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0 : -50;
            // int.MaxValue means Hard never stops the grid search early and always scans every
            // cell.
            minBlockScoreToImmediatelySucceed = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? int.MaxValue : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 75 : 0;
            // Only Hard penalises leaving empty neighbours; with 0 the neighbour checks in
            // ScorePlacementOfItem are skipped entirely.
            scorePenaltyPerUnoccupiedNeighbor = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 1 : 0;
            thinkDelay = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0.1f : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.5f : 0.8f;
            rotationDelay = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 0.1f : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.2f : 0.25f;
            normalizedMoveSpeed = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 1f : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 0.7f : 0.6f;
            // Easy uses 0, so isTimeAlmostUp stays false for it because TimeElapsed is never below
            // 0.
            payAttentionToTimeTime = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? 5 : aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? 3 : 0;

            shouldFavorTrashingLargerItems = false;

            minigameTimer_s = null;
        }
        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            // The timer only exists after the minigame starts, so it is looked up lazily on the
            // first update rather than in the constructor.
            if (minigameTimer_s == null)
            {
                minigameTimer_s = UnityEngine.Object.FindObjectOfType<TimerDisplay>(); // for some reason the normal singleton couldn't find it
            }

            base.OnUpdate(dt, out nextStates);

            // The timer counts down, so this is true once less time is left than the threshold,
            // for example during the last 5 seconds on Hard.
            isTimeAlmostUp = minigameTimer_s.TimeElapsed < payAttentionToTimeTime; // determine during runtime

            // Midgame states set by ConstructMidgameStates run once before any planning, so a held
            // item gets trashed first. The field is cleared so they do not repeat.
            if (forceNextStates != null)
            {
                nextStates = forceNextStates;
                forceNextStates = null;
                return false;
            }

            List<State> result = new List<State>();

            List<LootenannyItem> heldItems = new List<LootenannyItem>(correspondingPlayer.GetComponentInChildren<LootenannyQueue>().CurrentlyQueuedItems);

            // The value grid is rebuilt from the live grid every update, because the previous
            // plan's placeholder values would otherwise persist.
            ResetValueGrid();

            if (heldItems.Count > 0) // always need to call this because we may not still be holding items from earlier
            {
                var heldNonNullItems = heldItems.Where(item => item != null);
                if (heldNonNullItems.Count() > 0)
                {
                    result.AddRange(GetMovementsFor(new List<LootenannyItem>(heldNonNullItems)));
                }
                else
                {
                    // If the queue has only null slots, the AI idles and reports true.
                    nextStates = new State[] { new DoNothing() };
                    return true;
                }
            }
            nextStates = result.ToArray();
            return false;
        }
        private void ResetValueGrid()
        {
            gridOfValues.Clear();

            // set gridOfValues to mirror grid
            var grid = correspondingPlayer.Grid;
            for (int row = 0; row < grid.Count; ++row)
            {
                gridOfValues.Add(new List<GridEntry>());
                for (int col = 0; col < grid[0].Count; ++col)
                {
                    // Each cell holds the value per block of the item occupying it, or 0 when
                    // empty, so an empty cell scores an item's full value per block.
                    gridOfValues[row].Add(new GridEntry(grid[row][col].hasBlock ? grid[row][col].CurrentPlacedBlock.ParentItem.ValuePerBlock : 0,
                                                        grid[row][col].hasBlock ? grid[row][col].CurrentPlacedBlock.ParentItem : null));
                }
            }

            alreadyCheckedItems.Clear();
        }

        // expects that items are held in the Pickupper such that heldItem[0] is closest to pickupper.heldItem
        private List<State> GetMovementsFor(List<LootenannyItem> items)
        {
            List<State> outputMovements = new List<State>();

            ConstructMidgameStates();

            Queue<LootenannyItem> itemsPutBackOnConveyor = new Queue<LootenannyItem>();

            // This loop continues while placements displace grid items, and each displaced item is
            // planned in a later pass with the updated value grid.
            do
            {
                if (items.Count == 0) // if we're trashing the last held item, but still have to trash stuff on the grid: empty held items and trash stuff on the grid
                {
                    // The queue is non-empty here because the loop only repeats while it holds
                    // items.
                    items.Add(itemsPutBackOnConveyor.Dequeue());
                }

                // these temporary "score" something don't have anything to do with the gridOfValues/"valueOfGrid" variable; they are independent

                LootenannyItem bestItemToPlaceSoFar = null; // set to null because we might give up and trash the item
                int bestItemScoreSoFar = int.MinValue;
                Util.GridPos bestLocationSoFar = new Util.GridPos(-1, -1);
                int bestItemRotationSoFar = 0;

                foreach (LootenannyItem currentItem in items)
                {
                    // Low-value multi-block items are skipped. If every item is skipped, the best
                    // score stays int.MinValue and the trash branch is taken.
                    if (currentItem.ValuePerBlock < minAcceptableValuePerBlock && currentItem.BlockPositions.Length > 1 && !isTimeAlmostUp) // length 1 items are always super valuable
                    {
                        continue; // don't bother with thIS ONE
                    }

                    int bestRotationPlacementScoreSoFar = int.MinValue;
                    Util.GridPos bestRotationLocationSoFar = new Util.GridPos(-1, -1);
                    int bestRotationRotationSoFar = 0;

                    currentItemBlocks = new List<Vector2>(currentItem.BlockPositions);
                    currentItemValuePerBlock = currentItem.ValuePerBlock;

                    int scoreOfPlacementAttempt;

                    // A random start cell lets ties in the grid search resolve differently between
                    // updates.
                    int startingRow = core.Random.Range(0, gridOfValues.Count);
                    int startingCol = core.Random.Range(0, gridOfValues[0].Count);

                    // Each of the four quarter-turns is tried. After four Rotate calls,
                    // currentItemBlocks is back to its original orientation.
                    for (int numRotations = 0; numRotations < 4; numRotations++)
                    {
                        Util.GridPos locationOfPlacementAttempt = AIChooseBestFromGrid<GridEntry>.ChooseBest(gridOfValues, ScorePlacementOfItem, minBlockScoreToImmediatelySucceed, startingRow, startingCol, out scoreOfPlacementAttempt);
                        if (scoreOfPlacementAttempt > bestRotationPlacementScoreSoFar)
                        {
                            bestRotationPlacementScoreSoFar = scoreOfPlacementAttempt;
                            bestRotationLocationSoFar = locationOfPlacementAttempt;
                            bestRotationRotationSoFar = numRotations;
                        }
                        Rotate(currentItemBlocks, 1);
                    }
                    if (bestRotationPlacementScoreSoFar > bestItemScoreSoFar)
                    {
                        bestItemToPlaceSoFar = currentItem;
                        bestItemScoreSoFar = bestRotationPlacementScoreSoFar;
                        bestLocationSoFar = bestRotationLocationSoFar;
                        bestItemRotationSoFar = bestRotationRotationSoFar;
                    }
                }

                if (bestItemScoreSoFar > minAcceptableBlockScoreToBother) // stop to place bestItemToPlaceSoFar in bestLocationSoFar using bestItemRotationSoFar
                {
                    // Converts the target rotation into forward presses from the item's current
                    // rotation. The +40 keeps the operand non-negative; for example target 1 from
                    // current 3 gives (1-3+40)%4 = 2 presses.
                    int numRotated = (bestItemRotationSoFar - bestItemToPlaceSoFar.NumTimesRotated + 40) % 4;
                    // InsertRange at 0 puts later plans first, which assumes the state machine
                    // runs the array from its end.
                    outputMovements.InsertRange(0, ConstructNextStates(bestItemToPlaceSoFar, numRotated, correspondingPlayer.Grid[bestLocationSoFar.row][bestLocationSoFar.col].transform));
                    // we'll update bestItemToPlaceSoFar once this movement happens. It's fine to clobber stuff for block slot "evaluations", because we're about
                    // to move this item immediately out of the pickupper

                    List<Vector2> blockOffsetsAfterFuturePlacement = new List<Vector2>(bestItemToPlaceSoFar.BlockPositions);
                    Rotate(blockOffsetsAfterFuturePlacement, bestItemRotationSoFar);

                    for (int i = 0; i < blockOffsetsAfterFuturePlacement.Count; i++)
                    {
                        int row = bestLocationSoFar.row + (int)blockOffsetsAfterFuturePlacement[i].y;
                        int col = bestLocationSoFar.col + (int)blockOffsetsAfterFuturePlacement[i].x;
                        // float.MaxValue makes these cells score hugely negative for later
                        // placements in this same plan.
                        gridOfValues[row][col].value = float.MaxValue; // quick way to make it 0 prob
                    }


                    List<LootenannyItem> hitItemsNotAlreadyChecked = new List<LootenannyItem>();

                    for (int i = 0; i < blockOffsetsAfterFuturePlacement.Count; i++)
                    {
                        int row = bestLocationSoFar.row + (int)blockOffsetsAfterFuturePlacement[i].y;
                        int col = bestLocationSoFar.col + (int)blockOffsetsAfterFuturePlacement[i].x;

                        gridOfValues[row][col].value = float.MaxValue; // quick way to make it 0 prob

                        LootenannyItem collidingItem = correspondingPlayer.Grid[row][col].hasBlock ? correspondingPlayer.Grid[row][col].CurrentPlacedBlock.ParentItem : null;

                        if (collidingItem != null && !alreadyCheckedItems.Contains(collidingItem))
                        {
                            // Late in the round the AI does not start a chain of displacements; it
                            // discards the chosen item and returns only that movement.
                            if (isTimeAlmostUp)
                            {
                                LootenannyTrash trashCan = correspondingPlayer.GetComponentInChildren<LootenannyTrash>();
                                outputMovements.Clear();
                                outputMovements.InsertRange(0, ConstructNextStates(bestItemToPlaceSoFar, 0, trashCan.transform));
                                return outputMovements;
                            }
                            else
                            {
                                alreadyCheckedItems.Add(collidingItem);
                                hitItemsNotAlreadyChecked.Add(collidingItem);
                            }
                        }
                    }
                    // Smaller displaced items are queued first, so they are re-planned first.
                    var sortedHitItems = hitItemsNotAlreadyChecked.OrderBy(item => item.BlockPositions.Length);
                    foreach (LootenannyItem item in sortedHitItems)
                    {
                        itemsPutBackOnConveyor.Enqueue(item);
                    }
                }
                else // time to trash an item
                {
                    LootenannyTrash trashCan = correspondingPlayer.GetComponentInChildren<LootenannyTrash>();
                    // shouldFavorTrashingLargerItems is never set true here, so the last item in
                    // the list is the one trashed.
                    LootenannyItem itemToDispose = shouldFavorTrashingLargerItems ? items.OrderByDescending(item => item.BlockPositions.Length).First() : items[items.Count - 1];

                    outputMovements.InsertRange(0, ConstructNextStates(itemToDispose, 0, trashCan.transform));
                }

                // these coroutine state transitions need to happen after the sequence above is decided by the player
                if (items.Count == 1)
                {
                    // Frees the cells of the last remaining item, which may come back from the
                    // grid, by resetting its MaxValue marks to 0.
                    UpdateGridForShuffle(items[0], 0, float.MaxValue, false);
                }
                foreach (LootenannyItem item in itemsPutBackOnConveyor)
                {
                    // Displaced items' cells are set to 0 so later passes treat them as free;
                    // MaxValue marks from new placements are not overwritten.
                    UpdateGridForShuffle(item, float.MaxValue, 0, true);
                }

                // Everything left gets cleared; the next pass only looks at the item dequeued from
                // itemsPutBackOnConveyor.
                items.Clear(); // always clear, so we can grab the most recently trashed item back, above
            }
            while (itemsPutBackOnConveyor.Count > 0);

            // The plan ends with a think pause so that the next update replans against the grid as
            // it is then.
            outputMovements.Add(new RandomDelay(thinkDelay, thinkDelay)); // just always think again before trying again (this can happen if the ideal placement is around another item and this might change
            return outputMovements;
        }

        /// <summary>
        /// Builds pick up, rotate and carry as three states, in run order. numRotations presses are
        /// each followed by a release of equal length.
        /// </summary>
        private State[] ConstructNextStates(LootenannyItem item, int numRotations, Transform target)
        {
            List<PressButtonsOverTime.InputState> rotationStates = new List<PressButtonsOverTime.InputState>();
            for (int i = 0; i < numRotations; i++)
            {
                rotationStates.Add(new PressButtonsOverTime.InputState(rotationDelay, false, true, 0, 0)); // rotate
                rotationStates.Add(new PressButtonsOverTime.InputState(rotationDelay, false, false, 0, 0));
            }

            GoToPosAndDoThing firstPickupPos = new GoToPosAndDoThing(null, correspondingPlayer.GetComponentInChildren<shared.move.Pickupper>().transform, 
                item.FirstBlock.transform, null, 0.25f, GoToPosAndDoThing.PressA, normalizedMoveSpeed, Vector3.right, Vector3.up, null, 5f);
            PressButtonsOverTime rotatePickedUp = new PressButtonsOverTime(null, rotationStates.ToArray());
            GoToPosAndDoThing movePos = new GoToPosAndDoThing(null, item.FirstBlock.transform, target, null, 0.25f, GoToPosAndDoThing.PressA, normalizedMoveSpeed, Vector3.right, Vector3.up, null, 5f);

            // Keeping input between states means the held pickup is not dropped when a state is
            // handed over.
            firstPickupPos.ShouldNotCleanInputOnExit = true;
            movePos.ShouldNotCleanInputOnExit = true;

            return new State[] { firstPickupPos, rotatePickedUp, movePos };
        }

        /// <summary>
        /// Each step rotates (x,y) to (y,-x) a quarter turn about the pivot offset (0,0). Counts
        /// are taken mod 4, so 5 acts like 1.
        /// </summary>
        private void Rotate(List<Vector2> blockOffsets, int numRotations) // starting orientation is that blockOffsets[0] is the pivot block
        {
            for (int i = 0; i < blockOffsets.Count; i++)
            {
                for (int j = 0; j < numRotations % 4; j++)
                {
                    blockOffsets[i] = new Vector2(blockOffsets[i].y, -blockOffsets[i].x);
                }
            }
        }

        // if canReplaceLessThan is true, then all squares that are currently less than replaceThisValue will instead be updated with withThisValue;
        // if it is false, all squares that are currently equal to replaceThisValue will instead be updated with withThisValue
        private void UpdateGridForShuffle(LootenannyItem itemBeingShuffled, float replaceThisValue, float withThisValue, bool canReplaceLessThan)
        {
            List<Vector2> orientedBlockPositions = new List<Vector2>(itemBeingShuffled.BlockPositions);
            Rotate(orientedBlockPositions, itemBeingShuffled.NumTimesRotated);

            int firstBlockGridSpaceRow = 0;
            int firstBlockGridSpaceCol = 0;

            // Only applies when the item's first block sits over a grid space; items off the grid
            // leave the value grid unchanged.
            if (correspondingPlayer.Grid.GetIndexOf(itemBeingShuffled.FirstBlock.CurrentlyOverSpace, out firstBlockGridSpaceRow, out firstBlockGridSpaceCol))
            {
                for (int i = 0; i < orientedBlockPositions.Count; i++)
                {
                    int row = firstBlockGridSpaceRow + (int)orientedBlockPositions[i].y;
                    int col = firstBlockGridSpaceCol + (int)orientedBlockPositions[i].x;

                    float value = gridOfValues[row][col].value;
                    if ((!canReplaceLessThan && value == replaceThisValue) || (canReplaceLessThan && value < replaceThisValue))
                    {
                        gridOfValues[row][col].value = withThisValue;
                    }
                }
            }
        }

        /// <summary>
        /// The score is the lowest per-block gain over all covered cells (item value minus cell
        /// value), less the neighbour penalties, divided by the number of distinct items displaced.
        /// For example, a 100-per-block item over cells 0 and 40 with one item hit scores 60.
        /// </summary>
        private int ScorePlacementOfItem(List<List<GridEntry>> grid, int itemGridRow, int itemGridCol)
        {
            float minScoreSoFar = float.MaxValue;
            List<LootenannyItem> collidedItems = new List<LootenannyItem>();

            for (int i = 0; i < currentItemBlocks.Count; i++)
            {
                int row = itemGridRow + (int)currentItemBlocks[i].y;
                int col = itemGridCol + (int)currentItemBlocks[i].x;

                if (row < 0 || row >= grid.Count || col < 0 || col >= grid[0].Count)
                {
                    return int.MinValue; // effectively means this location is impossible to place in without rotating
                }

                // This is applied before the neighbour penalties, so penalties accumulate on the
                // running minimum for every block, including the pivot block.
                minScoreSoFar = System.Math.Min(minScoreSoFar, currentItemValuePerBlock - grid[row][col].value);

                if (scorePenaltyPerUnoccupiedNeighbor > 0)
                {
                    if (row > 0 && grid[row - 1][col].value == 0)
                        minScoreSoFar -= scorePenaltyPerUnoccupiedNeighbor;
                    if (row < grid.Count - 1 && grid[row + 1][col].value == 0)
                        minScoreSoFar -= scorePenaltyPerUnoccupiedNeighbor;
                    if (col > 0 && grid[row][col - 1].value == 0)
                        minScoreSoFar -= scorePenaltyPerUnoccupiedNeighbor;
                    if (col < grid[0].Count - 1 && grid[row][col + 1].value == 0)
                        minScoreSoFar -= scorePenaltyPerUnoccupiedNeighbor;
                }

                if (grid[row][col].item != null && !collidedItems.Contains(grid[row][col].item))
                {
                    collidedItems.Add(grid[row][col].item);
                }
            }
            // Math.Max keeps the divisor at least 1 when nothing is displaced.
            return (int)(minScoreSoFar / System.Math.Max(1, collidedItems.Count));
        }

        private class GridEntry
        {
            public float value;
            public LootenannyItem item;
            public GridEntry(float value, LootenannyItem item)
            {
                this.value = value;
                this.item = item;
            }
        }



        // if the player is mid-way holding/placing an item when their AI changes, retain the placement progress for them to continue
        public void ConstructMidgameStates()
        {
            if (correspondingPlayer.HeldItemCurrent == null)
            {
                return;
            }

            // kind of orphaning the logic for finding a good placement for this item, but this is for transitions from human control to AI control, so it shouldn't be a big deal
            LootenannyTrash trashCan = correspondingPlayer.GetComponentInChildren<LootenannyTrash>();
            GoToPosAndDoThing movePos = new GoToPosAndDoThing(null, correspondingPlayer.HeldItemCurrent.FirstBlock.transform, trashCan.transform, null, 0.25f, GoToPosAndDoThing.PressA, normalizedMoveSpeed, Vector3.right, Vector3.up, null, 5f);
            movePos.ShouldNotCleanInputOnExit = true;
            forceNextStates = new State[] { movePos };
        }
    }
}
