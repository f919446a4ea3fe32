/*
 * Fills a spawn prefab's containers with one round's ingredient cards, one card per container.
 * StartInitializing runs only on its first call and starts a coroutine that makes four bun cards,
 * a random number of patty cards and then enough other ingredient cards to fill the remaining
 * containers. It then shuffles all the cards and parents one into each container, yielding between
 * batches so the work is spread over several frames. Activate moves the whole spawn to the world
 * origin.
 */
using shared;
using shared.move;
using player;
using ui;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using core;
using static core.Callbacks;

namespace minigame.Lootenanny
{
    public class LootenannyAltCardSpawn : MonoBehaviour
    {
        [SerializeField, Tooltip("One container for each card in this spawn set. The containers are free to have additional behaviors on them.")]
        private GameObject[] cardContainers;
        /// <summary>
        /// Set after the first call so that later calls cannot start a second coroutine and create
        /// a second set of cards.
        /// </summary>
        private bool hasStartedInitialize;
        public void StartInitializing(List<LootenannyAltData> ingredientsData_patties, List<LootenannyAltData> ingredientsData_rest, LootenannyAltData ingredientsData_bun)
        {
            if (hasStartedInitialize)
            {
                return;
            }
            StartCoroutine(DoInitialization(ingredientsData_patties, ingredientsData_rest, ingredientsData_bun));
            hasStartedInitialize = true;
        }
        private IEnumerator DoInitialization(List<LootenannyAltData> ingredientsData_patties, List<LootenannyAltData> ingredientsData_rest, LootenannyAltData ingredientsData_bun)
        {
            // Holds the container count at first and is later cut down to the number of rest cards
            // needed. With 20 containers, 4 buns and 7 patties, 9 rest cards are made, so buns and
            // patties must fit within the container count.
            int totalCount = cardContainers.Length;
            var newCards = new List<GameObject>();
            for (int i = 0; i < 4; i++)
            {
                GameObject cardObject = ResourceLoader.Instantiate("Minigame/Lootenanny_alt/Card", true, transform);
                cardObject.GetComponent<LootenannyAltCard>().Initialize(ingredientsData_bun.CloneWithValue());
                newCards.Add(cardObject);
            }
            // Yields after the bun batch and again after the patty batch, so instantiation does
            // not all happen in one frame.
            yield return null;
            var numPatties = core.Random.Range(5, 10);
            for (int i = 0; i < numPatties; i++)
            {
                GameObject cardObject = ResourceLoader.Instantiate("Minigame/Lootenanny_alt/Card", true, transform);
                // Patties are picked with repeats allowed, so the same patty can show up on
                // several cards.
                cardObject.GetComponent<LootenannyAltCard>().Initialize(ingredientsData_patties[core.Random.Range(0, ingredientsData_patties.Count)].CloneWithValue());
                newCards.Add(cardObject);
            }
            yield return null;
            totalCount -= newCards.Count;
            var restAvailableIngredients = new List<int>();
            for (int i = 0; i < ingredientsData_rest.Count; i++) // Shuffle a list of indexes indexing the elements of ingredientsData_rest
            {
                restAvailableIngredients.Add(i);
            }
            // After the shuffle, only the first numRest indexes are drawn from. Each spawn
            // therefore uses a random subset of the other ingredients, with repeats. The rest list
            // needs an entry for every index Range(0, numRest) can return.
            restAvailableIngredients.Shuffle();
            var numRest = core.Random.Range(8, 15);
            for (int i = 0; i < totalCount; i++)
            {
                GameObject cardObject = ResourceLoader.Instantiate("Minigame/Lootenanny_alt/Card", true, transform);
                var restIndex = restAvailableIngredients[core.Random.Range(0, numRest)];
                cardObject.GetComponent<LootenannyAltCard>().Initialize(ingredientsData_rest[restIndex].CloneWithValue());
                newCards.Add(cardObject);
                // The check passes at i = 0, 3, 6 and so on, so after the first card, at most
                // three rest cards are created per frame.
                if (i % 3 == 0)
                {
                    yield return null;
                }
            }
            // The shuffle mixes buns, patties and other cards, so no card type stays tied to
            // particular containers.
            newCards.Shuffle();
            for (int i = 0; i < newCards.Count; i++)
            {
                // Passing false makes each card take its container's local placement instead of
                // keeping its spawn-time world position.
                newCards[i].transform.SetParent(cardContainers[i].transform, false);
                if (i % 3 == 0)
                {
                    yield return null;
                }
            }
        }
        /// <summary>
        /// The controller calls this when players are enabled for a round.
        /// </summary>
        public void Activate()
        {
            transform.position = Vector3.zero;
        }
    }
}
