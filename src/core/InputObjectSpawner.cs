using core.command;
using shared;
using shared.objectWith;
using UnityEngine;
using static core.Callbacks;

namespace core
{
    /// <summary>
    /// Spawns an object each time an input fires: the spawner hands its command to addCommand
    /// (for example onto a player's A button stack) and takes it back through removeCommand when
    /// disposed. Each spawned object is tagged with playerIndex (its PlayerIndex component, added
    /// if it has none), so what it touches can tell who spawned it. The spawner lives as long as
    /// its command is held; it disposes itself on the first input after its parent is destroyed.
    /// </summary>
    public class InputObjectSpawner : ObjectSpawnerBase
    {
        private readonly VoidT<ICommand> removeCommand;
        private readonly ICommand spawnCommand;
        private readonly int playerIndex;

        public InputObjectSpawner(VoidT<ICommand> addCommand, VoidT<ICommand> removeCommand, GameObject objectToSpawn,
                                  Transform parent, IDoOnGameObject doOnSpawn, int playerIndex,
                                  string chanceResourcePath = null)
            : base(objectToSpawn, parent, doOnSpawn, chanceResourcePath)
        {
            this.removeCommand = removeCommand;
            this.playerIndex = playerIndex;
            spawnCommand = new ExecuteCommand(OnInput);
            addCommand(spawnCommand);
        }

        private void OnInput()
        {
            if (IsParentGone)
            {
                Dispose();
                return;
            }
            if (!isSpawningEnabled)
            {
                return;
            }
            GameObject spawned = Spawn();
            PlayerIndex tag = spawned.GetComponent<PlayerIndex>();
            if (tag == null)
            {
                tag = spawned.AddComponent<PlayerIndex>();
            }
            tag.playerIndex = playerIndex;
        }

        protected override void OnDispose()
        {
            removeCommand(spawnCommand);
        }
    }
}
