/*
 * Holds an inspector-set double on a GameObject, exposed through Value. The name shadows
 * System.Double here.
 */
using System;
using UnityEngine;
using static core.Callbacks;

namespace shared.objectWith
{
	public class Double: MonoBehaviour
	{
		[SerializeField]
		private double value;
		
		public double Value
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
