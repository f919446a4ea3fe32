/*
 * Builds the standard and alt Balloon Brouhaha scenes for tests. Each entry registers the
 * character model, its own player prefab and its instruction videos, then enters the scene with a
 * builder that wires the controller's camera fields. It returns the controller found once the
 * scene is up. PumpLikeAHuman drives a player's A and B keys from the pumps' normalized positions.
 */
using minigame.BalloonBrouhaha;
using minigame.common;
using UnityEngine.UI;
using player;
using UnityEngine;

namespace Tests.Minigames
{
    /// <summary>
    /// The Balloon Brouhaha scene: its controller with the camera framing transforms, and the
    /// player prefab (balloon, two pumps with a character model each, box renderers, sounds).
    /// </summary>
    public abstract class BalloonBrouhahaScene : MinigameWithModelsScene
    {
        protected BalloonBrouhahaController Enter(params PlayerProfile.PlayerType[] types)
        {
            // The prefab, models and videos are registered before EnterScene, whose builder runs
            // when the scene is entered.
            CreateMinigameGame(Mode.Board, types);
            RegisterCharacterModels("BalloonBrouhahaModel");
            RegisterPlayer();
            RegisterInstructionVideos("BalloonBrouhaha");
            EnterScene("Scenes/Minigame/BalloonBrouhaha", () =>
            {
                BalloonBrouhahaController controller = BuildController<BalloonBrouhahaController>("BalloonBrouhaha");
                Set(controller, "mainCamera", controller.GetComponentInChildren<Camera>());
                Set(controller, "mainCameraInitial", Child(controller.transform, "Initial").transform);
                Transform target = Child(controller.transform, "Target").transform;
                // Only the standard variant gives Target a position, (0, 10, -20); the alt variant
                // leaves both camera transforms where Child creates them.
                target.position = new Vector3(0f, 10f, -20f);
                Set(controller, "mainCameraTarget", target);
            });
            return Object.FindObjectOfType<BalloonBrouhahaController>();
        }

        protected BalloonBrouhahaAltController EnterAlt(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterCharacterModels("BalloonBrouhahaModel");
            RegisterAltPlayer();
            RegisterInstructionVideos("BalloonBrouhaha_alt");
            EnterScene("Scenes/Minigame/BalloonBrouhaha_alt", () =>
            {
                BalloonBrouhahaAltController controller = BuildController<BalloonBrouhahaAltController>("BalloonBrouhaha_alt");
                Set(controller, "mainCamera", controller.GetComponentInChildren<Camera>());
                Set(controller, "mainCameraInitial", Child(controller.transform, "Initial").transform);
                Set(controller, "mainCameraTarget", Child(controller.transform, "Target").transform);
            });
            return Object.FindObjectOfType<BalloonBrouhahaAltController>();
        }

