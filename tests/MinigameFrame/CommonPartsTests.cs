/*
 * Tests shared minigame pieces on bare GameObjects stepped by fixed frames: HealthBox damage,
 * flicker and death; FinishLine and WinRegion reporting; ExplodeIntoTris pooling;
 * RollByDistanceTraveled and ScaleUpAndDown; and SelectionAnimationController's turn and reaction.
 * Body gives any object a box collider and a gravity-free rigidbody, so it moves only when the
 * test sets its position. Hit uses such a body as a one-off damage source, Observer records
 * WinRegion alerts, and TestPlayer is a MinigamePlayer whose hooks do nothing.
 */
using System.Collections.Generic;
using core;
using minigame;
using minigame.common;
using player;
using shared;
using UnityEngine;
using Xunit;

namespace Tests.MinigameFrame
{
    public class CommonPartsTests : MinigameScene
    {
        /// <summary>
        /// Unity needs a rigidbody on at least one of two colliders for contact events, and without
        /// gravity the body stays wherever the test puts it.
        /// </summary>
        private static GameObject Body(string name, Vector3 position)
        {
            GameObject body = new GameObject(name);
            body.transform.position = position;
            body.AddComponent<BoxCollider>();
            body.AddComponent<Rigidbody>().useGravity = false;
            return body;
        }

        /// <summary>A damage source of that amount, moved onto the target on the next fixed step.</summary>
        private static void Hit(GameObject target, double damage)
        {
            // The rock starts 500 units away and is stepped once there, so it exists in the
            // physics world before it touches anything. Moving it onto the target and stepping
            // makes the single contact; destroying it and stepping again keeps it from hitting
            // twice.
            GameObject rock = Body("Rock", new Vector3(500f, 0f, 0f));
            rock.AddComponent<shared.objectWith.Double>().Value = damage;
            Host.Frame(Step);
            rock.transform.position = target.transform.position;
            Host.Frame(Step);
            Object.Destroy(rock);
            Host.Frame(Step);
        }

        private class Observer : IObserver
        {
            /// <summary>
            /// Messages are kept in arrival order, so a duplicate delivery would show as a repeated
            /// entry.
            /// </summary>
            public readonly List<string> alerts = new List<string>();

            public void Alert(IObservable alerter, string message)
            {
                alerts.Add(message);
            }
        }

        public class TestPlayer : MinigamePlayer
        {
            /// <summary>
            /// Exposes the protected Initialize so a test can attach a player profile.
            /// </summary>
            public void Init(PlayerProfile profile) { Initialize(profile); }
            public override void OnGameStart() { }
            public override void OnGameEnd() { }
            public override void DisableInput() { }
            protected override void EnableInput() { }
        }

