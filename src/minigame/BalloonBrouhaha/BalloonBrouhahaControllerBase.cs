/*
 * Holds the controller state that all stations share. That state is the station list, the
 * finish-order ranking, camera framing that follows the largest balloon, and one pooled explode
 * effect that every station reuses. Stations call ReportNormalizedPumpState as their balloon grows
 * and ReportPlayerFinish when it bursts. When the game ends, winners are declared from the
 * recorded finish order.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using player;
using minigame.common;
using shared;
using core;
using core.command;

namespace minigame.BalloonBrouhaha
{
    public abstract class BalloonBrouhahaControllerBase : MinigameController
    {
        protected List<MinigamePlayer> players;
        private RankByFinish rankByFinish;
        [SerializeField]
        [Tooltip("The camera will be moved as the balloons expand, to provide good framing.")]
        protected Camera mainCamera;
        [SerializeField]
        [Tooltip("The camera will lerp between these based on the biggest balloon.")]
        protected Transform mainCameraInitial;
        [SerializeField]
        protected Transform mainCameraTarget;
        protected float bestProgressNormalized;
        [SerializeField]
        private BurstScreenShake burstScreenShake;
        
        /// <summary>
        /// A single instance serves every station; each one passes it to its own burst.
        /// </summary>
        protected ExplodeIntoTris balloonBrouhahaExplode = new ExplodeIntoTris();

        protected override void Initialize(IList<PlayerProfile> currentPlayers)
        {
            base.Initialize (currentPlayers);
            
            players = new List<MinigamePlayer>();
            // Finishes are ranked in the order they are reported, and FinishMinigame is handed
            // over as the callback.
            rankByFinish = new RankByFinish(currentPlayers.Count, true, 0.2f, FinishMinigame);
            // The pool cap of 480 matches the inline note of at most 4 balloons at 120 each.
            balloonBrouhahaExplode.Initialize(null, 480); //max balloons 4 == 120per init
        }
        
        protected void ReportNormalizedPumpState(float normalizedPump)
        {
            // Only a new high moves the camera, so it follows the largest balloon and never pulls
            // back for a smaller one. Unity's Lerp clamps t to 0..1, so at 0.5 the camera sits
            // halfway between the two poses.
            if (normalizedPump > bestProgressNormalized)
            {
                bestProgressNormalized = normalizedPump;
                mainCamera.transform.position = Vector3.Lerp(mainCameraInitial.position, mainCameraTarget.position, normalizedPump);
                mainCamera.transform.rotation = Quaternion.Lerp(mainCameraInitial.rotation, mainCameraTarget.rotation, normalizedPump);
            }
        }
        
        protected void ReportPlayerFinish (int playerIndex)
        {
            rankByFinish.ReportFinish (playerIndex, gameLifetime);
			autolog.ReportPlayerFinish (playerIndex, gameLifetime);

            // Each burst lowers the pool cap by 160; starting from 480 it reads 320 after one
            // burst and 160 after two.
            balloonBrouhahaExplode.MaxPoolSize -= 160; //120per init + extraSlack
            if (burstScreenShake != null)
            {
                burstScreenShake.Activate();
            }
        }
        
        protected override void StartMinigame ()
        {
            base.StartMinigame ();

	   	    for (var i = 0; i < players.Count; ++i)
		    {
			    players[i].OnGameStart();
		    }
        }

        protected override void AlertPlayersOfMinigameEnd ()
        {
            for (var i = 0; i < players.Count; ++i)
            {
                players[i].OnGameEnd();
            }
            // The log is written only after every station has been told the game ended.
            autolog.Output();
        }

        protected override void DetermineRankings()
        {
            DeclareWinners(rankByFinish.playerRankings);
        }

        protected override void OnPlayerWin(int playerIndex)
        {
            this.players[playerIndex].OnGameWin(true);
        }

        protected override void OnPlayerLose(int playerIndex)
        {
            this.players[playerIndex].OnGameLose();
        }
        
        public override void OnSceneExit()
        {
            base.OnSceneExit();

            balloonBrouhahaExplode.Dispose();
        }
    }
}
