/*
 * Builds one pump station per player and connects each to the shared callbacks in the base class.
 * For players who are not human, it swaps in an AI that reads that station's pump positions.
 * Initialize runs first and starts the intro. After a half-second pause, the first player's
 * station demonstrates both pumps and the camera returns to its starting pose. The instructions
 * then show, and a Ready/GO display finally calls StartMinigame, which is when input turns on.
 */
using player;
using shared;
using UnityEngine;

namespace minigame.BalloonBrouhaha
{
    public class BalloonBrouhahaController : BalloonBrouhahaControllerBase
    {
        protected override void Initialize(System.Collections.Generic.IList<PlayerProfile> currentPlayers)
        {
            base.Initialize(currentPlayers);

            // Pump timings are static and shared, so they must be set before any station's
            // Initialize, which sizes its pump audio from them.
            BalloonBrouhahaPlayer.RandomizePumpTimes();
            
            for (var i = 0; i < currentPlayers.Count; ++i)
            {
                // Stations sit 12 units apart starting at -18, so indices 0 to 3 land at -18, -6,
                // 6 and 18.
                var spawnOffset = new UnityEngine.Vector3(-18f + 12f * i, 0f, 0f);
                var newPlayer = ResourceLoader.Instantiate (
                    "Minigame/BalloonBrouhaha/Player"
                ,	false
                ,	transform
                ,	spawnOffset
                );
                
                var bbPlayer = newPlayer.GetComponentOrThrow<BalloonBrouhahaPlayer>();
                // The balloon is moved along x by the station offset once more in world space, on
                // top of whatever placement Instantiate made.
                bbPlayer.BalloonObject.transform.position = bbPlayer.BalloonObject.transform.position.AddTo(spawnOffset.x, 0f, 0f);
                bbPlayer.Initialize (
                    currentPlayers[i]
                ,	ReportNormalizedPumpState
                ,	ReportPlayerFinish
                ,	balloonBrouhahaExplode //pass a single instance in to prevent GC garbage
                );

                // Stations are added in profile order, so SetInputSourcesOnSceneEnter can find one
                // by profile.PlayerIndex.
                players.Add (bbPlayer);
            }
            
            DoIntro();

            autolog = new common.AutoLog("Balloon Brouhaha");
        }
        
        protected override void SetInputSourcesOnSceneEnter (System.Collections.Generic.IEnumerable<PlayerProfile> playerProfiles)
	    {
		    foreach (var profile in playerProfiles)
		    {
			    if (profile.inputSourceType != PlayerProfile.PlayerType.Human)
			    {
				    var player = players[profile.PlayerIndex] as BalloonBrouhahaPlayer;
                    // The AI gets the two pump readers as delegates, so it sees each pump's live
                    // press depth from 0 to 1.
                    var ai = new BalloonBrouhahaAI(player.GetPumpACurrentValueNormalized, player.GetPumpBCurrentValueNormalized, profile.inputSourceType);
				    var aiMachine = new input.ai.StateMachine(ai, profile, profile.inputSourceType);
				    profile.SetInputSource(aiMachine, profile.inputSourceType, false);
				    minigameStateWanters.Add(aiMachine);
			    }
		    }
	    }
        
        protected override void DoIntro()
        {
	        UnityEngine.MonoBehaviourExtensions.StartCoroutineSequence
	        (	this
	        ,	Coroutines.DoIn(0.5f, null)
            ,   (players[0] as BalloonBrouhahaPlayer).DoIntroSequence(DoIntro_Camera)
	        );
        }
        
        private void DoIntro_Camera()
        {
            // Returns the camera over 1.3 seconds to mainCameraInitial, the pose
            // ReportNormalizedPumpState treats as zero progress.
            StartCoroutine(Coroutines.LerpPosition(mainCamera.transform, mainCameraInitial.position, false, 1.3f, false, CoroutineLerps.SmoothStep, null));
            StartCoroutine(Coroutines.LerpRotation(mainCamera.transform, mainCameraInitial.rotation, false, 1.3f, false, CoroutineLerps.SmoothStep, null));

            // The 1.6-second delay lets the 1.3-second camera move finish before the instructions
            // appear.
            StartCoroutine(Coroutines.DoIn(1.6f, delegate ()
            {
                ShowInstructions( "BalloonBrouhaha"
                                ,
                                 "BalloonBrouhaha_name"
                                , MinigameInstructionDisplayer.GifDisplayType.Double
                                , false
                                , "BalloonBrouhaha_instructions1"
                                , "BalloonBrouhaha_instructions2"
                                , delegate()
                                {
                                    // Once the instructions close, this shows Ready... then GO!
                                    // and calls StartMinigame, which enables every station's
                                    // input.
                                    var readyGoDisplayer = new ReadyGoDisplayer (
                                        StartMinigame
                                        , mainCanvas.GetComponent<RectTransform>()
                                        , "Ready..."
                                        , 30
                                        , "GO!"
                                        , 42
                                    );
                                }
                                );
            }));
        }
    }
}
