/*
 * Turns the object to face the direction of the latest two-axis player input, as a movement
 * component fed by a PlayerProfile. Initialize must run first: it builds the input command and
 * stores the profile, and EnableMovement and DisableMovement add that command to and remove it
 * from the profile. OnInput only records input; LateUpdate turns it into a world direction,
 * rotates the Rigidbody or Transform, then clears it.
 */
using System.Collections.Generic;
using UnityEngine;

using player;
using core.command;
using time;
using core;
using input;
using shared.move;

namespace shared
{
    public class OrientTowardsInput : MovementComponentBase
    {
        [SerializeField]
        Vector3 axisOfRotation;

        [SerializeField]
        Vector3 verticalInputDirection;
        [SerializeField]
        Vector3 horizontalInputDirection;

        [SerializeField, Tooltip("Optional, but if this has a Rigidbody, rotation will be applied to it instead of the Transform.")]
        Rigidbody myRigidbody;

        ExecuteWithArgsCommand<float> inputCommand;
        PlayerProfile playerProfile;

        Vector2 recentInput;

        public override void Initialize(PlayerProfile playerProfile)
        {
            base.Initialize(playerProfile);
            this.playerProfile = playerProfile;

            inputCommand = new ExecuteWithArgsPausable<float>
                (
                2,
                OnInput
                );
            recentInput = Vector2.zero;

            // Normalized so that the input values alone set each direction's weight in LateUpdate.
            verticalInputDirection = verticalInputDirection.normalized;
            horizontalInputDirection = horizontalInputDirection.normalized;
        }

        public override void EnableMovement()
        {
            // The guard keeps the command from being added to the profile's input list twice.
            if (IsMovementEnabled)
            {
                return;
            }
            base.EnableMovement();
            playerProfile.SendVertAndHorizInput.Add(inputCommand);
        }

        public override void DisableMovement()
        {
            base.DisableMovement();
            playerProfile.SendVertAndHorizInput.Remove(inputCommand);
        }

        void OnInput(params float[] input)
        {
            // input[0] ends up scaling verticalInputDirection and input[1] scales
            // horizontalInputDirection in LateUpdate.
            this.recentInput = new Vector2(input[1],
                                           input[0]);
        }
        public void LateUpdate()
        {
            // Only input received since the last LateUpdate counts; with none, the last facing is
            // kept. Example: input[0]=1 and input[1]=0 with verticalInputDirection (0,0,1) faces
            // +Z.
            if (!Mathf.Approximately(recentInput.x, 0) || !Mathf.Approximately(recentInput.y, 0))
            {
                Vector3 finalVector = recentInput.y * verticalInputDirection + recentInput.x * horizontalInputDirection;
                Quaternion rot = Quaternion.LookRotation(finalVector.normalized, axisOfRotation);
                if (myRigidbody != null)
                {
                    myRigidbody.rotation = rot;
                }
                else
                {
                    transform.rotation = rot;
                }
            }

            recentInput = Vector2.zero;
        }
    }
}
