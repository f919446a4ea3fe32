/*
 * A pickupable that can always be put down. It tints its renderer with colorOnPickup while held
 * and sets it back to white when dropped.
 */
using UnityEngine;

using shared.move;

namespace shared.integrationTest
{
	public class PickupableTest : PickupableBase
	{
		[SerializeField]
		private Color colorOnPickup;

		public override bool CanPutDown()
		{
			return true;
		}

		public override void OnPickup(Pickupper pickupper)
		{
			base.OnPickup(pickupper);
			GetComponent<Renderer>().RecolorMainTexture(colorOnPickup);
		}

		public override void OnPutDown(Pickupper pickupper)
		{
			base.OnPutDown(pickupper);
			GetComponent<Renderer>().RecolorMainTexture(Color.white);
		}
	}
}
