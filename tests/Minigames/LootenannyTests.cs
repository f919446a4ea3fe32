/*
 * Builds the first Lootenanny scene in code and tests its grid scoring and rankings. Item makes a
 * piece out of blocks at cell offsets, and Player builds one side with its grid, trash, queue and
 * cursor. Build wires the controller to the four sides, the sounds, the timer and the intro item,
 * and RegisterItems registers the three item shapes the game loads. The tests then either let
 * computer players play, or put items straight onto grids with Place and compare the grids' scores
 * with the saved rankings.
 */
using System.Collections.Generic;
using audio;
using minigame.Lootenanny;
using player;
using shared.move;
using shared.objectWith;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Minigames
{
    public class LootenannyTests : BoardMinigameScene
    {
        const string ScenePath = "Scenes/Minigame/Lootenanny";

        LootenannyController controller;
        List<LootenannyPlayer> players;

        /// <summary>
        /// An item: LootenannyItem with its Int, and a block (with a collider) at each offset, in
        /// cells, the first the pivot.
        /// </summary>
        static GameObject Item(string name, float valuePerBlock, params Vector2[] offsets)
        {
            GameObject item = new GameObject(name);
            item.AddComponent<Int>();
            // One block per offset, each with a 0.8 collider, so blocks in neighbouring one-unit
            // cells do not overlap; every call here gives zero as the first offset.
            for (int i = 0; i < offsets.Length; i++)
            {
                GameObject block = Child(item.transform, "Block" + i);
                block.transform.localPosition = offsets[i];
                block.AddComponent<BoxCollider>().size = Vector3.one * 0.8f;
                block.AddComponent<LootenannyBlock>();
            }
            // The value is given per block, so an item's worth is its value times its block count:
            // an Ell is 3 × 80 = 240.
            Set(item.AddComponent<LootenannyItem>(), "valuePerBlock", valuePerBlock);
            return item;
        }

        /// <summary>
        /// A player's side, 20 units apart: a 5 by 6 grid at its origin, the trash at (-4, 2, 0.2),
        /// a queue of three slots right of the grid, the item canvas and a cursor (rigidbody,
        /// trigger, Movement2D on x and y, Pickupper).
        /// </summary>
        static LootenannyPlayer Player(Transform parent, int index)
        {
            GameObject root = Child(parent, "Player" + index);
            // Sides are 20 units apart along x, so the grids and cursors of different players
            // never meet.
            root.transform.position = new Vector3(index * 20, 0, 0);
            LootenannyPlayer player = root.AddComponent<LootenannyPlayer>();
            Child<LootenannyGrid>(root.transform, "Grid");
            Child<LootenannyTrash>(root.transform, "Trash").transform.localPosition = new Vector3(-4, 2, 0.2f);
            GameObject queue = Child(root.transform, "Queue");
            Transform[] slots = new Transform[3];
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = Child(queue.transform, "Slot" + i).transform;
                // Queue slots stand 8 units to the right of the side's origin, 3 units apart going
                // up.
                slots[i].localPosition = new Vector3(8, i * 3, 0);
            }
            Set(queue.AddComponent<LootenannyQueue>(), "slots", slots);
            Child<LootenannyItemCanvas>(root.transform, "ItemCanvas").gameObject.SetActive(false);
            GameObject cursor = Child(root.transform, "Cursor");
            cursor.transform.localPosition = new Vector3(2, 2, 0);
            Rigidbody body = cursor.AddComponent<Rigidbody>();
            body.useGravity = false;
            BoxCollider reach = cursor.AddComponent<BoxCollider>();
            reach.isTrigger = true;
            reach.size = Vector3.one * 0.5f;
            Movement2D movement = cursor.AddComponent<Movement2D>();
            Set(movement, "verticalAxis", Vector3.up);
            Set(movement, "maxSpeed", 8f);
            cursor.AddComponent<Pickupper>();
            return player;
        }

        /// <summary>
        /// The scene: the controller with its timer, the four players' sides, per player one item
        /// sound, the intro item over player 0's grid and the intro's end point and camera.
        /// </summary>
        void Build()
        {
            controller = BuildController<LootenannyController>("Lootenanny");
            Transform root = controller.transform;
            players = new List<LootenannyPlayer>();
            AudioPlayerMessaged.ListOf[] sounds = new AudioPlayerMessaged.ListOf[4];
            for (int i = 0; i < 4; i++)
            {
                players.Add(Player(root, i));
                // Each player gets a list that holds a single item sound.
                sounds[i] = new AudioPlayerMessaged.ListOf { list = new List<AudioPlayerMessaged> { Child<AudioPlayerMessaged>(root, "ItemSfx" + i) } };
            }
            Set(controller, "players", players);
            Set(controller, "itemSFXPlayersByPlayer", sounds);
            Set(controller, "timerDisplay", Child<Text>(Child(root, "TimerPanel").transform, "Timer"));
            // The intro item has two blocks, at (1, 1) and (2, 1), which puts it on player 0's
            // side because that side starts at the origin.
            GameObject introItem = Item("IntroItem", 10, Vector2.zero, Vector2.right);
            introItem.transform.position = new Vector3(1, 1, 0);
            Set(controller, "introItem", introItem.GetComponent<LootenannyItem>());
            Transform introEnd = Child(root, "IntroEnd").transform;
            introEnd.position = new Vector3(2, 2, 0);
            Set(controller, "introEndPos", introEnd);
            Set(controller, "sfxIntroCameraOut", Child<AudioPlayer>(root, "IntroSfx"));
            Set(controller, "introCamera", Child<UnityEngine.Camera>(root, "IntroCamera"));
        }

        static void RegisterItems()
        {
            RegisterInstructionVideos("Lootenanny");
            // Coin is one block of 300, Bar is three blocks in a row of 100 each, and Ell is three
            // blocks of 80 each, so the whole items are worth 300, 300 and 240.
            Host.RegisterResource("Minigame/Lootenanny/Items/Coin", Item("Coin", 300, Vector2.zero));
            Host.RegisterResource("Minigame/Lootenanny/Items/Bar", Item("Bar", 100, Vector2.zero, Vector2.right, new Vector2(2, 0)));
            Host.RegisterResource("Minigame/Lootenanny/Items/Ell", Item("Ell", 80, Vector2.zero, Vector2.right, Vector2.up));
        }

        [Fact]
        public void ComputerPlayersFillTheirGridsAndOutscoreAnIdleHuman()
        {
            CreateBoardGame(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Hard, PlayerProfile.PlayerType.AI_Medium, PlayerProfile.PlayerType.AI_Easy);
            RegisterItems();
            EnterScene(ScenePath, Build);

            ReadyAllPlayers(20f, 4f);
            // A destroyed item also compares equal to null under Unity's object equality, so
            // either outcome passes here.
            Assert.True(Get<LootenannyItem>(controller, "introItem") == null, "the intro did not throw its item away");
            List<int> rankings = RunUntilRanked(120f);

            // The idle human's grid scores 0, every computer player's grid scores, and each ranks
            // ahead of the human, who ends fourth.
            Assert.Equal(0, players[0].Grid.GetScore());
            for (int i = 1; i < 4; i++)
            {
                Assert.True(players[i].Grid.GetScore() > 0, "player " + i + " placed nothing");
                Assert.True(rankings[i] < rankings[0]);
            }
            Assert.Equal(4, rankings[0]);
        }
    
        /// <summary>Puts a new item on the player's grid with its first block at (row, col).</summary>
        void Place(int playerIndex, GameObject item, int row, int col)
        {
            // Only the row, the column and the player's grid are supplied; the other arguments are
            // passed as null or 0.
            item.GetComponent<LootenannyItem>().Initialize(null, 0, row, col, null, players[playerIndex].Grid);
        }

        [Fact]
        public void EachPlacedBlockScoresItsValueAndEqualGridsTie()
        {
            CreateBoardGame(PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.Human);
            RegisterItems();
            EnterScene(ScenePath, Build);

            ReadyAllPlayers(20f, 4f);
            // Player 0 gets an Ell worth 240; players 1 and 2 get items worth 300.
            Place(0, Item("Ell", 80, Vector2.zero, Vector2.right, Vector2.up), 0, 0);
            Place(1, Item("Bar", 100, Vector2.zero, Vector2.right, new Vector2(2, 0)), 2, 1);
            Place(2, Item("Coin", 300, Vector2.zero), 4, 5);
            // A coin put over part of player 3's bar takes its space and sends the bar away.
            Place(3, Item("Bar", 100, Vector2.zero, Vector2.right, new Vector2(2, 0)), 1, 0);
            Place(3, Item("Coin", 300, Vector2.zero), 1, 1);
            List<int> rankings = RunUntilRanked(120f);

            // Player 3's bar is gone after the coin took its space, so that grid holds only the
            // coin's 300.
            Assert.Equal(240, players[0].Grid.GetScore());
            Assert.Equal(300, players[1].Grid.GetScore());
            Assert.Equal(300, players[2].Grid.GetScore());
            Assert.Equal(300, players[3].Grid.GetScore());
            // Three grids at 300 share rank 1, and player 0 with 240 comes next at rank 4, because
            // the tied places count as used.
            Assert.Equal(new[] { 4, 1, 1, 1 }, rankings);
        }
}
}
