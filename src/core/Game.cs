using System.Collections.Generic;
using board.monster;
using input;
using player;
using shared;
using UnityEngine;

namespace core
{
    /// <summary>
    /// The one game object: it lives through every scene and holds the save, the clock, the
    /// updater, the scene changer, the messenger and the players.
    /// </summary>
    /// <remarks>
    /// Everything is made on first use, so a subclass that replaces Awake (a test game) still works.
    /// </remarks>
    [RequireComponent(typeof(Save), typeof(time.Updater), typeof(time.Time))]
    [RequireComponent(typeof(SceneChanger))]
    public class Game : MonoBehaviour, IGame
    {
        /// <summary>
        /// The file that lists the characters, under Resources.
        /// </summary>
        public const string CharacterDataResourcePath_c = "Player/characters";

        protected static IGame instance;

        public static IGame Instance
        {
            get { return instance; }
        }

        protected IList<PlayerProfile> currentPlayers;

        private Save save;
        private time.Updater updater;
        private time.Time time;
        private SceneChanger sceneChanger;
        private Messenger messenger;
        private PlayerProfile menuPlayer;
        private PlayerProfile defaultPlayerBackup;
        private MonsterScorer monsterScorer;
        private SceneEntryPoint currentScene;

        public void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void OnApplicationQuit()
        {
            IsApplicationQuitting = true;
        }

        public Save Save
        {
            get { return save ?? (save = GetComponent<Save>()); }
        }

        public time.Updater Updater
        {
            get { return updater ?? (updater = GetComponent<time.Updater>()); }
        }

        public time.Time Time
        {
            get { return time ?? (time = GetComponent<time.Time>()); }
        }

        public SceneChanger SceneChanger
        {
            get { return sceneChanger ?? (sceneChanger = GetComponent<SceneChanger>()); }
        }

        public Messenger Messenger
        {
            get { return messenger ?? (messenger = new Messenger()); }
        }

        public MonsterScorer MonsterScorer
        {
            get { return monsterScorer ?? (monsterScorer = new MonsterScorer()); }
        }

        public bool IsApplicationQuitting { get; private set; }

        /// <summary>
        /// The players of the saved board, loaded on first use.
        /// </summary>
        public virtual IList<PlayerProfile> CurrentPlayers
        {
            get
            {
                if (currentPlayers == null)
                {
                    ReloadCurrentPlayers();
                }
                return currentPlayers;
            }
        }

        /// <summary>
        /// Drives menus with the input of every human player.
        /// </summary>
        public PlayerProfile MenuPlayer
        {
            get { return menuPlayer ?? (menuPlayer = CreateAllHumansPlayer()); }
        }

        /// <summary>
        /// Stands in for the players where none of them is human, e.g. to pause a game of AIs.
        /// </summary>
        public PlayerProfile DefaultPlayerBackup
        {
            get { return defaultPlayerBackup ?? (defaultPlayerBackup = CreateAllHumansPlayer()); }
        }

        /// <summary>
        /// Makes a profile for each player of the saved board, humans reading the Rewired player
        /// of their index; AI players get their input from each scene.
        /// </summary>
        public void ReloadCurrentPlayers()
        {
            if (currentPlayers != null)
            {
                foreach (PlayerProfile oldPlayer in currentPlayers)
                {
                    oldPlayer.Dispose();
                }
            }

            CharacterDataLoader.Initialize(CharacterDataResourcePath_c);
            List<PlayerProfile> players = new List<PlayerProfile>();
            foreach (PlayerData playerData in Save.saveData.Board.Players)
            {
                PlayerProfile player = PlayerProfile.Create(playerData, CharacterDataLoader.GetDataFor(playerData.Character));
                if (playerData.InputType == PlayerProfile.PlayerType.Human)
                {
                    player.SetInputSource(new InputSourceHuman(player.rewiredPlayer), PlayerProfile.PlayerType.Human, false);
                }
                players.Add(player);
            }
            currentPlayers = players;
        }

        public void SetAsCurrentScene(SceneEntryPoint scene)
        {
            currentScene = scene;
        }

        /// <summary>
        /// Back at the main menu, the menu takes the input of every human player again, as the
        /// controllers are now assigned.
        /// </summary>
        public void OnMainMenuEnter()
        {
            MenuPlayer.SetInputSource(CreateAllHumansInput(), PlayerProfile.PlayerType.Human, false);
        }

        private PlayerProfile CreateAllHumansPlayer()
        {
            PlayerProfile player = new PlayerProfile(0);
            player.SetInputSource(CreateAllHumansInput(), PlayerProfile.PlayerType.Human, false);
            return player;
        }

        private IInputSource CreateAllHumansInput()
        {
            List<IInputSource> humans = new List<IInputSource>();
            foreach (Rewired.Player rewiredPlayer in Rewired.ReInput.players.Players)
            {
                humans.Add(new InputSourceHuman(rewiredPlayer));
            }
            return new InputSourceMenuAllHumans(humans.ToArray());
        }
    }
}
