using shared;
using UnityEngine;

namespace board
{
    /// <summary> 
    /// Basic space type - passing it burns a move, and landing on it with no moves left ends the turn. 
    /// </summary> 
    public class SpaceNormal : SpaceBase
    {
        protected override SpaceCommandBase GetACommand(BoardPlayer boardPlayer)
        {
            // Any moves left means passing through, so only a move is burned.
            if (boardPlayer.MovesLeft > 0)
            {
                return new SpaceBurnTurnACommand(boardPlayer);
            }
            return new SpaceEndTurnACommand(boardPlayer, board, this);
        }
    }
}
