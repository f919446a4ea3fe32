/*
 * Gives one boxed score to both a collision scorer and a display at Awake, so both work on the
 * same score object.
 */
using core;
using UnityEngine;

namespace minigame.integrationTest
{
  public class ScoreOnCollisionSetup : MonoBehaviour
  {
    [SerializeField] private ScoreOnCollision scoreOnCollision;
    [SerializeField] private ui.BoxedValueDisplayer_Double scoreOutput;

    public void Awake()
    {
      Box<double> score = new Box<double>();
      scoreOutput.SetDisplayedObject(score);
      scoreOnCollision.SetScoreObject(score);
    }
  }
}
