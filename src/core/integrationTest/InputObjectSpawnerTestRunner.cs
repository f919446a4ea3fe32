/*
 * Builds a player profile driven by a timed, scripted input sequence. An InputObjectSpawner is
 * hooked to that profile's A-button command list. The spawner is given the prefab, this transform
 * and a composed action that adds spawnVelocity and moves the object to spawnPosition. Awake
 * creates the input source first, then the profile, and attaches the source before the spawner is
 * created.
 */
using System.Collections.Generic;
using input.integrationTest;
using UnityEngine;
using player;
using player.integrationTest;
using shared.doOnGameObject;

namespace core.integrationTest
{
	public class InputObjectSpawnerTestRunner : MonoBehaviour
	{
		[SerializeField]
		private Vector3 spawnVelocity;
		
		[SerializeField]
		private Vector3 spawnPosition;
		
		[SerializeField]
		private List <InputSourceTimed.InputState> inputSequence;
		
		[SerializeField]
		private GameObject prefabToSpawn;
		
		[SerializeField]
		private int playerIndex;
		
		[SerializeField]
		private string chanceResourcePath;
		
		public void Awake ()
		{
			InputSourceTimed testSource = new InputSourceTimed (inputSequence.ToArray ());
			
			PlayerProfile testProfile = PlayerProfile.Create (PlayerDataDefault.GetDefault (), default (CharacterDataLoader.CharacterData));
			
			testProfile.SetInputSource (testSource, PlayerProfile.PlayerType.None, false);
		
			// The two lambdas let the spawner add and remove its own command on the profile's
			// A-button list without holding the profile itself.
			new InputObjectSpawner (
				(inputCommand) => {testProfile.OnAButtonHit.Add (inputCommand);},
				(inputCommand) => {testProfile.OnAButtonHit.Remove (inputCommand);},
				prefabToSpawn,
				this.transform,
				 
				new DoOnGameObjectComposer (
					new AddVelocityToGameObject (spawnVelocity),
					new RepositionTransformOnGameObject (spawnPosition)),
					
				playerIndex,
				chanceResourcePath	
			);
		}
	}
}
