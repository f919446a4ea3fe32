/*
 * Moves its transform by distancePerSecond times the tick time on one updater channel chosen in
 * Start. The channel is slow if shouldUpdateSlow is set, otherwise no-pause if isUnpausable is
 * set, otherwise normal. DisableMovement and EnableMovement only toggle a flag checked at each
 * tick.
 */
using time;
using shared.move;
using UnityEngine;

namespace core.integrationTest
{
	public class ManualConstantVelocityUpdater : MovementComponentBase
	{
		[SerializeField]
		private Vector3 distancePerSecond;
		
		[SerializeField]
		private bool shouldUpdateSlow;
		
		[SerializeField]
		private bool shouldUnregister;
		
		[SerializeField]
		private bool isUnpausable;
		
		private bool canMove;
		
		public void Start ()
		{
			if (shouldUpdateSlow)
			{
				Game.Instance.Updater.RegisterForUpdateSlow (OnUpdate);
			}
			else if (isUnpausable)
			{
				Game.Instance.Updater.RegisterForUpdateNoPause (OnUpdate);
			}
			else
			{
				Game.Instance.Updater.RegisterForUpdate (OnUpdate);
			}
			
			canMove = true;
		}
		
		public void OnUpdate (float t)
		{
			if (!canMove)
			{
				return;
			}
			
			transform.position += distancePerSecond * t;
			
			// With shouldUnregister set, the component unregisters from the same channel Start
			// chose, so it moves only once. A tick skipped by canMove does not unregister.
			if (shouldUnregister)
			{
				if (shouldUpdateSlow)
				{
					Game.Instance.Updater.UnregisterForUpdateSlow (OnUpdate);
				}
				else if (isUnpausable)
				{
					Game.Instance.Updater.UnregisterForUpdateNoPause (OnUpdate);
				}
				else
				{
					Game.Instance.Updater.UnregisterForUpdate (OnUpdate);
				}
			}
		}
		
		public override void DisableMovement ()
		{
			canMove = false;
		}
		
		public override void EnableMovement ()
		{
			canMove = true;
		}
	}
}
