/*
 * Declares an empty component with no behaviour, usable only as a marker on a GameObject.
 */
using UnityEngine;

namespace minigame.BobsledRunGame
{
  public class FinishTag : MonoBehaviour
  {

  }
}
