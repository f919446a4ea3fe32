/*
 * Exposes two raw images and a text field for other code to assign.
 */
namespace minigame.CountOnIt
{
	using UnityEngine;
	using UnityEngine.UI;

	public class CountOnItAnswerCard : MonoBehaviour
	{
		public RawImage IconOutput;
		public Text TextOutput;
		public RawImage InputOutput;
	}
}
