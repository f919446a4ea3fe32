using core;
using UnityEngine;
using player;

namespace minigame.BobsledRunGame {

	/// <summary>
	/// Read elsewhere; 1 keeps every background asset, 0.5 half.
	/// </summary>
	public class BobsledRunBackgroundContainer : MonoBehaviour {
		[SerializeField] float fractionOfAssetsToKeep = 0.5f; // 1 to keep all, 0.5 to keep half, etc.

		public float FractionOfAssetsToKeep{ 
			get{
				return fractionOfAssetsToKeep;
			}
		}
	}
}
