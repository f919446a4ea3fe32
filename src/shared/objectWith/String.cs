/*
 * Holds an inspector-set string on a GameObject, exposed through Value. The name shadows
 * System.String here.
 */
using System;
using UnityEngine;
using static core.Callbacks;

namespace shared.objectWith
{
	public class String: MonoBehaviour
	{
		[SerializeField]
		private string value;
		
		public string Value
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
