using player;
using shared.move;
using UnityEngine;
using Random = core.Random;

namespace minigame.BobsledRunGame
{
/// <summary>
/// AI driver that follows path nodes, escapes when stuck, skips ahead when a node takes too long,
/// and on hard difficulty boosts between nodes.
/// </summary>
public class BobsledRunGameAltAI : BobsledRunAI_base
{
    public BobsledRunGameAltAI(Rigidbody myRigidbody, Transform playerObject, BobsledRunPlayer player, PlayerProfile.PlayerType aiDifficulty)
        : base()
    {
        this.myRigidbody = myRigidbody;
        this.correspondingPlayerObject = playerObject;
        this.correspondingPlayer = player;
        // Any difficulty other than hard or medium is treated as easy.
        this.aiDifficulty = aiDifficulty == PlayerProfile.PlayerType.AI_Hard || aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? aiDifficulty : PlayerProfile.PlayerType.AI_Easy;

        this.turnSpeed = playerObject.GetComponent<shared.move.IHaveAngleDelta>().AngleDelta;
        this.fudgeEasy = 1.0f;
        this.fudgeMed = 1.0f;
        this.fudgeHard = 1.0f;
        this.shouldBezier = false;

        playerObject.GetComponentInChildren<PropelForward_WithBoost>().ForceKillCharge();
        highestCheckpointTracker = correspondingPlayerObject.GetComponent<TrackHighestCollidedCheckpoint>();
        mostRecentCheckpointTracker = playerObject.GetComponentInChildren<TrackMostRecentCollidedCheckpoint>();
    }

    protected override void ResetNode(BobsledRunAINode nextNode)
    {
        //Since we only care about the charge until the NEXT node, we ignore its value.
        if (targetNode != null && targetNode.boostAfter > 0)
        {
            // boostAfter is consumed as a distance: it is reduced by speed times time before a
            // charge starts.
            startChargeIn = targetNode.boostAfter;
        }
        chargeTargetPosition = nextNode.GetNextNode(aiDifficulty).transform.position;
        previousTargetNode = targetNode;
        nodeChangeTimer = 0;
        stuckTarget = null;
        base.ResetNode(nextNode);
    }

    public void SetInitialNode(BobsledRunAINode initialNode)
    {
        ResetNode(initialNode);
        Refresh();
    }

    public void Refresh()
    {
        chargeTimeMax = -1;
        startChargeIn = -1;
        chargeTargetPosition = Vector3.zero;
        isCharging = false;
        stuckTimer = -1;
        stuckTarget = null;
        previousTargetNode = null;
        nodeChangeTimer = 0;
        previousPositions.Clear();
    }

    //If we've crossed the finish line, our target node is no longer useful
    public void OnHitFinishLine()
    {
        targetNode = null;
        mostRecentCheckpointTracker.Reset();
    }

