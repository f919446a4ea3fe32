/*
 * Each late frame checks held keys. D, E and B together change to the board main scene. M, E and N
 * together return to the main menu scene.
 */
using static core.Callbacks;
using time;
using UnityEngine;

namespace core.integrationTest
{
	public class DebugSceneSwitch : MonoBehaviour
	{
		public void LateUpdate ()
		{
			// GetKey reports held keys, so the request repeats every frame the keys stay down. The
			// first combination wins if both are held.
			if (Input.GetKey (KeyCode.D) && Input.GetKey (KeyCode.E) && Input.GetKey (KeyCode.B))
			{
				Game.Instance.SceneChanger.DoSceneChange ("Scenes/Board/MainScene", true);
			}
			else if (Input.GetKey (KeyCode.M) && Input.GetKey (KeyCode.E) && Input.GetKey (KeyCode.N))
			{
				Game.Instance.SceneChanger.ReturnToSpecificScene ("Scenes/Board/MainMenu");
			}
		}
	}
}
