using System.Collections.Generic;
using player;
using shared;
using board.monster;

namespace core
{
    /// <summary>
    /// The one game object that outlives every scene, as the rest of the game sees it.
    /// </summary>
    public interface IGame
    {
        Save Save { get; }
        IList<PlayerProfile> CurrentPlayers { get; }
        time.Updater Updater { get; }
        time.Time Time { get; }
        SceneChanger SceneChanger { get; }
        Messenger Messenger { get; }
        PlayerProfile MenuPlayer { get; }
        PlayerProfile DefaultPlayerBackup { get; }
        MonsterScorer MonsterScorer { get; }
        bool IsApplicationQuitting { get; }

        void ReloadCurrentPlayers();
        void SetAsCurrentScene(SceneEntryPoint scene);
        void OnMainMenuEnter();
    }
}
