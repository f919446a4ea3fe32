/*
 * Holds inspector-editable lists of 2D and 3D vectors on a GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace shared.objectWith
{
	public class ListOfVectors : MonoBehaviour
	{
		
		public List <Vector2> vector2s;
		
		public List <Vector3> vector3s;
	}
}
