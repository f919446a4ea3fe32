using System.Collections.Generic;

namespace board.monster
{
    /// <summary>
    /// Meets monsters' goals at the locations of the current board.
    /// </summary>
    public class MonsterScorer
    {
        /// <summary>
        /// The locations on the board now played, by name.
        /// </summary>
        private static Dictionary<string, LocationData> boardLocations_s = new Dictionary<string, LocationData>();

        /// <summary>
        /// Forgets the locations of the board played before.
        /// </summary>
        public static void OnNewBoardStart()
        {
            boardLocations_s.Clear();
        }

        /// <summary>
        /// Takes the location data of every location space on the board; location data must already be loaded.
        /// </summary>
        public static void LoadLocationDataForCurrentBoard(IEnumerable<SpaceBase> spaces)
        {
            boardLocations_s.Clear();
            foreach (SpaceBase space in spaces)
            {
                SpaceLocation location = space as SpaceLocation;
                if (location == null || boardLocations_s.ContainsKey(location.LocationName))
                {
                    continue;
                }
                LocationData locationData = LocationData.GetLocation(location.LocationName);
                if (locationData == null)
                {
                    core.Logger.Warning("No location data for " + location.LocationName);
                    continue;
                }
                boardLocations_s.Add(location.LocationName, locationData);
            }
        }

        /// <summary>
        /// A stop at a location meets at most one goal of the monster, and none if the monster has already met a goal
        /// there. Candidates are its unmet goals whose type the location provides, and its unmet Wild goals; of goals of
        /// the same type only the first counts. One candidate is met at once. Several are all marked met with the
        /// location name prefixed by MonsterDisplay.indicateAmbiguity_c, and the monster's display has the player keep
        /// one. Returns true if any goal was marked.
        /// </summary>
        public bool ScoreForLocation(MonsterInstanceData monster, string locationName)
        {
            LocationData location;
            if (!boardLocations_s.TryGetValue(locationName, out location) || location.ProvidedTypes.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < monster.VisitedLocations.Count; i++)
            {
                string visited = monster.VisitedLocations[i];
                if (visited != null && visited.Replace(MonsterDisplay.indicateAmbiguity_c, string.Empty).Equals(locationName))
                {
                    return false;
                }
            }

            List<string> typesToScore = monster.SharedData.TypesToScore;
            List<string> typesSeen = new List<string>();
            List<int> candidates = new List<int>();
            for (int i = 0; i < typesToScore.Count && i < monster.GoalsMet.Count; i++)
            {
                if (monster.GoalsMet[i] || typesSeen.Contains(typesToScore[i]))
                {
                    continue;
                }
                if (typesToScore[i].Equals(Types.Wild.ToString()) || location.ProvidedTypes.Exists(t => t.ToString().Equals(typesToScore[i])))
                {
                    candidates.Add(i);
                    typesSeen.Add(typesToScore[i]);
                }
            }

            string mark = candidates.Count > 1 ? MonsterDisplay.indicateAmbiguity_c + locationName : locationName;
            for (int i = 0; i < candidates.Count; i++)
            {
                monster.GoalsMet[candidates[i]] = true;
                monster.VisitedLocations[candidates[i]] = mark;
            }
            return candidates.Count > 0;
        }
    }
}
