/*
 * Holds a Unity camera reference on a GameObject. The class name shadows UnityEngine.Camera here.
 */
using UnityEngine;
using static core.Callbacks;

namespace shared.objectWith
{
	public class Camera: MonoBehaviour
	{
		[SerializeField]
		private UnityEngine.Camera camera;
		
		public UnityEngine.Camera Value
		{
			get 
			{
				return camera;
			}
			
			set 
			{
				camera = value;
			}
		}
	}
}