        static void RegisterAltPlayer()
        {
            GameObject root = Host.NewPrefab("Minigame/BalloonBrouhaha_alt/Player");
            BalloonBrouhahaAltPlayer player = root.AddComponent<BalloonBrouhahaAltPlayer>();
            GameObject balloon = Child(root.transform, "Balloon");
            Set(player, "balloonAnimator", balloon.AddComponent<Animator>());
            Set(player, "balloonFaceAnimator", balloon.AddComponent<PlayerFaceAnimator>());
            GameObject pump = Child(root.transform, "Pump");
            Set(player, "pumpAnimator", pump.AddComponent<Animator>());
            // The pump's model is looked up by the same name that RegisterCharacterModels
            // registers.
            Set(Child<AddGameObjectForPlayerIndex>(pump.transform, "Model"), "gameObjectName", "BalloonBrouhahaModel");
            Canvas canvas = Child<Canvas>(root.transform, "Inputs");
            Child<GridLayoutGroup>(canvas.transform, "Grid");
            Set(player, "inputsCanvas", canvas);
            // One row per input of the longest sequence (16), holding its first and second input.
            RawImage[] firsts = new RawImage[16];
            RawImage[] seconds = new RawImage[16];
            for (int i = 0; i < firsts.Length; i++)
            {
                GameObject row = Child(canvas.transform, "Row" + i);
                firsts[i] = Child<RawImage>(row.transform, "First");
                // Each slot image also gets an InputOutput component on its object, one per First
                // and one per Second image.
                firsts[i].gameObject.AddComponent<ui.InputOutput>();
                seconds[i] = Child<RawImage>(row.transform, "Second");
                seconds[i].gameObject.AddComponent<ui.InputOutput>();
            }
            Set(player, "inputsOutputsFirst", firsts);
            Set(player, "inputsOutputsSecond", seconds);
            Set(player, "sfxCharacterVoice", Audio(root.transform, "Voice"));
            Set(player, "sequenceOccurrencesOutput", Child<Text>(canvas.transform, "Occurrences"));
            GameObject cursor = Child(canvas.transform, "Cursor");
            // Only the Good tag sets isGood; the Bad tag keeps its default.
            Set(Child<GoodBadTag>(cursor.transform, "Good"), "isGood", true);
            Child<GoodBadTag>(cursor.transform, "Bad");
            Set(player, "cursorObject", cursor);
            Set(player, "sfxPenalty", Audio(root.transform, "Penalty"));
            Set(player, "balloonBurstSfx", Audio(root.transform, "Burst"));
            // The two pump-down sounds are partial audio players, unlike the plain Audio children.
            Set(player, "pumpDownSfx", Child<audio.AudioPlayerPartial>(root.transform, "Down"));
            Set(player, "pumpDownSfxLonger", Child<audio.AudioPlayerPartial>(root.transform, "DownLonger"));
            Set(player, "pumpUpSfx", Audio(root.transform, "Up"));
        }

        static void RegisterPlayer()
        {
            GameObject root = Host.NewPrefab("Minigame/BalloonBrouhaha/Player");
            BalloonBrouhahaPlayer player = root.AddComponent<BalloonBrouhahaPlayer>();
            GameObject balloon = Child(root.transform, "Balloon");
            Set(player, "balloonAnimator", balloon.AddComponent<Animator>());
            Set(player, "balloonFaceAnimator", balloon.AddComponent<PlayerFaceAnimator>());
            Child<SkinnedMeshRenderer>(balloon.transform, "Mesh");
            // The field names are composed from the letter, giving pumpAAnimator,
            // pumpABoxRenderer, pumpSfxPlayerADown and so on for A, and the same for B, so they
            // must match the player's fields exactly.
            foreach (string pump in new[] { "A", "B" })
            {
                GameObject container = Child(root.transform, "Pump" + pump);
                Set(player, "pump" + pump + "Animator", container.AddComponent<Animator>());
                MeshRenderer box = Child<MeshRenderer>(container.transform, "Box");
                // Each box gets a material of its own, so the renderer does not start without one.
                box.sharedMaterial = new Material();
                Set(player, "pump" + pump + "BoxRenderer", box);
                AddGameObjectForPlayerIndex model = Child<AddGameObjectForPlayerIndex>(container.transform, "Model");
                Set(model, "gameObjectName", "BalloonBrouhahaModel");
                Set(player, "pumpSfxPlayer" + pump + "Down", Audio(root.transform, pump + "Down"));
                Set(player, "pumpSfxPlayer" + pump + "Up", Audio(root.transform, pump + "Up"));
            }
            Set(player, "balloonBurstSfx", Audio(root.transform, "Burst"));
        }

        /// <summary>
        /// A human working both pumps through the keyboard as a player would: holds a pump's key
        /// until the pump is fully down, lets go until it is up again.
        /// </summary>
        protected static void PumpLikeAHuman(BalloonBrouhahaPlayer player, int playerIndex)
        {
            // The first player's keys are at index 0, so playerIndex must match the key arrays'
            // order.
            PumpKey(AKeys[playerIndex], player.GetPumpACurrentValueNormalized());
            PumpKey(BKeys[playerIndex], player.GetPumpBCurrentValueNormalized());
        }

        static void PumpKey(KeyCode key, float pump)
        {
            // Hysteresis: the key is released only at 0.99 or above and pressed only at 0.01 or
            // below. In between it is left as it is, so a pump at 0.5 on its way down stays held
            // and one on its way up stays released.
            if (pump >= 0.99f)
            {
                Host.SetKey(key, false);
            }
            else if (pump <= 0.01f)
            {
                Host.SetKey(key, true);
            }
        }
    }
}
