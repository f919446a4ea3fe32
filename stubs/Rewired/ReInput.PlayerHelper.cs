// Stand-in for Rewired's ReInput.PlayerHelper: the players by id.
using System.Collections.Generic;

namespace Rewired
{
    public static partial class ReInput
    {
        public sealed class PlayerHelper
        {
            internal PlayerHelper()
            {
            }

            public int playerCount
            {
                get { return playerList.Count; }
            }

            public IList<Player> Players
            {
                get { return playerList.AsReadOnly(); }
            }

            /// <summary>The player with this id, or null.</summary>
            public Player GetPlayer(int playerId)
            {
                return playerId >= 0 && playerId < playerList.Count ? playerList[playerId] : null;
            }
        }
    }
}
