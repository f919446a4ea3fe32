/*
 * On Start, uses Unity's Invoke to call the named method on target after delay seconds; Invoke
 * looks the method up by name.
 */
using UnityEngine;

namespace core.integrationTest
{
	public class CallOnAnObjectOnStart : MonoBehaviour
	{
		[SerializeField]
		private MonoBehaviour target;
		
		[SerializeField]
		private string methodToCall;
		
		[SerializeField] 
		private float delay;
		
		public void Start ()
		{
			target.Invoke (methodToCall, delay);
		}
	}
}
