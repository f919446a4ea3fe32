/*
 * Flags a cupcake object with whether it has already been a target.
 */
using UnityEngine;

namespace minigame.MindGamesGame
{
    public class CupcakeTag : MonoBehaviour
    {
        public bool HasBeenTarget;
    }
}
