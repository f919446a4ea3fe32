/*
 * Builds rigidbodies driven by movement components and volumes, runs fixed 0.02 s frames, and
 * checks positions, velocities, rotations and parenting. Scripted wraps timed inputs in a profile,
 * and Body makes a gravity-free rigidbody. Moving initializes a component with its profile before
 * enabling it. Components get their serialized fields through the scene's AddComponent
 * field-and-value pairs.
 */
using input.integrationTest;
using player;
using shared;
using shared.integrationTest;
using shared.move;
using UnityEngine;
using Xunit;
using static input.integrationTest.InputSourceTimed;

namespace Tests.Shared
{
    public class MoveTests : SharedScene
    {
        private static PlayerProfile Scripted(params InputState[] inputs)
        {
            return NewProfile(new InputSourceTimed(inputs));
        }

        private static Rigidbody Body(string name)
        {
            Rigidbody body = new GameObject(name).AddComponent<Rigidbody>();
            // With gravity off, only the component under test changes the body's velocity.
            body.useGravity = false;
            return body;
        }

        private static T Moving<T>(T component, PlayerProfile profile) where T : MovementComponentBase
        {
            // Initialize comes before EnableMovement; the jumper and boost below use the same
            // order with their longer Initialize calls.
            component.Initialize(profile);
            component.EnableMovement();
            return component;
        }

        [Fact]
        public void JumpSteerAndBoostFollowThePlayersInput()
        {
            Rigidbody jumperBody = Body("Jumper");
            Jumper jumper = AddComponent<Jumper>(jumperBody.gameObject, "myRigidbody", jumperBody, "jumpSpeed", 5f, "jumpHoldTime", 0.5f);
            jumper.Initialize(Scripted(new InputState(Inputs.AButton, 0.01f, 1f)), () => true, null);
            jumper.EnableMovement();
            Rigidbody boat = Body("Boat");
            boat.velocity = new Vector3(0f, 0f, 2f);
            Steer steer = AddComponent<Steer>(boat.gameObject, "rotationAxis", Vector3.up, "angleDelta", 90f);
            Moving(steer, Scripted(new InputState(Inputs.Horizontal, 0.01f, 1f)));
            Rigidbody rocket = Body("Rocket");
            PropelForward_WithBoost boost = AddComponent<PropelForward_WithBoost>(rocket.gameObject, "maxSpeed", 10f, "timeToMaxSpeed", 0f);
            bool hasBoosted = false;
            // The boost presses A, then releases it. The last callback records that the boost
            // fired.
            boost.Initialize(Scripted(new InputState(Inputs.AButton, 0.01f, 1f), new InputState(Inputs.AButton, 1f, 0f)), 0.5f, () => { }, () => hasBoosted = true);
            boost.EnableMovement();

            Frames(25, 0.02f);
            // After 25 frames of 0.02 s (0.5 s), the jumper is moving up at its jump speed of 5
            // and the boost meter reads 0.1.
            Assert.Equal(5f, jumperBody.velocity.y);
            Assert.Equal(0.1f, boost.NormalizedValue);
            Frames(25, 0.02f);
            Frames(20, 0.02f);

            // After 70 frames (1.4 s) the boat has turned between 120 and 126.5 degrees. Its
            // velocity still points along its forward to within 0.001, so the speed turned with
            // the hull.
            Assert.InRange(Quaternion.Angle(Quaternion.identity, boat.rotation), 120f, 126.5f);
            Assert.Equal(0f, Vector3.Dot(boat.velocity.normalized, boat.transform.forward) - 1f, 3);
            Assert.True(hasBoosted);
            // By then the rocket moves forward at between 4 and its maximum speed of 10.
            Assert.InRange(rocket.velocity.z, 4f, 10f);
        }

