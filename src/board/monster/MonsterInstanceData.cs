using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using YamlDotNet.Serialization;

namespace board.monster
{
    /// <summary>
    /// A monster in play: which of its goals are met, where, and how happy it still is. Saved with the player's data;
    /// the shared stats are looked up by DataName.
    /// </summary>
    public class MonsterInstanceData
    {
        /// <summary>
        /// What a scored monster leaves behind in the save: its data name and its icon path.
        /// </summary>
        public class IconTuple
        {
            public IconTuple()
            {
            }

            public IconTuple(string name, string iconResourcesPath)
            {
                Name = name;
                IconResourcesPath = iconResourcesPath;
            }

            public string Name { get; set; }
            public string IconResourcesPath { get; set; }
        }

        /// <summary>
        /// The colour of a goal section that no location has met yet.
        /// </summary>
        private static readonly Color32 unmetGoalColor_c = new Color32(224, 224, 224, 255);

        public MonsterInstanceData()
        {
            GoalsMet = new List<bool>();
            VisitedLocations = new List<string>();
        }

        /// <summary>
        /// One goal per type of the shared data's TypesToScore, none met, at the data's base happiness.
        /// </summary>
        public MonsterInstanceData(MonsterData sharedData) : this()
        {
            DataName = sharedData.Name;
            CurrentHappiness = sharedData.BaseHappiness;
            for (int i = 0; i < sharedData.TypesToScore.Count; i++)
            {
                GoalsMet.Add(false);
                VisitedLocations.Add(null);
            }
        }

        /// <summary>
        /// The name of the shared MonsterData.
        /// </summary>
        public string DataName { get; set; }
        public int CurrentHappiness { get; set; }
        /// <summary>
        /// One entry per goal, in the order of SharedData.TypesToScore.
        /// </summary>
        public List<bool> GoalsMet { get; set; }
        /// <summary>
        /// One entry per goal: the location that met it, null while unmet, or the location name prefixed with
        /// MonsterDisplay.indicateAmbiguity_c while the player has yet to choose which goal it meets.
        /// </summary>
        public List<string> VisitedLocations { get; set; }

        [YamlIgnore]
        public string Name { get { return DataName; } }

        [YamlIgnore]
        public MonsterData SharedData { get { return MonsterData.GetMonster(DataName); } }

        [YamlIgnore]
        public bool HaveGoalsAllBeenMet { get { return GoalsMet.All(isMet => isMet); } }

        [YamlIgnore]
        public IconTuple NameAndPath { get { return new IconTuple(DataName, IconResourcesPath()); } }

        public string IconResourcesPath()
        {
            return SharedData.IconResourcesPath;
        }

        public void DrainHappiness()
        {
            CurrentHappiness--;
        }

        /// <summary>
        /// Colours of the first three goal sections: a met goal takes the stamp colour of the location that met it, an
        /// unmet (or missing) one a light grey.
        /// </summary>
        public void GetColorsForGoals(out Color32 color1, out Color32 color2, out Color32 color3)
        {
            color1 = GetColorForGoal(0);
            color2 = GetColorForGoal(1);
            color3 = GetColorForGoal(2);
        }

        private Color32 GetColorForGoal(int goalIndex)
        {
            if (goalIndex >= GoalsMet.Count || !GoalsMet[goalIndex] || string.IsNullOrEmpty(VisitedLocations[goalIndex]))
            {
                return unmetGoalColor_c;
            }
            LocationData location = LocationData.GetLocation(VisitedLocations[goalIndex].Replace(MonsterDisplay.indicateAmbiguity_c, string.Empty));
            return location != null ? location.GetStampColor() : unmetGoalColor_c;
        }

        public MonsterInstanceData Clone()
        {
            MonsterInstanceData clone = new MonsterInstanceData();
            clone.RevertToClone(this);
            return clone;
        }

        /// <summary>
        /// Takes the clone's values into this instance, with lists of its own, so the clone can be reverted to again.
        /// </summary>
        public void RevertToClone(MonsterInstanceData clone)
        {
            DataName = clone.DataName;
            CurrentHappiness = clone.CurrentHappiness;
            GoalsMet = new List<bool>(clone.GoalsMet);
            VisitedLocations = new List<string>(clone.VisitedLocations);
        }
    }
}
