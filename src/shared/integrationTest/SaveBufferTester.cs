using System.IO;
using UnityEngine;

namespace shared.integrationTest
{
	public class SaveBufferTester : MonoBehaviour
	{
		/// <summary>
		/// This does have to match the SaveTester one exactly, because they're used in conjunction.
		/// </summary>
		[SerializeField]
		public Save save;

		/// <summary>
		/// Used to read the output of the save, which can then be later read by the SaveTester.
		/// </summary>
		[SerializeField]
		public string saveFileAssetPath;

		/// <summary>
		/// Exposed so that an AssertionComponent can pick up on it.
		/// </summary>
		[Tooltip("Exposed so that an AssertionComponent can pick up on it.")]
		public bool didPass;

		[SerializeField]
		private float delayTime;
		private bool hasRun = false;
		private float checkForPassIn = -1;

		/// <summary>
		/// Random values are set at construction, so each run writes different data and a stale
		/// file cannot pass.
		/// </summary>
		private int randInt = core.Random.Range(0 , 1000000);
		private short randShort = (short)core.Random.Range(0, 10000);

		public void Update()
		{
			delayTime -= time.Time.deltaTime;
			if (delayTime < 0 && !hasRun)
			{
				hasRun = true;
				Run();
				// The file is read back 0.1 seconds after the save request, so the save must
				// finish within that window.
				checkForPassIn = 0.1f;
			}
			else if (hasRun && checkForPassIn >= 0)
			{
				checkForPassIn -= time.Time.deltaTime;
				if (checkForPassIn < 0)
				{
					string savePath = Path.Combine(Application.dataPath, saveFileAssetPath);
					Save.SaveData loadedResult = core.YamlHandler.LoadYaml<Save.SaveData>(savePath);
					
					// Only CurrentTurn and MonsterMax are compared, as the two fields written in
					// Run.
					didPass = loadedResult.Board.CurrentTurn == randShort
						&& loadedResult.Board.MonsterMax == randInt;
				}
			}
		}

		void Run()
		{
			save.saveData.Board.CurrentTurn = randShort;
			save.saveData.Board.MonsterMax = randInt;
			string savePath = Path.Combine(Application.dataPath, saveFileAssetPath);
			// The old file is deleted first so the check reads only the output of this run.
			File.Delete(savePath);
			save.RequestSave();
		}
	}
}