        [Fact]
        public void TurningConstantVelocityAndPickingUp()
        {
            GameObject turner = new GameObject("Turner");
            TurnTowardsInput turn = AddComponent<TurnTowardsInput>(turner, "axisOfRotation", Vector3.up, "forwardDirection", Vector3.forward,
                "verticalInputDirection", Vector3.forward, "horizontalInputDirection", Vector3.right, "angleDeltaPerSecond", 180f, "angleTolerance", 1f);
            Moving(turn, Scripted(new InputState(Inputs.Horizontal, 0.01f, 1f)));
            Rigidbody drifter = Body("Drifter");
            SetConstantVelocity constant = AddComponent<SetConstantVelocity>(drifter.gameObject, "myRigidbody", drifter, "velocity", new Vector3(1f, 0f, 0f));
            constant.EnableMovement();
            Rigidbody carrier = Body("Carrier");
            carrier.gameObject.AddComponent<BoxCollider>();
            Pickupper pickupper = Moving(carrier.gameObject.AddComponent<Pickupper>(), Scripted(
                new InputState(Inputs.AButton, 0.1f, 1f), new InputState(Inputs.AButton, 0.1f, 0f)));
            GameObject crate = new GameObject("Crate");
            crate.AddComponent<BoxCollider>().isTrigger = true;
            crate.transform.position = new Vector3(0.5f, 0f, 0f);
            Crate pickupable = crate.AddComponent<Crate>();

            Frames(60, 0.02f);

            // Holding right turns the turner 90 degrees from forward at 180 degrees per second,
            // well inside the 1.2 s run.
            Assert.Equal(90f, Vector3.SignedAngle(Vector3.forward, turner.transform.forward, Vector3.up), 0);
            // One unit per second for 60 × 0.02 = 1.2 s gives x ≈ 1.2.
            Assert.Equal(1.2f, drifter.position.x, 1);
            Assert.True(pickupable.IsHeld);
            Assert.Same(carrier.transform, crate.transform.parent);
            // The crate at x = 0.5 overlaps the carrier. It ends parented to the carrier and
            // snapped to its origin.
            Assert.Equal(Vector3.zero, crate.transform.localPosition);
        }

        /// <summary>
        /// A minimal pickupable that always allows being put down.
        /// </summary>
        private class Crate : PickupableBase
        {
            public override bool CanPutDown()
            {
                return true;
            }
        }

        [Fact]
        public void CollisionVolumesCarryWarpAndSlowWhatEntersThem()
        {
            GameObject platform = new GameObject("Platform");
            platform.AddComponent<BoxCollider>().isTrigger = true;
            AddComponent<ReparentCollidingToSelf>(platform, "parentTransform", platform.transform);
            GameObject warp = new GameObject("Warp");
            warp.AddComponent<BoxCollider>().isTrigger = true;
            warp.transform.position = new Vector3(10f, 0f, 0f);
            AddComponent<WarpVolume>(warp, "warpTrajectory", new Vector3(0f, 0f, 20f));
            GameObject slow = new GameObject("Slow");
            slow.AddComponent<BoxCollider>().isTrigger = true;
            slow.transform.position = new Vector3(0f, 0f, -10f);
            slow.transform.localScale = new Vector3(4f, 1f, 4f);
            AddComponent<SlowAndSpeedUpCollided>(slow, "normalizedSlowFactor", 0.5f, "velocityMask", new Vector3(1f, 0f, 1f));

            Rigidbody rider = Body("Rider");
            rider.gameObject.AddComponent<BoxCollider>();
            rider.transform.position = new Vector3(0.5f, 0f, 0f);
            Rigidbody jumper = Body("Jumper");
            jumper.gameObject.AddComponent<BoxCollider>();
            jumper.gameObject.AddComponent<MovableTag>();
            jumper.transform.position = new Vector3(8.5f, 0f, 0f);
            // The jumper's box edge starts 0.5 short of the warp's edge at x = 9.5. At 5 units per
            // second it arrives after about 0.1 s (5 frames), and the warp sends it to about z =
            // 20 within the first 10 frames.
            jumper.velocity = new Vector3(5f, 0f, 0f);
            Rigidbody slowed = Body("Slowed");
            slowed.gameObject.AddComponent<BoxCollider>();
            // The slowed body starts 1 unit below the slow volume, which spans z = -12 to -8. At
            // speed 2 it enters after about 0.5 s and ends slower than 2 but not below 1.
            slowed.transform.position = new Vector3(0f, 0f, -13f);
            slowed.velocity = new Vector3(0f, 0f, 2f);

            Frames(10, 0.02f);
            Assert.Same(platform.transform, rider.transform.parent);
            Assert.InRange(jumper.position.z, 19.9f, 20.1f);
            Frames(40, 0.02f);

            Assert.InRange(slowed.velocity.z, 1f, 1.99f);
            // The rider's world position is unchanged by being reparented to the platform.
            Assert.Equal(new Vector3(0.5f, 0f, 0f), rider.transform.position);
        }

        [Fact]
        public void LerpsReachTheirEndValues()
        {
            GameObject mover = new GameObject("Mover");
            GameObject target = new GameObject("Target");
            target.transform.position = new Vector3(2f, 4f, 0f);
            AddComponent<CoroutineTest_Position>(new GameObject("Test"), "myTransform", mover.transform,
                "targetPosition", target.transform, "duration", 0.5f, "delay", 0.01f, "lerpFunctionName", "SmoothStep");

            Frames(10, 0.02f);
            // After 0.2 s of a 0.5 s lerp, the mover is expected part-way between its start and
            // the target.
            Assert.InRange(mover.transform.position.x, 0.01f, 1.99f);
            Frames(40, 0.02f);

            Assert.Equal(new Vector3(2f, 4f, 0f), mover.transform.position);
        }
    }
}
