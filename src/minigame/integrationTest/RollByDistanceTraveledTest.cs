/*
 * Accumulates how far this object has rotated about the chosen axes and reports whether that total
 * matches an expected ratio of another instance's total.
 */
using minigame.common;
using UnityEngine;

namespace minigame.integrationTest
{
  public class RollByDistanceTraveledTest : RollByDistanceTraveled
  {
    [SerializeField] private Vector3 rotationICareAbout;
    [SerializeField] private RollByDistanceTraveledTest target;
    [SerializeField] private float expectedRatioOfTarget;

    private float previousRotation;
    public float accumulatedRotation;
    public bool isCorrectRatio;

    public void Update()
    {
      float currentRotation = transform.eulerAngles.MultiplyBy(rotationICareAbout).magnitude;
      // Euler angles wrap at 360, so a drop is treated as a forward wrap; going from 350 to 10
      // adds -340 + 360 = 20.
      accumulatedRotation += currentRotation - previousRotation + ((currentRotation - previousRotation) < 0 ? 360 : 0);
      previousRotation = currentRotation;
      isCorrectRatio = Mathf.Approximately(accumulatedRotation / target.accumulatedRotation, expectedRatioOfTarget);
    }
  }
}
