using System.Collections.Generic;
using core;
using shared;
using UnityEngine;

namespace minigame.BobsledRunGame
{
	/// <summary>
	/// Builds the race track from segment prefabs under Minigame/BobsledRunGame/TrackSegments/:
	/// "Start", then up to numMiddleSegments_c segments drawn at random from the "Middle" folder,
	/// then "Finish" (which holds the FinishLine). Each segment after the first is placed at the
	/// previous one's child named "End" (if it has one), and the AI route and checkpoints of
	/// neighbouring segments are linked: the previous segment's last AI node leads to the next
	/// segment's first, and its last checkpoint sends respawned AI riders there.
	/// </summary>
	public static class BobsledRunTrackBuilder
	{
		public const string segmentFolder_c = "Minigame/BobsledRunGame/TrackSegments/";
		private const int numMiddleSegments_c = 3;
		private const string endMarkerName_c = "End";

		private static List<string> segmentPaths = new List<string>();

		/// <summary>
		/// Chooses the segments of the next track.
		/// </summary>
		public static void Initialize()
		{
			segmentPaths.Clear();
			segmentPaths.Add(segmentFolder_c + "Start");

			List<GameObject> middles = ResourceLoader.GetAll<GameObject>(segmentFolder_c + "Middle");
			List<string> middlePaths = new List<string>();
			for (int i = 0; i < middles.Count; i++)
			{
				middlePaths.Add(segmentFolder_c + "Middle/" + middles[i].name);
			}
			middlePaths.Shuffle();
			for (int i = 0; i < Mathf.Min(numMiddleSegments_c, middlePaths.Count); i++)
			{
				segmentPaths.Add(middlePaths[i]);
			}

			segmentPaths.Add(segmentFolder_c + "Finish");
		}

		/// <summary>
		/// Spawns the chosen segments, in order, under the checkpoint manager, and returns them.
		/// </summary>
		public static GameObject[] GetCompositeTrackObject(RespawnToCheckpoints checkpointManager)
		{
			GameObject[] segments = new GameObject[segmentPaths.Count];
			for (int i = 0; i < segmentPaths.Count; i++)
			{
				GameObject segment = ResourceLoader.Instantiate(segmentPaths[i], true, checkpointManager.transform, false);
				if (i > 0)
				{
					Transform previousEnd = segments[i - 1].transform.Find(endMarkerName_c);
					if (previousEnd != null)
					{
						segment.transform.position = previousEnd.position;
						segment.transform.rotation = previousEnd.rotation;
					}
					Link(segments[i - 1], segment);
				}
				ThinBackground(segment);
				segments[i] = segment;
			}
			return segments;
		}

		private static void Link(GameObject previous, GameObject next)
		{
			BobsledRunAINodeContainer previousNodes = previous.GetComponentInChildren<BobsledRunAINodeContainer>();
			BobsledRunAINodeContainer nextNodes = next.GetComponentInChildren<BobsledRunAINodeContainer>();
			if (previousNodes == null || nextNodes == null)
			{
				return;
			}
			previousNodes.LastNode.SetNextNode(nextNodes.FirstNode);

			BobsledRunCheckpointContainer previousCheckpoints = previous.GetComponentInChildren<BobsledRunCheckpointContainer>();
			if (previousCheckpoints != null && previousCheckpoints.LastCheckpoint.NextAINode == null)
			{
				previousCheckpoints.LastCheckpoint.NextAINode = nextNodes.FirstNode;
			}
		}

		/// <summary>
		/// Keeps FractionOfAssetsToKeep of each background container's children, at random, and
		/// destroys the rest.
		/// </summary>
		private static void ThinBackground(GameObject segment)
		{
			foreach (BobsledRunBackgroundContainer background in segment.GetComponentsInChildren<BobsledRunBackgroundContainer>())
			{
				List<Transform> assets = new List<Transform>();
				foreach (Transform child in background.transform)
				{
					assets.Add(child);
				}
				assets.Shuffle();
				int numToKeep = Mathf.RoundToInt(assets.Count * background.FractionOfAssetsToKeep);
				for (int i = numToKeep; i < assets.Count; i++)
				{
					Object.Destroy(assets[i].gameObject);
				}
			}
		}
	}
}
