/*
 * Clones the configured prefab as a child of this transform whenever SpawnThing is called.
 */
using minigame;
using minigame.integrationTest;
using shared;
using UnityEngine;

namespace minigame.integrationTest
{
public class SpawnOnInput : MonoBehaviour
{
  [SerializeField] private GameObject prefabToSpawn;
  
  public void SpawnThing()
  {
    ResourceLoader.Clone(prefabToSpawn, transform, false);
  }
}
}
