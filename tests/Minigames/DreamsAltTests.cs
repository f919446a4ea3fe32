using System;
using System.Collections.Generic;
using System.Linq;
using audio;
using minigame;
using minigame.Dreams;
using player;
using shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames
{
    /// <summary>
    /// DreamsAlt: eight rounds; each shows a longer leading part of a fruit sequence, then drops a
    /// fruit on every sleeping player per sequence slot, one in four of them a decoy. Holding A
    /// chops: right for a decoy, a mistake for a sequence fruit; letting a decoy bounce off is a
    /// mistake too. Every player starts at 100 and loses a point a mistake.
    /// </summary>
    public class DreamsAltTests : RankedMinigameScene
    {
        /// <summary>Where the fruits dropped on a player start above it: they meet its top 1.5 s after they spawn.</summary>
        private const float DropHeight = 0.5f + 0.25f + 6.54f;

        private DreamsAltController controller;

        private void Enter(params PlayerProfile.PlayerType[] types)
        {
            CreateMinigameGame(Mode.Board, types);
            RegisterInstructionVideos("Dreams_alt");

            GameObject playerPrefab = Host.NewPrefab("Minigame/Dreams_alt/Player");
            DreamsAltPlayer player = playerPrefab.AddComponent<DreamsAltPlayer>();
            Set(player, "sfxCharacterVoice", Audio(playerPrefab.transform, "Voice"));
            Set(player, "sfxVoiceWaking", Audio(playerPrefab.transform, "VoiceWaking"));
            GameObject waking = Child(playerPrefab.transform, "Waking");
            waking.AddComponent<BoxCollider>();
            Set(waking.AddComponent<CollisionProxy>(), "handlers", new List<MonoBehaviour> { player });
            Set(player, "playerObject", waking);
            Set(Child<AddGameObjectForPlayerIndex>(waking.transform, "Character"), "gameObjectName", "DreamsModel");
            Set(Child<AdjustBlobShadowSize>(waking.transform, "Shadow"), "projector", Child<Projector>(waking.transform, "Projector"));
            foreach (PlayerProfile profile in game.CurrentPlayers)
            {
                GameObject model = Host.NewPrefab(profile.ResourcesPath + "/DreamsModel");
                model.AddComponent<Animator>();
                model.AddComponent<PlayerFaceAnimator>();
            }

            // One fruit above each player's place, dropped together.
            GameObject drop = Host.NewPrefab("Test/DreamsAlt/WakingDodge");
            for (int i = 0; i < 4; i++)
            {
                DreamsAltFruit fruit = Fruit(drop.transform, "Fruit" + i, true);
                fruit.transform.localPosition = new Vector3(3f * i, DropHeight, 0f);
            }

            EnterScene("Scenes/Minigame/Dreams_alt", () => Build(drop));
            controller = UnityEngine.Object.FindObjectOfType<DreamsAltController>();
        }

        /// <summary>A fruit with its renderers, pieces, sounds and particles; a falling body if it is to hit players.</summary>
        private static DreamsAltFruit Fruit(Transform parent, string name, bool falls)
        {
            GameObject go = Child(parent, name);
            DreamsAltFruit fruit = go.AddComponent<DreamsAltFruit>();
            MeshRenderer main = go.AddComponent<MeshRenderer>();
            main.materials = new[] { new Material() };
            Set(fruit, "mainFruitRenderer", main);
            GameObject chopped = Child(go.transform, "Chopped");
            MeshRenderer piece = Child<MeshRenderer>(chopped.transform, "Piece");
            piece.materials = new[] { new Material(), new Material() };
            piece.gameObject.AddComponent<Rigidbody>();
            Set(fruit, "fruitRenderersChopped", new Renderer[] { piece });
            Set(fruit, "chopped", chopped);
            Set(fruit, "rotator", go.AddComponent<RotateWithOscillation>());
            foreach (string sfx in new[] { "sfxOnBounce", "sfxOnBlock", "sfxDissipateGood", "sfxDissipateBad" })
            {
                UnparentedAudioOnPlay audio = Child<UnparentedAudioOnPlay>(go.transform, sfx);
                audio.AudioEventPath = "event:/Test/" + sfx;
                Set(fruit, sfx, audio);
            }
            Set(fruit, "dissipateParticlesGood", Child<ParticleSystem>(go.transform, "Good"));
            Set(fruit, "dissipateParticlesBad", Child<ParticleSystem>(go.transform, "Bad"));
            Set(fruit, "dissipateParticleMatGood", new Material());
            Set(fruit, "dissipateParticleMatBad", new Material());
            if (falls)
            {
                go.AddComponent<SphereCollider>().radius = 0.25f;
                Set(fruit, "myRigidbody", go.AddComponent<Rigidbody>());
                // Gone when it lands on the floor below the players.
                go.AddComponent<DestroyAfterMultipleCollisions>().numCollisionsRemaining = 2;
            }
            return fruit;
        }

        private static void Build(GameObject drop)
        {
            DreamsAltController c = BuildController<DreamsAltController>("DreamsAlt");
            Transform root = c.transform;
            Set(c, "wakingSpawnPositions", Enumerable.Range(0, 4).Select(i => new Vector3(3f * i, 0f, 0f)).ToArray());
            Set(c, "wakingDodgeBaseObject", drop);
            BoxCollider floor = Child<BoxCollider>(root, "Floor");
            floor.transform.position = new Vector3(4.5f, -3f, 0f);
            floor.size = new Vector3(20f, 2f, 40f);
            Transform targets = Child(root, "Targets").transform;
            targets.position = new Vector3(0f, 50f, 0f);
            Set(c, "targetFruits", Enumerable.Range(0, 18).Select(i => Fruit(targets, "Target" + i, false)).ToArray());
            Set(c, "targetFruitsContainer", targets);
            Set(c, "targetDisplayTimer", Child<Text>(root, "TargetTimer"));
            Set(c, "fruitWakingMaterials_outside", Enumerable.Range(0, 4).Select(i => new Material()).ToArray());
            Set(c, "fruitWakingMaterials_inside", Enumerable.Range(0, 4).Select(i => new Material()).ToArray());
            Set(c, "treeRustleAnimator", Child<Animator>(root, "Tree"));
            Set(c, "cloudIntroAnimator", Child<Animator>(root, "Clouds"));
            Set(c, "animatorAlerter", Child<AnimatorAlerter>(root, "Clouds"));
            Set(c, "screenFadeCover", Child<Image>(root, "Fade"));
            Set(c, "wakingCamera", Child<Camera>(root, "WakingCamera").transform);
            Set(c, "wakingCameraPostIntroTarget", Child(root, "WakingCameraTarget").transform);
            Set(c, "ambienceSFXPlayers", new[] { Audio(root, "Ambience") });
            Set(c, "playerScoreOutputs", Enumerable.Range(0, 4).Select(i => Child<Text>(root, "Mistakes" + i)).ToArray());
        }

        /// <summary>The intro runs; its clip's event tells the controller it has ended; the instructions are skipped.</summary>
        private void RunIntro()
        {
            RunFor(4.5f);
            UnityEngine.Object.FindObjectOfType<AnimatorAlerter>().AlertObservers("Intro ended");
            ReadyAllPlayers(3f, 6f);
        }

        private static bool IsInSequence(DreamsAltFruit fruit)
        {
            return Get<bool>(fruit, "isPartOfCorrectSequence");
        }

        /// <summary>The dropped fruit that will next reach player i, if any.</summary>
        private static DreamsAltFruit NextFruit(int i)
        {
            return UnityEngine.Object.FindObjectsOfType<DreamsAltFruit>()
                .Where(f => f.GetComponent<Rigidbody>() != null && Mathf.Abs(f.transform.position.x - 3f * i) < 1f
                    && Mathf.Abs(f.transform.position.z) < 1f && f.transform.position.y > -0.5f)
                .OrderBy(f => f.transform.position.y)
                .FirstOrDefault();
        }

        /// <summary>Human player 0 holds A while the next fruit to reach it is a decoy, and only then.</summary>
        private static void ChopDecoysOnly()
        {
            DreamsAltFruit next = NextFruit(0);
            Host.SetKey(AKeys[0], next != null && !IsInSequence(next));
        }

        [Fact]
        public void TheHumanChoppingOnlyDecoysBeatsTheComputerPlayers()
        {
            Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Hard, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Easy);
            RunIntro();
            List<int> rankings = RunUntilRanked(200f, ChopDecoysOnly, 0.05f);
            Assert.Equal("", controller.GetComponentsInChildren<Text>().First(t => t.name == "Mistakes0").text);
            Assert.Equal(1, rankings[0]);
            Assert.DoesNotContain(1, rankings.GetRange(1, 3));
        }

        /// <summary>
        /// Every mistake costs a point and adds an X: player 0 chops only the decoys (no mistake),
        /// player 1 chops every fruit (a mistake per sequence fruit), player 2 chops nothing (a
        /// mistake per decoy), player 3 chops only the sequence fruits (a mistake per fruit).
        /// </summary>
        [Fact]
        public void EveryWrongChopAndEveryDecoyLetThroughCostsAPoint()
        {
            Enter(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            RunIntro();
            HashSet<DreamsAltFruit> dropped = new HashSet<DreamsAltFruit>();
            RunUntil(() => Get<int>(controller, "currentRound") == 3, 60f, "the third round", () =>
            {
                for (int i = 0; i < 4; i++)
                {
                    DreamsAltFruit next = NextFruit(i);
                    if (next != null && i == 0)
                    {
                        dropped.Add(next);
                    }
                    bool coming = next != null;
                    bool decoy = coming && !IsInSequence(next);
                    Host.SetKey(AKeys[i], i == 0 ? decoy : i == 1 ? coming : i == 3 && coming && !decoy);
                }
            }, 0.05f);

            int decoys = dropped.Count(f => !IsInSequence(f));
            int inSequence = dropped.Count - decoys;
            Assert.Equal(4 + 6, dropped.Count);
            Assert.NotEqual(0, decoys);
            int[] expected = { 0, inSequence, decoys, inSequence + decoys };
            Scorer scorer = Get<Scorer>(controller, "scorer");
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(100d - expected[i], scorer.GetScore(i).Value);
                Assert.Equal(string.Concat(Enumerable.Repeat("X ", expected[i])), controller.GetComponentsInChildren<Text>().First(t => t.name == "Mistakes" + i).text);
            }
        }
    }
}