        [Fact]
        public void AHealthBoxTakesEachHitOnceFlickersWhileInvincibleAndDiesAfterTheAnimation()
        {
            CreateGame();
            GameObject body = new GameObject("Player");
            // Kept inactive while fields are set, so the components' enable and start steps run
            // only after everything is in place, when the object is activated.
            body.SetActive(false);
            HealthBox health = body.AddComponent<HealthBox>();
            GameObject animated = new GameObject("Model");
            animated.transform.SetParent(body.transform, false);
            animated.AddComponent<Animator>();
            AnimatorAlerter alerter = animated.AddComponent<AnimatorAlerter>();
            MeshRenderer look = animated.AddComponent<MeshRenderer>();
            TestPlayer movement = body.AddComponent<TestPlayer>();
            Set(health, "damageAnimatorContainer", animated);
            Set(health, "visualObjectContainer", animated);
            // The movement script is the one switched off while the damage animation plays.
            Set(health, "disableForDamageAnimation", new List<MonoBehaviour> { movement });
            Set(health, "invincibilityTime", 0.5f);
            GameObject hitBox = Body("HitBox", Vector3.zero);
            hitBox.transform.SetParent(body.transform, false);
            // Hits land on the child collider and reach the health box through the proxy's handler
            // list.
            Set(hitBox.AddComponent<CollisionProxy>(), "handlers", new List<MonoBehaviour> { health });
            body.SetActive(true);
            int deaths = 0;
            health.Initialize(3, null, alerter, () => deaths++);
            Frames(1, Step);

            // From 3, one hit leaves 2 and disables movement; a second hit during the damage
            // animation changes nothing.
            Hit(body, 1);
            Assert.Equal(2d, health.Health.Value);
            Assert.False(movement.enabled);
            Hit(body, 1);
            Assert.Equal(2d, health.Health.Value);

            // The animation's end gives movement back and starts the invincibility flicker, which
            // must hide the renderer in at least one of the next ten steps.
            AnimationEvent(alerter, "Damage animation finished");
            Assert.True(movement.enabled);
            bool flickered = false;
            for (int i = 0; i < 10; i++)
            {
                Host.Frame(Step);
                flickered |= !look.enabled;
            }
            Assert.True(flickered);
            // Once the 0.5 s of invincibility has passed, a hit of 5 counts in full: 2 - 5 = -3,
            // so health is not clamped at zero, and death still waits for the animation to end.
            RunFor(0.3f);
            Hit(body, 5);
            Assert.Equal(-3d, health.Health.Value);
            AnimationEvent(alerter, "Damage animation finished");
            Assert.Equal(1, deaths);
            Assert.False(movement.enabled);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AHealthBoxEmptiedFromOutsideStillPlaysTheAnimationThenDies()
        {
            CreateGame();
            GameObject body = new GameObject("Player");
            body.SetActive(false);
            HealthBox health = body.AddComponent<HealthBox>();
            Animator animator = body.AddComponent<Animator>();
            AnimatorAlerter alerter = body.AddComponent<AnimatorAlerter>();
            Set(health, "damageAnimatorContainer", body);
            Set(health, "visualObjectContainer", body);
            Set(health, "disableForDamageAnimation", new List<MonoBehaviour>());
            Set(health, "damageAnimationTriggerName", "Hurt");
            body.SetActive(true);
            int deaths = 0;
            health.Initialize(3, null, alerter, () => deaths++);

            // Setting health from outside, with no hit, still sets the "Hurt" trigger, and the
            // death callback waits for the animation's end.
            health.Health.Value = 0;
            Frames(2, Step);
            Assert.True(animator.GetBool("Hurt"));
            Assert.Equal(0, deaths);
            AnimationEvent(alerter, "Damage animation finished");
            Assert.Equal(1, deaths);
        }

        /// <summary>A HealthBox on its own body, hit through a proxy child; flickering only if given a renderer.</summary>
        private static HealthBox HealthBody(bool withRenderer, out AnimatorAlerter alerter)
        {
            GameObject body = new GameObject("Player");
            body.SetActive(false);
            HealthBox health = body.AddComponent<HealthBox>();
            body.AddComponent<Animator>();
            alerter = body.AddComponent<AnimatorAlerter>();
            Set(health, "damageAnimatorContainer", body);
            // Without a renderer, visualObjectContainer stays unset and there is nothing to
            // flicker.
            if (withRenderer)
            {
                body.AddComponent<MeshRenderer>();
                Set(health, "visualObjectContainer", body);
            }
            Set(health, "disableForDamageAnimation", new List<MonoBehaviour>());
            Set(health, "invincibilityTime", 0.5f);
            GameObject hitBox = Body("HitBox", Vector3.zero);
            hitBox.transform.SetParent(body.transform, false);
            Set(hitBox.AddComponent<CollisionProxy>(), "handlers", new List<MonoBehaviour> { health });
            body.SetActive(true);
            return health;
        }

        [Fact]
        public void AHealthBoxWithoutAVisualTakesTheNextHitOnceTheAnimationEnds()
        {
            CreateGame();
            HealthBox health = HealthBody(false, out AnimatorAlerter alerter);
            health.Initialize(3, null, alerter, () => { });
            Frames(1, Step);

            // With no visual, a hit right after the animation ends still counts: 3 - 1 - 1 = 1.
            Hit(health.gameObject, 1);
            AnimationEvent(alerter, "Damage animation finished");
            Hit(health.gameObject, 1);
            Assert.Equal(1d, health.Health.Value);
        }

        [Fact]
        public void AHealthBoxEmptiedFromOutsideWhileFlickeringDiesAfterTheFlicker()
        {
            CreateGame();
            HealthBox health = HealthBody(true, out AnimatorAlerter alerter);
            int deaths = 0;
            health.Initialize(3, null, alerter, () => deaths++);
            Frames(1, Step);

            Hit(health.gameObject, 1);
            AnimationEvent(alerter, "Damage animation finished");
            // Health is emptied during the flicker; one more damage-animation end after it leads
            // to exactly one death.
            health.Health.Value = 0;
            RunFor(1f);
            AnimationEvent(alerter, "Damage animation finished");
            Assert.Equal(1, deaths);
        }

        [Fact]
        public void FinishLinesAndWinRegionsTellWhoCrossed()
        {
            game = CreateGame();
            Frames(1);
            // Both the line and the region are triggers, and the region sits 100 units up so a
            // body at the origin touches only the line.
            GameObject line = Body("FinishLine", Vector3.zero);
            line.GetComponent<BoxCollider>().isTrigger = true;
            FinishLine finishLine = line.AddComponent<FinishLine>();
            List<int> crossed = new List<int>();
            finishLine.Initialize(crossed.Add, true);
            GameObject region = Body("WinRegion", new Vector3(0f, 100f, 0f));
            region.GetComponent<BoxCollider>().isTrigger = true;
            WinRegion winRegion = region.AddComponent<WinRegion>();
            Observer observer = new Observer();
            winRegion.AddObserver(observer);
            winRegion.AddObserver(observer);
            GameObject[] players = new GameObject[3];
            for (int i = 0; i < players.Length; i++)
            {
                // Players start at x = 50, 100 and 150 and the stranger at -50, clear of both
                // triggers. Each then moves in with its own step, so the order of entries is
                // fixed.
                players[i] = Body("Player" + i, new Vector3(50f * (i + 1), 0f, 0f));
                // The TestPlayer with a profile is what sets players apart from the stranger,
                // which has none and is never reported.
                players[i].AddComponent<TestPlayer>().Init(game.CurrentPlayers[i]);
            }
            GameObject stranger = Body("Stranger", new Vector3(-50f, 0f, 0f));
            Frames(1, Step);

            stranger.transform.position = Vector3.zero;
            Frames(1, Step);
            players[2].transform.position = Vector3.zero;
            Frames(1, Step);
            players[0].transform.position = Vector3.zero;
            Frames(1, Step);
            // Player 2 crosses before player 0, and with this setup only that first crossing is
            // reported.
            Assert.Equal(new[] { 2 }, crossed);

            players[1].transform.position = region.transform.position;
            Frames(1, Step);
            players[0].transform.position = region.transform.position;
            Frames(1, Step);
            // The observer was added twice, yet of the two players entering the region only player
            // 1, the first, appears, and only once, as its index in text.
            Assert.Equal(new[] { "1" }, observer.alerts);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AnExplosionBreaksAMeshIntoPiecesUpToThePoolSizeAndClearsThemAway()
        {
            CreateGame();
            Mesh mesh = new Mesh();
            // Four vertices and twelve indices make four triangles: the square's two halves, plus
            // the same two with reversed winding.
            mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 2, 0), new Vector3(2, 2, 0) };
            mesh.triangles = new[] { 0, 1, 2, 2, 1, 3, 0, 2, 1, 1, 2, 3 };
            GameObject box = new GameObject("Box");
            box.transform.position = new Vector3(10f, 0f, 0f);
            box.AddComponent<MeshFilter>().sharedMesh = mesh;
            Renderer renderer = box.AddComponent<MeshRenderer>();
            GameObject pool = new GameObject("Pool");
            ExplodeIntoTris explode = new ExplodeIntoTris();
            explode.Initialize(pool.transform, 6);

            explode.ExplodeObject(1, 2f, new Vector3(3f, 3f, 3f), 1f, new[] { renderer });
            explode.ExplodeObject(1, 1f, Vector3.one, 1f, new[] { renderer });
            Frames(1, Step);

            // The first explosion takes one piece per triangle, four of them, leaving two of the
            // pool's six for the second explosion, which is why its container holds only two.
            Assert.Equal(2, pool.transform.childCount);
            Transform first = pool.transform.GetChild(0);
            // The piece container is placed at the exploded object's position.
            Assert.Equal(new Vector3(10f, 0f, 0f), first.position);
            Assert.Equal(4, first.childCount);
            Assert.Equal(2, pool.transform.GetChild(1).childCount);
            Transform piece = first.GetChild(0);
            // Each piece has a mesh of its own holding a single triangle's three vertices.
            Assert.Equal(3, piece.GetComponent<MeshFilter>().mesh.vertexCount);
            Vector3 center = piece.GetComponent<MeshFilter>().mesh.bounds.center;

            // After 1.1 s every container is gone from the pool, and a later explosion still gets
            // pieces.
            RunFor(1.1f);
            Assert.Equal(0, pool.transform.childCount);
            explode.ExplodeObject(2, 1f, Vector3.one, 1f, new[] { renderer });
            Assert.Equal(2, pool.transform.GetChild(0).childCount);
            Assert.NotEqual(Vector3.zero, center);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ABallRollsByTheDistanceItMovedAndAPopupScalesUpAndDown()
        {
            CreateGame();
            GameObject ball = new GameObject("Ball");
            ball.SetActive(false);
            ball.transform.localScale = Vector3.one * 2f;
            RollByDistanceTraveled roll = ball.AddComponent<RollByDistanceTraveled>();
            Set(roll, "localRotationAxis", Vector3.forward);
            ball.SetActive(true);
            Frames(1, Step);
            // With a scale of 2, moving π units turns the ball by 180°, as rolling with a radius
            // of 1 would.
            ball.transform.position = new Vector3(Mathf.PI, 0f, 0f);
            Frames(1, Step);
            Assert.InRange(Quaternion.Angle(Quaternion.identity, ball.transform.rotation), 179.9f, 180f);

            GameObject popup = Child(new GameObject("Canvas", typeof(RectTransform)).transform, "Popup");
            int finished = 0;
            // The popup starts at zero scale, reaches 0.9 after 1 s and is back to zero by 3.2 s.
            // It then calls back once and removes its component, which Unity's == reports as null.
            ScaleUpAndDown scale = ScaleUpAndDown.AddTo(popup, popup.GetComponent<RectTransform>(), 1f, () => finished++);
            Assert.Equal(Vector3.zero, popup.transform.localScale);
            RunFor(1f);
            Assert.Equal(Vector3.one * 0.9f, popup.transform.localScale);
            RunFor(2.2f);
            Assert.Equal(Vector3.zero, popup.transform.localScale);
            Assert.Equal(1, finished);
            Assert.True(scale == null);
        }

        [Fact]
        public void ASelectingCharacterTurnsAroundThinksAndReactsToTheResult()
        {
            game = CreateGame();
            Frames(1);
            PlayerProfile profile = game.CurrentPlayers[0];
            GameObject character = new GameObject("Character");
            character.SetActive(false);
            Animator animator = character.AddComponent<Animator>();
            PlayerFaceAnimator face = character.AddComponent<PlayerFaceAnimator>();
            SkinnedMeshRenderer faceRenderer = character.AddComponent<SkinnedMeshRenderer>();
            Material happy = new Material();
            Material sad = new Material();
            // Both faces share a name and differ by tag and eye material; "incorrect" is the one
            // expected after a wrong result.
            Set(face, "faces", new List<PlayerFaceAnimator.Face>
            {
                new PlayerFaceAnimator.Face { tag = "default", name = "HalvesCount_Select", eyes = happy },
                new PlayerFaceAnimator.Face { tag = "incorrect", name = "HalvesCount_Select", eyes = sad }
            });
            TestPlayer holder = character.AddComponent<TestPlayer>();
            character.SetActive(true);
            audio.AudioPlayer voice = Audio(character.transform, "Voice", "event:/Voice/" + profile.CharacterName);
            SelectionAnimationController selection = new SelectionAnimationController(holder, profile, animator, face, voice);
            int turned = 0;
            int reacted = 0;

            // The coroutine's first step sets Move_Speed to the profile's walk ratio. Within 3 s
            // it calls back once, faces the back direction (negative z), stops and sets
            // HalvesCount_Enter.
            holder.StartCoroutine(selection.TurnAround(true, () => turned++));
            Frames(1, Step);
            Assert.Equal(profile.TurnAroundWalkAnimationRatio, animator.GetFloat("Move_Speed"));
            RunFor(3f);
            Assert.Equal(1, turned);
            Assert.InRange(Vector3.Angle(Vector3.back, character.transform.forward), 0f, 0.1f);
            Assert.Equal(0f, animator.GetFloat("Move_Speed"));
            Assert.True(animator.GetBool("HalvesCount_Enter"));

            // A wrong result shows the sad eyes at once in material slot 1. After 0.6 s, past the
            // 0.5 passed in, the default eyes are back, the minor defeat is set and the voice
            // plays; the callback comes only after 2 more seconds.
            selection.OnResultsDisplayed(false, 0.5f, () => reacted++);
            Assert.Same(sad, faceRenderer.sharedMaterials[1]);
            RunFor(0.6f);
            Assert.Same(happy, faceRenderer.sharedMaterials[1]);
            Assert.True(animator.GetBool("IsDefeatedMinor"));
            Assert.True(voice.IsPlaying);
            Assert.Equal(0, reacted);
            RunFor(2f);
            Assert.Equal(1, reacted);
            Assert.Empty(Host.Exceptions);
        }
    }
}
