/*
 * Fills the menu background with monster icons that drift away and destroy themselves.
 * BeginSpawning shuffles the icon list and starts four spawners, left and right in each of two
 * containers, each using a SetUpMonster to place every spawned object; the two prewarm spawners
 * are disposed after 4.6 s. OnDestroy stops this object's coroutines and disposes whichever
 * spawners exist.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using shared;
using core;

namespace ui.mainMenu
{
	public class MenuBGMonsterSpawner : MonoBehaviour
	{
		[SerializeField] RectTransform monsterIconContainer = null;
		[SerializeField] RectTransform monsterIconContainerPrewarm = null;
		[SerializeField] GameObject monsterPrefab = null;

		[SerializeField] List<Texture2D> possibleMonsterIcons = null;

		TimedObjectSpawner spawnerLeft;
		TimedObjectSpawner spawnerRight;
		TimedObjectSpawner spawnerLeftPrewarm;
		TimedObjectSpawner spawnerRightPrewarm;

		public void BeginSpawning()
		{
			possibleMonsterIcons.Shuffle();

			// Each spawner starts at its own offset into the shuffled icons: 0, half the count,
			// count minus 3, and half minus 3. With 10 icons that is 0, 5, 7 and 2.
			spawnerLeft = new TimedObjectSpawner(monsterPrefab, monsterIconContainer, new SetUpMonster(this, 0, -900, -900), 1.5f, 0, true);
			spawnerLeft.ShouldEnableSpawning(true);

			spawnerRight = new TimedObjectSpawner(monsterPrefab, monsterIconContainer, new SetUpMonster(this, possibleMonsterIcons.Count / 2, 900, 900), 1.5f, 0, true);
			spawnerRight.ShouldEnableSpawning(true);

			spawnerLeftPrewarm = new TimedObjectSpawner(monsterPrefab, monsterIconContainerPrewarm, new SetUpMonster(this, possibleMonsterIcons.Count - 3, -900, -900, true), 1.5f, 0, true);
			spawnerLeftPrewarm.ShouldEnableSpawning(true);

			spawnerRightPrewarm = new TimedObjectSpawner(monsterPrefab, monsterIconContainerPrewarm, new SetUpMonster(this, possibleMonsterIcons.Count / 2 - 3, 900, 900, true), 1.5f, 0, true);
			spawnerRightPrewarm.ShouldEnableSpawning(true);

			StartCoroutine( Coroutines.DoIn(4.6f, () =>
			{
				spawnerLeftPrewarm.Dispose();
				spawnerRightPrewarm.Dispose();
			}) );
		}

		public void OnDestroy()
		{
			// Also halts the pending prewarm disposal and any icon movements started on this
			// object.
			StopAllCoroutines();

			if (spawnerLeft != null)
			{
				spawnerLeft.Dispose();
			}

			if (spawnerRight != null)
			{
				spawnerRight.Dispose();
			}

			if (spawnerLeftPrewarm != null)
			{
				spawnerLeftPrewarm.Dispose();
			}

			if (spawnerRightPrewarm != null)
			{
				spawnerRightPrewarm.Dispose();
			}
		}

		class SetUpMonster : IDoOnGameObject
		{
			MenuBGMonsterSpawner myController;
			float minXPos;
			float maxXPos;
			int monsterIndex;
			bool isWarmup;

			public SetUpMonster(MenuBGMonsterSpawner myController, int monsterIndex, float minXPos, float maxXPos, bool isWarmup = false)
			{
				this.myController = myController;
				this.minXPos = minXPos;
				this.maxXPos = maxXPos;
				this.monsterIndex = monsterIndex;
				this.isWarmup = isWarmup;
			}

			public void DoOnGameObject(GameObject go)
			{
				// Icons are taken in turn from this spawner's index, wrapping to 0 at the end of
				// the list.
				go.GetComponentInChildren<RawImage>().texture = myController.possibleMonsterIcons[monsterIndex];
				monsterIndex++;
				if(monsterIndex >= myController.possibleMonsterIcons.Count)
				{
					monsterIndex = 0;
				}

				RectTransform rectTransform = go.GetComponent<RectTransform>();
				rectTransform.sizeDelta = Vector2.one * 100;

				// Min and max are equal for every spawner here, so x is fixed at -900 or 900.
				rectTransform.anchoredPosition = new Vector2(core.Random.Range(minXPos, maxXPos), -200);

				// Half the time the icon is mirrored horizontally.
				if (core.Random.Bool() == true)
				{
					rectTransform.localScale = rectTransform.localScale.MultiplyBy(-1, 1);
				}

				if (isWarmup)
				{
					// Prewarm icons start offset by (0, -0.15, 12) in world space, partway along
					// the drift below.
					rectTransform.position = rectTransform.position.AddTo(0, -0.15f, 12f);
				}

				// Moves the icon by (0, -0.2, 40) from its current world position and destroys it
				// when the lerp finishes; the coroutine runs on the controller.
				myController.StartCoroutine( Coroutines.LerpPosition(rectTransform, rectTransform.position.AddTo(0, -0.2f, 40f), false, 15, false, null, () => {
					Destroy(go);
				}) );
			}
		} //End of setup monster class
	}
}
