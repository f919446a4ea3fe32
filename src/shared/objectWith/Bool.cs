/*
 * Holds an inspector-set bool on a GameObject, readable and writable through Value.
 */
using UnityEngine;
using static core.Callbacks;

namespace shared.objectWith
{
	public class Bool: MonoBehaviour
	{
		[SerializeField]
		private bool value;
		
		public bool Value
		{
			get 
			{
				return this.value;
			}
			
			set 
			{
				this.value = value;
			}
		}
	}
}
