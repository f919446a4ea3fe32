/*
 * Builds the Smartography scene for both test classes and gives them helpers to drive the players.
 * Enter registers the cursor, correct-region and right-display prefabs. It then wires the
 * controller's fields and a map inside the EnterScene callback, adding the three-target displays
 * and round text only when alt is set, and afterwards reads back the controller and its players
 * list. SteerAndPress, PressHere and Release set a player's keys and share aHeld, which records
 * whether A was down after the last call so that each press is a fresh one. Scores reads the
 * controller's Scorer, and Timer reads its TimerDisplay.
 */
using System.Collections.Generic;
using System.Linq;
using minigame.Smartography;
using player;
using shared;
using shared.move;

using ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames
{
    /// <summary>
    /// The Smartography scenes (both variants): a 1920x1080 map on a RawImage with a collider
    /// (19.2 by 10.8 units around the origin), the cursor prefab (rigidbody, trigger, 2D movement,
    /// an Interactor on A behind a collision proxy), the correct-region prefab, and human cursors
    /// steered by the arrow keys.
    /// </summary>
    public abstract class SmartographyScene : ShortStepMinigameScene
    {
        /// <summary>
        /// Set at the end of Enter; players[p] is the player with index p.
        /// </summary>
        protected SmartographyController controller;
        protected List<SmartographyPlayer> players;

        /// <summary>
        /// T picks the controller type to build; alt picks the matching scene, videos and cursor
        /// prefab.
        /// </summary>
        protected T Enter<T>(bool alt, params PlayerProfile.PlayerType[] types) where T : SmartographyController
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterInstructionVideos(alt ? "Smartography_alt" : "Smartography", 1f);
            // One physics step a frame keeps the two-minute game quick.
            Time.fixedDeltaTime = Step;
            RegisterCursor(alt ? "Minigame/Smartography_alt/Player" : "Minigame/Smartography/Player", alt);
            GameObject region = Host.NewPrefab("Minigame/Smartography/CorrectRegion");
            BoxCollider regionCollider = region.AddComponent<BoxCollider>();
            // A 1.2-unit square trigger: a cursor counts as over a region only inside it.
            regionCollider.size = new Vector3(1.2f, 1.2f, 1f);
            regionCollider.isTrigger = true;
            region.AddComponent<SmartographyCorrectRegion>();
            Host.NewPrefab("Minigame/Smartography/RightDisplay");

            EnterScene(alt ? "Scenes/Minigame/Smartography_alt" : "Scenes/Minigame/Smartography", () =>
            {
                T built = BuildController<T>("Smartography");
                Transform root = built.transform;
                Transform canvas = root.Find("Canvas");
                // Spawns at x = -6, -2, 2 and 6, all at y = -3.
                Set(built, "playerSpawnPositions", Enumerable.Range(0, 4).Select(i =>
                {
                    Transform spawn = Child(root, "Spawn" + i).transform;
                    spawn.position = new Vector3(-6f + 4f * i, -3f, 0f);
                    return spawn;
                }).ToList());
                Set(built, "playerScoreOutputs", ScoreDisplays(canvas, 4).ToList());
                Set(built, "timerDisplay", Child<Text>(canvas, "Timer"));
                Set(built, "targetRegionOutput", Child<RawImage>(Child(canvas, "Target").transform, "Output"));
                Set(built, "staticDisplay", Child(canvas, "Static").GetComponent<RectTransform>());
                foreach (string field in new[] { "sfxStatic", "sfxStaticEnd", "sfxIntro" })
                {
                    Set(built, field, Audio(root, field));
                }
                Set(built, "introContainer", Child(root, "Intro"));
                Set(built, "mainCamera", root.GetComponentInChildren<UnityEngine.Camera>());
                Set(built, "screenFadeCover", Child<Image>(canvas, "Fade"));
                // Over the top edge, away from the map, so neither regions nor the computer players avoid anything on it.
                BoxCollider avoid = Child<BoxCollider>(root, "AvoidUI");
                avoid.transform.position = new Vector3(0f, 100f, 0f);
                Set(built, "avoidUIBounds", avoid);

                GameObject mapObject = Child(root, "Map");
                // A 1920 by 1080 texture on a 19.2 by 10.8 collider: 100 pixels per unit.
                mapObject.AddComponent<RawImage>().texture = new Texture2D(1920, 1080);
                mapObject.AddComponent<BoxCollider>().size = new Vector3(19.2f, 10.8f, 1f);
                SmartographyMap map = mapObject.AddComponent<SmartographyMap>();
                // The blank texture is clear everywhere: no alpha equals this, so no region counts as empty.
                Set(map, "defaultColorAlpha", 0.5f);
                Set(map, "avoidUIRegionBounds", avoid);
                // The map is told to buffer two targets.
                Set(map, "numTargetsToBuffer", 2);
                Set(built, "map", map);

                // The alternate controller shows three targets at once, each with its own static
                // display, plus a round number.
                if (alt)
                {
                    Set(built, "targetRegionOutputs", Enumerable.Range(0, 3).Select(i => Child<RawImage>(Child(canvas, "Target" + i).transform, "Output")).ToArray());
                    Set(built, "staticDisplays", Enumerable.Range(0, 3).Select(i => Child(canvas, "Static" + i).GetComponent<RectTransform>()).ToArray());
                    Set(built, "roundNumberOutput", Child<Text>(canvas, "Round"));
                }
            });
            // Read after the scene is entered; the cast back to T is valid because the object was
            // found as a T.
            controller = Object.FindObjectOfType<T>();
            players = Get<List<SmartographyPlayer>>(controller, "players");
            return (T)controller;
        }

        private static void RegisterCursor(string path, bool alt)
        {
            GameObject cursor = Host.NewPrefab(path);
            // No gravity, so the cursor stays where its movement puts it.
            cursor.AddComponent<Rigidbody>().useGravity = false;
            BoxCollider box = cursor.AddComponent<BoxCollider>();
            box.size = new Vector3(0.2f, 0.2f, 0.2f);
            box.isTrigger = true;
            Movement2D movement = cursor.AddComponent<Movement2D>();
            // Vertical input moves the cursor along y, the axis SteerAndPress uses for up and
            // down.
            Set(movement, "verticalAxis", Vector3.up);
            Interactor interactor = cursor.AddComponent<Interactor>();
            Set(interactor, "shouldUsePressA", true);
            CollisionProxy proxy = cursor.AddComponent<CollisionProxy>();
            // The proxy forwards the cursor's collisions to the Interactor that handles A presses.
            Set(proxy, "handlers", new List<MonoBehaviour> { interactor });
            // Alt cursors get SmartographyPlayer_alt; both are stored as SmartographyPlayer.
            SmartographyPlayer player = alt ? cursor.AddComponent<SmartographyPlayer_alt>() : cursor.AddComponent<SmartographyPlayer>();
            Set(player, "movementComponents", new List<MovementComponentBase> { movement, interactor });
            Set(player, "colliderForScoreRegion", box);
            // Right and wrong displays start hidden.
            foreach (string display in new[] { "rightRegionDisplay", "wrongRegionDisplay" })
            {
                GameObject shown = Child(cursor.transform, display);
                shown.SetActive(false);
                Set(player, display, shown);
            }
            foreach (string sfx in new[] { "sfxGood", "sfxBad", "sfxCharacterVoice" })
            {
                Set(player, sfx, Audio(cursor.transform, sfx));
            }
            Child<Animator>(cursor.transform, "Hand").gameObject.AddComponent<PlayerHandAnimator>();
            if (alt)
            {
                // Only alt cursors get the choice flag and the cursor and locked-in visuals;
                // MadeChoice in the alt tests reads this flag.
                Set(player, "didMakeChoice", cursor.AddComponent<shared.objectWith.Bool>());
                Set(player, "cursorVisual", Child<Image>(cursor.transform, "CursorVisual"));
                Image locked = Child<Image>(cursor.transform, "LockedIn");
                locked.enabled = false;
                Set(player, "lockedInVisual", locked);
            }
        }

        /// <summary>The correct regions of the round under way (none between rounds).</summary>
        protected List<GameObject> Regions()
        {
            // Drops null entries, so a list holding only nulls gives an empty result.
            return Get<List<GameObject>>(controller, "activeTargetRegionObjects").Where(r => r != null).ToList();
        }

        /// <summary>
        /// Steers player p's cursor toward target with the arrow keys; presses A (a fresh press)
        /// once the cursor is over it. Returns whether A went down this frame.
        /// </summary>
        protected bool SteerAndPress(int p, Vector3? target, bool shouldPress = true)
        {
            // Works in the map's x-y plane; with no target, delta is zero.
            Vector3 delta = target.HasValue ? target.Value - players[p].transform.position : Vector3.zero;
            const float near = 0.15f;
            // With no target, all four arrow keys are released.
            Host.SetKey(RightKeys[p], target.HasValue && delta.x > near);
            Host.SetKey(LeftKeys[p], target.HasValue && delta.x < -near);
            Host.SetKey(UpKeys[p], target.HasValue && delta.y > near);
            Host.SetKey(DownKeys[p], target.HasValue && delta.y < -near);
            // A goes down only when within 0.15 on both axes and not down after the last call.
            // While the cursor stays over the target, successive calls give true, false, true, and
            // so on.
            bool press = shouldPress && target.HasValue && Mathf.Abs(delta.x) <= near && Mathf.Abs(delta.y) <= near && !aHeld[p];
            aHeld[p] = press;
            Host.SetKey(AKeys[p], press);
            return press;
        }

        /// <summary>Presses A (a fresh press every other frame) where player p's cursor is.</summary>
        protected void PressHere(int p)
        {
            // Toggles A, so calling every frame gives a fresh press every other frame.
            aHeld[p] = !aHeld[p];
            Host.SetKey(AKeys[p], aHeld[p]);
        }

        protected void Release(int p)
        {
            // A null target releases every key, and clearing aHeld lets the next press go down at
            // once.
            SteerAndPress(p, null);
            aHeld[p] = false;
        }

        /// <summary>
        /// Whether each player's A was down after the last call, shared by the three key helpers.
        /// </summary>
        private readonly bool[] aHeld = new bool[4];

        protected double[] Scores()
        {
            minigame.Scorer scorer = Get<minigame.Scorer>(controller, "scorer");
            // Scores of players 0 to 3, read from the controller's Scorer.
            return Enumerable.Range(0, 4).Select(i => scorer.GetScore(i).Value).ToArray();
        }

        protected TimerDisplay Timer()
        {
            // The controller's TimerDisplay; tests read and set its TimeElapsed.
            return Get<TimerDisplay>(controller, "timer");
        }
    }
}
