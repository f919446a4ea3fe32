/*
 * Initializes a health box with a starting health and copies its current health into a float field
 * every frame, so tests can read it.
 */
using shared;
using UnityEngine;

namespace minigame.integrationTest
{
  public class HealthBoxTestInitializer : MonoBehaviour
  {
    [SerializeField] private common.HealthBox healthBox;
    [SerializeField] private double initialHealth;
    [SerializeField][Tooltip("Exposed for assertion.")]public float currentHealth;
    [SerializeField] private AnimatorAlerter animatorAlerter;
    public void Start()
    {
      healthBox.Initialize(initialHealth, null, animatorAlerter, () => {});
    }
    
    public void Update()
    {
      currentHealth = (float)healthBox.Health.Value;
    }
  }
}
