/*
 * Holds an inspector-set int on a GameObject, readable and writable through Value.
 */
using UnityEngine;
using static core.Callbacks;

namespace shared.objectWith
{
	public class Int: MonoBehaviour
	{
		[SerializeField]
		private int value;
		
		public int Value
		{
			get 
			{
				return value;
			}
			
			set 
			{
				this.value = value;
			}
		}
	}
}
