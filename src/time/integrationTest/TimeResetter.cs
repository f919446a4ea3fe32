/*
 * Sets the shared time scale back to 1 in Awake.
 */
using UnityEngine;

namespace time.integrationTest
{
	public class TimeResetter : MonoBehaviour
	{
		public void Awake()
		{
			Time.timeScale = 1;
		}
	}
}