    protected override void CompleteOnUpdate(float dt, float angleToTarget, Vector3 targetPosition, Vector3 toTarget, Vector3 targetDirection)
    {
        //Flatten to the plane - this makes us adhere to gravity, and "forgets" hills.
        targetDirection = targetDirection.MultiplyBy(1.0f, 0, 1.0f);

        //track stuckness - save old positions, track when we are stuck and why.
        previousPositions.Enqueue(correspondingPlayerObject.transform.position);
        // Compares against the position about ten updates ago; less than 1 unit of movement over
        // that span counts as stuck.
        if (previousPositions.Count > 10)
        {
            var oldestPosition = previousPositions.Dequeue();
            if ((correspondingPlayerObject.transform.position - oldestPosition).magnitude > 1.0f)
            {
                stuckTimer = -1;
            }
            else if (stuckTimer < 0)
            {
                stuckTimer = 0;
            }
            if (stuckTimer >= 0)
            {
                stuckTimer += dt;
            }
            // After 0.8 s of being stuck, heads for the node's stuck offset, if it has one,
            // relative to the node.
            if (stuckTimer >= 0.8f && targetNode.stuckTarget != Vector3.zero)
            {
                stuckTarget = targetNode.stuckTarget + targetNode.transform.position;
            }
        }
        if (stuckTarget != null)
        {
            var toTargetSqrMagnitude = (correspondingPlayerObject.position - stuckTarget.Value).sqrMagnitude;
            // Within 3 units (squared 9) the escape point counts as reached.
            if(toTargetSqrMagnitude < 9.0f)
            {
                //Eh, good enough.
                stuckTarget = null;
            }
            else
            {
                targetPosition = stuckTarget.Value;
                toTarget = targetPosition - correspondingPlayerObject.position;
                targetDirection = toTarget.MultiplyBy(1.0f, 0, 1.0f).normalized;
            }
        }

        //skip ahead after timer runs out even if progress stopped
        nodeChangeTimer += dt;
        // If a node has been the target for over 3.5 s, steps back to a node no later than the
        // most recently touched checkpoint and continues from the one after it.
        if (nodeChangeTimer > 3.5f && targetNode != null)
        {
            //Skip to the next appropriate target node
            var candidateNextNode = targetNode;
            int recentCheckpointIndex = mostRecentCheckpointTracker.RecentCheckpointIndex;
            while (candidateNextNode.CheckpointIndex > recentCheckpointIndex)
            {
                candidateNextNode = candidateNextNode.GetPrevNode();
            }

            Refresh();
            ResetNode(candidateNextNode.GetNextNode(aiDifficulty));
            // Keeps the highest checkpoint in step with the node the AI was moved back to.
            highestCheckpointTracker.Reset(recentCheckpointIndex);
        }

        if (aiDifficulty == PlayerProfile.PlayerType.AI_Hard)
        {
            toTarget = (chargeTargetPosition - correspondingPlayerObject.position);
            if (isCharging)
            {
                chargeTimeMax -= dt;
                //If we're within our charge angle, or over time, charge off.
                angleToTarget = Vector3.Angle(correspondingPlayerObject.forward, toTarget);
                // Releases the charge once aimed within 15 degrees after the timer runs out, or
                // unconditionally 0.7 s past it.
                if ((chargeTimeMax < 0 && angleToTarget < 15.0f) || chargeTimeMax < -0.7f)
                {
                    isAButtonHit = false;
                    isCharging = false;
                }
            }
            else if (startChargeIn > 0)
            {
                startChargeIn -= myRigidbody.velocity.magnitude * dt;
                if (startChargeIn < 0)
                {
                    isAButtonHit = true;
                    // Charge lasts 0.63 to 0.84 s.
                    chargeTimeMax = 0.7f * Random.Range(0.9f, 1.2f);
                    isCharging = true;
                }
            }
        }

        horizontalInput = targetDirection.normalized.x;
        verticalInput = targetDirection.normalized.z;
    }

    protected override bool ShouldAdvanceTargetNode()
    {
        //If we're stuck on a spot, don't advance - we need that spot to stay as a target to fix it.
        if (stuckTarget != null)
        {
            return false;
        }

        //If the target node has no checkpoint, use the 'is within node distance' flag to decide what to do
        if (targetNode.CheckpointIndex < 0)
        {
            return isWithinTargetNodeRange;
        }

        //otherwise, we advance target AFTER going through a checkpoint.
        var currentCheckpointIndex = highestCheckpointTracker.HighestCollidedCheckpointIndex;
        // Checkpoint 0 needs an exact match, as the tracker starts at -1 and may be reset.
        return targetNode.CheckpointIndex != 0
            ? currentCheckpointIndex >= targetNode.CheckpointIndex
            : currentCheckpointIndex == 0;
    }

    
    //Alt properties
    Vector3 chargeTargetPosition;
    const float angleToTargetForBoost_c = 90;
    const float angleFaceForBoost_c = 90;

    bool isCharging;
    float chargeTimeMax = -1;
    float startChargeIn = -1;

    float stuckTimer = -1;
    Vector3? stuckTarget;

    BobsledRunAINode previousTargetNode;
    float nodeChangeTimer = -1;

    TrackHighestCollidedCheckpoint highestCheckpointTracker;
    TrackMostRecentCollidedCheckpoint mostRecentCheckpointTracker;

    System.Collections.Generic.Queue<Vector3> previousPositions = new System.Collections.Generic.Queue<Vector3>();
}
}
