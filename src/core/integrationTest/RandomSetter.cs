/*
 * On Start, replaces the shared Random instance with a NotRandom built from the serialized values.
 */
using UnityEngine;
using core.random;

namespace core.integrationTest
{
	public class RandomSetter : MonoBehaviour
	{
		[SerializeField]
		private double[] notRandomValues;

		public void Start ()
		{
			Random.Instance = new NotRandom (notRandomValues);
		}
	}
}
