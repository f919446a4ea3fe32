/*
 * Empty marker component: it adds no behaviour and only tags its GameObject by type.
 */
using UnityEngine;
using core;
using shared;
using shared.objectWith;

namespace minigame.common {
	public class WallTag : MonoBehaviour {
	}
}
